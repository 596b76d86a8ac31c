/*
 * Handles the service element, which ApplicationOperator collects into ServiceList. SetChild files
 * meta-data and intent-filter children into two lists. Serialize writes meta-data before
 * intent-filter, and Merge merges both list pairs into the base element, in the same way as
 * ReceiverOperator.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ServiceOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Service();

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
            var element = ManifestUtils.CastElement<Service>(parent);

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
                throw new ArgumentNullException(string.Format("Service can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Service>(container);

            // Each kind is stored in its own list, so meta-data children are handed over before
            // intent-filter children, regardless of source order.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.MetaDataList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.IntentFilterList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Service>(baseElement);
            var rhs = ManifestUtils.CastElement<Service>(mods);

            // Both lists on the base element are replaced by the merge results. The mods element
            // is only read.
            lhs.MetaDataList = Merger.MergeElements(lhs.MetaDataList, rhs.MetaDataList, mergeState, modsResolveConflicts);
            lhs.IntentFilterList = Merger.MergeElements(lhs.IntentFilterList, rhs.IntentFilterList, mergeState, modsResolveConflicts);
        }
    }
}
