/*
 * Handles the intent-filter element, which Activity, ActivityAlias, Provider, Receiver and Service
 * operators all collect into their IntentFilterList. SetChild files category, data and action
 * children into three separate lists. Serialize writes them in the order category, data, action,
 * and Merge merges each list pair in that same order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class IntentFilterOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new IntentFilter();

        /// <summary>
        /// Static, shared, and returned without copying. This array only lists names. The type
        /// tests in SetChild decide where each child goes, so the two must be kept in step.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "category",
            "data",
            "action",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<IntentFilter>(parent);

            // Action is a list here, whereas IntentOperator keeps a single Action. An
            // intent-filter can therefore hold several action children.
            if (child is Category)
            {
                element.CategoryList.AddElement((Category)child);
            }
            else if (child is Data)
            {
                element.DataList.AddElement((Data)child);
            }
            else if (child is Action)
            {
                element.ActionList.AddElement((Action)child);
            }
            else
            {
                // Any child that is not a Category, Data or Action ends up here, and the message
                // names its type.
                throw new ArgumentNullException(string.Format("IntentFilter can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<IntentFilter>(container);

            // Categories are written first and actions last, whatever order the tags had when
            // parsed, because each kind lives in its own list.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.CategoryList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.DataList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ActionList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<IntentFilter>(baseElement);
            var rhs = ManifestUtils.CastElement<IntentFilter>(mods);

            // Each list on the base element is replaced by the merged result, using the same
            // mergeState and modsResolveConflicts for all three. The mods element is only read.
            lhs.CategoryList = Merger.MergeElements(lhs.CategoryList, rhs.CategoryList, mergeState, modsResolveConflicts);
            lhs.DataList = Merger.MergeElements(lhs.DataList, rhs.DataList, mergeState, modsResolveConflicts);
            lhs.ActionList = Merger.MergeElements(lhs.ActionList, rhs.ActionList, mergeState, modsResolveConflicts);
        }
    }
}
