/*
 * The operator of a manifest tag handles the typed elements of that tag: IParseable creates them
 * and files their parsed children, ISerializable writes their typed children, IMergeable merges
 * their typed children.
 */
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    interface IOperator { }

    interface IParseable
    {
        BaseElement CreateElement();
        string[] GetSupportedChildrenNames();
        void SetChild(BaseElement parent, BaseElement child);
    }

    interface ISerializable
    {
        void Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement element);
    }

    interface IMergeable
    {
        void Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts);
    }
}
