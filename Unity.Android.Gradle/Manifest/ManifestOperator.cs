/*
 * Handles the root manifest element and its fourteen direct child kinds. SetChild files nine kinds
 * into list fields and five, including Application, into single slots through AddDefaultElement.
 * Serialize hands the nine lists to the serializer first and then the five single elements. Merge
 * overwrites each of the fourteen fields of the base Manifest with MergeElements' result for that
 * field. The fields appear in the same order in the name array, SetChild, Serialize and Merge, so
 * a new child kind has to be added in all four places.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ManifestOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Manifest();

        /// <summary>
        /// Fourteen tag names, one for each field handled below. The array is static and returned
        /// without copying, so it is shared by every caller.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "supports-gl-texture",
            "uses-permission-sdk-23",
            "instrumentation",
            "permission-group",
            "permission-tree",
            "uses-permission",
            "uses-feature",
            "permission",
            "queries",
            "application",
            "uses-configuration",
            "supports-screens",
            "compatible-screens",
            "uses-sdk",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Manifest>(parent);

            // The `is` tests run in order and the first match wins. UsesPermissionSdk23 is tested
            // before UsesPermission, and PermissionGroup and PermissionTree before Permission.
            // That order would decide the branch only if one type derived from another.
            if (child is SupportsGlTexture)
            {
                element.SupportsGlTextureList.AddElement((SupportsGlTexture)child);
            }
            else if (child is UsesPermissionSdk23)
            {
                element.UsesPermissionSdk23List.AddElement((UsesPermissionSdk23)child);
            }
            else if (child is Instrumentation)
            {
                element.InstrumentationList.AddElement((Instrumentation)child);
            }
            else if (child is PermissionGroup)
            {
                element.PermissionGroupList.AddElement((PermissionGroup)child);
            }
            else if (child is PermissionTree)
            {
                element.PermissionTreeList.AddElement((PermissionTree)child);
            }
            else if (child is UsesPermission)
            {
                element.UsesPermissionList.AddElement((UsesPermission)child);
            }
            else if (child is UsesFeature)
            {
                element.UsesFeatureList.AddElement((UsesFeature)child);
            }
            else if (child is Permission)
            {
                element.PermissionList.AddElement((Permission)child);
            }
            else if (child is Queries)
            {
                // Queries is kept as a list, so several queries tags under one manifest are all
                // retained.
                element.QueriesList.AddElement((Queries)child);
            }
            else if (child is Application)
            {
                // From here on, each child kind fills a single slot with the value
                // AddDefaultElement returns. A repeated tag of the same kind assigns its slot
                // again instead of adding to a list.
                element.Application = element.AddDefaultElement((Application)child);
            }
            else if (child is UsesConfiguration)
            {
                element.UsesConfiguration = element.AddDefaultElement((UsesConfiguration)child);
            }
            else if (child is SupportsScreens)
            {
                element.SupportsScreens = element.AddDefaultElement((SupportsScreens)child);
            }
            else if (child is CompatibleScreens)
            {
                element.CompatibleScreens = element.AddDefaultElement((CompatibleScreens)child);
            }
            else if (child is UsesSdk)
            {
                element.UsesSdk = element.AddDefaultElement((UsesSdk)child);
            }
            else
            {
                // Reached by any child whose type matches none of the fourteen branches. The
                // message includes that type.
                throw new ArgumentNullException(string.Format("Manifest can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Manifest>(container);

            // Because each kind lives in its own field, the source's interleaving of different
            // tags is not kept. These calls hand the kinds over in this fixed sequence, lists
            // first.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.SupportsGlTextureList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesPermissionSdk23List);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.InstrumentationList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.PermissionGroupList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.PermissionTreeList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesPermissionList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesFeatureList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.PermissionList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.QueriesList);
            // The five single elements take the extra false argument that the list calls omit.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.Application, false);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesConfiguration, false);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.SupportsScreens, false);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.CompatibleScreens, false);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesSdk, false);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Manifest>(baseElement);
            var rhs = ManifestUtils.CastElement<Manifest>(mods);

            // Each call's result replaces the field on the base Manifest, so the base is changed
            // in place while the mods element is only read. The same mergeState and
            // modsResolveConflicts go to every field.
            lhs.SupportsGlTextureList = Merger.MergeElements(lhs.SupportsGlTextureList, rhs.SupportsGlTextureList, mergeState, modsResolveConflicts);
            lhs.UsesPermissionSdk23List = Merger.MergeElements(lhs.UsesPermissionSdk23List, rhs.UsesPermissionSdk23List, mergeState, modsResolveConflicts);
            lhs.InstrumentationList = Merger.MergeElements(lhs.InstrumentationList, rhs.InstrumentationList, mergeState, modsResolveConflicts);
            lhs.PermissionGroupList = Merger.MergeElements(lhs.PermissionGroupList, rhs.PermissionGroupList, mergeState, modsResolveConflicts);
            lhs.PermissionTreeList = Merger.MergeElements(lhs.PermissionTreeList, rhs.PermissionTreeList, mergeState, modsResolveConflicts);
            lhs.UsesPermissionList = Merger.MergeElements(lhs.UsesPermissionList, rhs.UsesPermissionList, mergeState, modsResolveConflicts);
            lhs.UsesFeatureList = Merger.MergeElements(lhs.UsesFeatureList, rhs.UsesFeatureList, mergeState, modsResolveConflicts);
            lhs.PermissionList = Merger.MergeElements(lhs.PermissionList, rhs.PermissionList, mergeState, modsResolveConflicts);
            lhs.QueriesList = Merger.MergeElements(lhs.QueriesList, rhs.QueriesList, mergeState, modsResolveConflicts);
            // Application is merged here as one field among fourteen. Its own list fields are
            // combined by ApplicationOperator's Merge, which handles Application elements.
            lhs.Application = Merger.MergeElements(lhs.Application, rhs.Application, mergeState, modsResolveConflicts);
            lhs.UsesConfiguration = Merger.MergeElements(lhs.UsesConfiguration, rhs.UsesConfiguration, mergeState, modsResolveConflicts);
            lhs.SupportsScreens = Merger.MergeElements(lhs.SupportsScreens, rhs.SupportsScreens, mergeState, modsResolveConflicts);
            lhs.CompatibleScreens = Merger.MergeElements(lhs.CompatibleScreens, rhs.CompatibleScreens, mergeState, modsResolveConflicts);
            lhs.UsesSdk = Merger.MergeElements(lhs.UsesSdk, rhs.UsesSdk, mergeState, modsResolveConflicts);
        }
    }
}
