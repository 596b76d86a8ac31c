/*
 * Handles the intent element that QueriesOperator collects into its IntentList. SetChild puts data
 * children into a list and an action child into a single Action slot. Serialize writes the data
 * list before the action, and Merge combines both fields of two Intent elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class IntentOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Intent();

        private static readonly string[] m_SupportedChildren = new[]
        {
            "data",
            "action",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Intent>(parent);

            if (child is Data)
            {
                element.DataList.AddElement((Data)child);
            }
            else if (child is Action)
            {
                // Unlike IntentFilter, an Intent holds a single Action. It is set to what
                // AddDefaultElement returns, so a later action child assigns the slot again.
                element.Action = element.AddDefaultElement((Action)child);
            }
            else
            {
                // Any child that is neither Data nor Action ends up here, and the message names
                // its type.
                throw new ArgumentNullException(string.Format("Intent can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Intent>(container);

            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.DataList);
            // The single Action is passed with the extra false argument that the list call does
            // not take.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.Action, false);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Intent>(baseElement);
            var rhs = ManifestUtils.CastElement<Intent>(mods);

            lhs.DataList = Merger.MergeElements(lhs.DataList, rhs.DataList, mergeState, modsResolveConflicts);
            // Both fields of the base element are overwritten by the merge results. The mods
            // element is only read.
            lhs.Action = Merger.MergeElements(lhs.Action, rhs.Action, mergeState, modsResolveConflicts);
        }
    }
}
