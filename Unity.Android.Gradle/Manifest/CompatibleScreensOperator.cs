/*
 * Handles the compatible-screens element, which ManifestOperator keeps as a single slot. The
 * element's only allowed child is screen: parsed Screen children are added to ScreenList,
 * Serialize writes that list, and Merge replaces the base list with the merged one.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class CompatibleScreensOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new CompatibleScreens();

        private static readonly string[] m_SupportedChildren = new[]
        {
            "screen",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<CompatibleScreens>(parent);

            if (child is Screen)
            {
                element.ScreenList.AddElement((Screen)child);
            }
            else
            {
                // Any child other than a Screen ends up here, and the message names its type.
                throw new ArgumentNullException(string.Format("CompatibleScreens can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<CompatibleScreens>(container);

            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ScreenList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<CompatibleScreens>(baseElement);
            var rhs = ManifestUtils.CastElement<CompatibleScreens>(mods);

            // The base element's ScreenList is replaced by the merge result. The mods element is
            // only read.
            lhs.ScreenList = Merger.MergeElements(lhs.ScreenList, rhs.ScreenList, mergeState, modsResolveConflicts);
        }
    }
}
