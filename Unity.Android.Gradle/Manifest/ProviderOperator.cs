/*
 * Handles the provider element, which both ApplicationOperator and QueriesOperator collect into
 * their ProviderList, so one handler serves both places. SetChild files meta-data,
 * grant-uri-permission, intent-filter and path-permission children into four lists. Serialize
 * writes the lists in that order, and Merge merges each pair of lists in the same order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ProviderOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Provider();

        /// <summary>
        /// Static, shared, and returned without copying. Each name corresponds to one list below,
        /// and a child type with no branch in SetChild reaches the throw.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "meta-data",
            "grant-uri-permission",
            "intent-filter",
            "path-permission",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Provider>(parent);

            // Every child kind here goes to a list, so repeated tags of any kind are all kept. The
            // first matching `is` test decides the list.
            if (child is MetaData)
            {
                element.MetaDataList.AddElement((MetaData)child);
            }
            else if (child is GrantUriPermission)
            {
                element.GrantUriPermissionList.AddElement((GrantUriPermission)child);
            }
            else if (child is IntentFilter)
            {
                element.IntentFilterList.AddElement((IntentFilter)child);
            }
            else if (child is PathPermission)
            {
                element.PathPermissionList.AddElement((PathPermission)child);
            }
            else
            {
                // Any child outside the four handled types ends up here, and the message names its
                // runtime type.
                throw new ArgumentNullException(string.Format("Provider can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Provider>(container);

            // Each kind sits in its own list, so the source order across kinds is not kept. The
            // kinds are handed over in this fixed sequence.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.MetaDataList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.GrantUriPermissionList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.IntentFilterList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.PathPermissionList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Provider>(baseElement);
            var rhs = ManifestUtils.CastElement<Provider>(mods);

            // Each list on the base element is replaced by the merged result, using the same
            // mergeState and modsResolveConflicts for all four. The mods element is only read.
            lhs.MetaDataList = Merger.MergeElements(lhs.MetaDataList, rhs.MetaDataList, mergeState, modsResolveConflicts);
            lhs.GrantUriPermissionList = Merger.MergeElements(lhs.GrantUriPermissionList, rhs.GrantUriPermissionList, mergeState, modsResolveConflicts);
            lhs.IntentFilterList = Merger.MergeElements(lhs.IntentFilterList, rhs.IntentFilterList, mergeState, modsResolveConflicts);
            lhs.PathPermissionList = Merger.MergeElements(lhs.PathPermissionList, rhs.PathPermissionList, mergeState, modsResolveConflicts);
        }
    }
}
