/*
 * Handles the Activity element of the manifest tree, which ApplicationOperator collects into its
 * ActivityList. SetChild sorts parsed intent-filter and meta-data children into two lists and puts
 * a layout child into a single Layout slot. Serialize writes the lists before Layout, and Merge
 * folds a second Activity into the first, one field at a time.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ActivityOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Activity();

        /// <summary>
        /// Static and shared by all instances, and returned without copying by
        /// GetSupportedChildrenNames. Each name here needs a matching type branch in SetChild, or
        /// that child reaches the throw.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "intent-filter",
            "meta-data",
            "layout",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Activity>(parent);

            if (child is IntentFilter)
            {
                element.IntentFilterList.AddElement((IntentFilter)child);
            }
            else if (child is MetaData)
            {
                element.MetaDataList.AddElement((MetaData)child);
            }
            else if (child is Layout)
            {
                // Unlike the lists, this is a plain assignment. If the source has two layout
                // children, only the last one parsed stays on the element.
                element.Layout = (Layout)child;
            }
            else
            {
                throw new ArgumentNullException(string.Format("Activity can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Activity>(container);

            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.IntentFilterList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.MetaDataList);
            // The single Layout is passed last and with an extra false argument, which the list
            // calls do not take.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.Layout, false);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Activity>(baseElement);
            var rhs = ManifestUtils.CastElement<Activity>(mods);

            lhs.IntentFilterList = Merger.MergeElements(lhs.IntentFilterList, rhs.IntentFilterList, mergeState, modsResolveConflicts);
            lhs.MetaDataList = Merger.MergeElements(lhs.MetaDataList, rhs.MetaDataList, mergeState, modsResolveConflicts);
            // Layout goes through the same MergeElements call as the lists. Its result replaces
            // lhs.Layout, so the merged value need not be the object the base element held before.
            lhs.Layout = Merger.MergeElements(lhs.Layout, rhs.Layout, mergeState, modsResolveConflicts);
        }
    }
}
