/*
 * Handles the Application element, which ManifestOperator keeps as a single slot on Manifest.
 * CreateElement gives an empty node. SetChild sorts each parsed child into one of eight list
 * fields or into the single Profileable slot. Serialize hands the eight lists and then Profileable
 * to the serializer, and Merge folds a second Application into the first field by field. The same
 * nine fields appear in SetChild, Serialize and Merge, so a new child kind must be added to the
 * name array and to all three methods together.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    class ApplicationOperator : IParseable, IOperator, ISerializable, IMergeable
    {
        BaseElement IParseable.CreateElement() => new Application();

        /// <summary>
        /// Nine tag names, one for each field handled below. The array is static and is returned
        /// without copying, so it is shared by every caller.
        /// </summary>
        private static readonly string[] m_SupportedChildren = new[]
        {
            "uses-native-library",
            "uses-library",
            "service",
            "receiver",
            "provider",
            "meta-data",
            "activity",
            "activity-alias",
            "profileable"
        };
        string[] IParseable.GetSupportedChildrenNames() => m_SupportedChildren;

        void IParseable.SetChild(BaseElement parent, BaseElement child)
        {
            var element = ManifestUtils.CastElement<Application>(parent);

            // The `is` tests run from top to bottom and the first match wins. Their order would
            // only matter if one of these types derived from another.
            if (child is UsesNativeLibrary)
            {
                element.UsesNativeLibraryList.AddElement((UsesNativeLibrary)child);
            }
            else if (child is UsesLibrary)
            {
                element.UsesLibraryList.AddElement((UsesLibrary)child);
            }
            else if (child is Service)
            {
                element.ServiceList.AddElement((Service)child);
            }
            else if (child is Receiver)
            {
                element.ReceiverList.AddElement((Receiver)child);
            }
            else if (child is Provider)
            {
                element.ProviderList.AddElement((Provider)child);
            }
            else if (child is MetaData)
            {
                element.MetaDataList.AddElement((MetaData)child);
            }
            else if (child is Activity)
            {
                element.ActivityList.AddElement((Activity)child);
            }
            else if (child is ActivityAlias)
            {
                element.ActivityAliasList.AddElement((ActivityAlias)child);
            }
            else if (child is Profileable)
            {
                // Profileable is a single slot rather than a list. It is set to whatever
                // AddDefaultElement returns for the child, and a later profileable child assigns
                // it again.
                element.Profileable = element.AddDefaultElement((Profileable)child);
            }
            else
            {
                // Reached by any child whose type matches none of the nine branches. The message
                // includes that type.
                throw new ArgumentNullException(string.Format("Application can not host child of type {0}.", child.GetType()));
            }
        }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement container)
        {
            var element = ManifestUtils.CastElement<Application>(container);

            // SetChild keeps each kind in its own list, so these fields do not record how
            // different tags were interleaved in the source. These calls hand the kinds over in
            // this fixed sequence.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesNativeLibraryList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.UsesLibraryList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ServiceList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ReceiverList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ProviderList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.MetaDataList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ActivityList);
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.ActivityAliasList);
            // Profileable, the only single element here, goes last and takes the extra false
            // argument that the list calls omit.
            Serializer.SerializeElement(xmlParent, xmlnsDefinitions, element.Profileable, false);
        }

        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var lhs = ManifestUtils.CastElement<Application>(baseElement);
            var rhs = ManifestUtils.CastElement<Application>(mods);

            // Each field of the base element is overwritten with MergeElements' result for the
            // pair. The same mergeState and modsResolveConflicts are passed to every child kind.
            // The mods element is only read.
            lhs.UsesNativeLibraryList = Merger.MergeElements(lhs.UsesNativeLibraryList, rhs.UsesNativeLibraryList, mergeState, modsResolveConflicts);
            lhs.UsesLibraryList = Merger.MergeElements(lhs.UsesLibraryList, rhs.UsesLibraryList, mergeState, modsResolveConflicts);
            lhs.ServiceList = Merger.MergeElements(lhs.ServiceList, rhs.ServiceList, mergeState, modsResolveConflicts);
            lhs.ReceiverList = Merger.MergeElements(lhs.ReceiverList, rhs.ReceiverList, mergeState, modsResolveConflicts);
            lhs.ProviderList = Merger.MergeElements(lhs.ProviderList, rhs.ProviderList, mergeState, modsResolveConflicts);
            lhs.MetaDataList = Merger.MergeElements(lhs.MetaDataList, rhs.MetaDataList, mergeState, modsResolveConflicts);
            lhs.ActivityList = Merger.MergeElements(lhs.ActivityList, rhs.ActivityList, mergeState, modsResolveConflicts);
            lhs.ActivityAliasList = Merger.MergeElements(lhs.ActivityAliasList, rhs.ActivityAliasList, mergeState, modsResolveConflicts);
            lhs.Profileable = Merger.MergeElements(lhs.Profileable, rhs.Profileable, mergeState, modsResolveConflicts);
        }
    }
}
