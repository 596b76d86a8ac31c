/*
 * Handles the ActivityAlias element of the manifest tree, which ApplicationOperator collects into
 * its ActivityAliasList. CreateElement makes an empty node, and SetChild files each parsed
 * intent-filter or meta-data child into the matching list. Serialize hands those two lists to the
 * serializer, and Merge folds a second ActivityAlias into the first. Every member is an explicit
 * interface implementation, so it is reached only through IParseable, ISerializable or IMergeable.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ActivityAliasOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new ActivityAlias();

        /// <summary>
        /// Static and shared by all instances. GetSupportedChildrenNames returns this same array
        /// rather than a copy, so callers must treat it as read-only.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "intent-filter",
            "meta-data",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<ActivityAlias>(parent);

            if (child is IntentFilter)
            {
                element.IntentFilterList.AddElement((IntentFilter)child);
            }
            else if (child is MetaData)
            {
                element.MetaDataList.AddElement((MetaData)child);
            }
            else
            {
                // Any child that is neither IntentFilter nor MetaData ends up here, and the
                // message names its runtime type.
                throw new ArgumentNullException(string.Format("ActivityAlias can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<ActivityAlias>(container);

            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.IntentFilterList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.MetaDataList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<ActivityAlias>(baseElement);
            var rhs = ManifestUtils.CastElement<ActivityAlias>(mods);

            // The base element is changed in place, because each list is replaced by the merge
            // result. The mods element is only read.
            lhs.IntentFilterList = Merger.MergeElements(lhs.IntentFilterList, rhs.IntentFilterList, mergeState, modsResolveConflicts);
            lhs.MetaDataList = Merger.MergeElements(lhs.MetaDataList, rhs.MetaDataList, mergeState, modsResolveConflicts);
        }
    }
}
