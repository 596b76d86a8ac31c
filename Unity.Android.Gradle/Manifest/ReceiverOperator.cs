/*
 * Handles the receiver element, which ApplicationOperator collects into ReceiverList. SetChild
 * files meta-data and intent-filter children into two lists. Serialize writes meta-data before
 * intent-filter, the reverse of ActivityOperator. Merge merges both list pairs into the base
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ReceiverOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Receiver();

        /// <summary>
        /// Static, shared, and returned without copying. The two names match the two type branches
        /// in SetChild.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "meta-data",
            "intent-filter",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Receiver>(parent);

            if (child is MetaData)
            {
                element.MetaDataList.AddElement((MetaData)child);
            }
            else if (child is IntentFilter)
            {
                element.IntentFilterList.AddElement((IntentFilter)child);
            }
            else
            {
                // Any child that is neither MetaData nor IntentFilter ends up here, and the
                // message names its type.
                throw new ArgumentNullException(string.Format("Receiver can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Receiver>(container);

            // Each kind is stored in its own list, so meta-data children are handed over before
            // intent-filter children, regardless of source order.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.MetaDataList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.IntentFilterList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Receiver>(baseElement);
            var rhs = ManifestUtils.CastElement<Receiver>(mods);

            // Both lists on the base element are replaced by the merge results. The mods element
            // is only read.
            lhs.MetaDataList = Merger.MergeElements(lhs.MetaDataList, rhs.MetaDataList, mergeState, modsResolveConflicts);
            lhs.IntentFilterList = Merger.MergeElements(lhs.IntentFilterList, rhs.IntentFilterList, mergeState, modsResolveConflicts);
        }
    }
}
