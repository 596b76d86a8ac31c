/*
 * Handles the queries element, which ManifestOperator collects into QueriesList. SetChild sorts
 * parsed package, intent and provider children into three lists. Intent and Provider children are
 * themselves handled by IntentOperator and ProviderOperator. Serialize writes the three lists in
 * that order, and Merge merges each pair.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class QueriesOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Queries();

        private static readonly string[] m_SupportedChildren = new[]
        {
            "package",
            "intent",
            "provider",
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Queries>(parent);

            // All three kinds are lists, so a queries element may hold any number of each. The
            // first matching `is` test picks the list.
            if (child is Package)
            {
                element.PackageList.AddElement((Package)child);
            }
            else if (child is Intent)
            {
                element.IntentList.AddElement((Intent)child);
            }
            else if (child is Provider)
            {
                element.ProviderList.AddElement((Provider)child);
            }
            else
            {
                // Any child that is not a Package, Intent or Provider ends up here, and the
                // message names its type.
                throw new ArgumentNullException(string.Format("Queries can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Queries>(container);

            // Packages are written first, then intents, then providers, because each kind is
            // stored separately.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.PackageList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.IntentList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ProviderList);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Queries>(baseElement);
            var rhs = ManifestUtils.CastElement<Queries>(mods);

            // The base element's three lists are replaced by the merge results, each using the
            // same mergeState and conflict flag. The mods element is only read.
            lhs.PackageList = Merger.MergeElements(lhs.PackageList, rhs.PackageList, mergeState, modsResolveConflicts);
            lhs.IntentList = Merger.MergeElements(lhs.IntentList, rhs.IntentList, mergeState, modsResolveConflicts);
            lhs.ProviderList = Merger.MergeElements(lhs.ProviderList, rhs.ProviderList, mergeState, modsResolveConflicts);
        }
    }
}
