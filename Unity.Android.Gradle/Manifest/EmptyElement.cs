/*
 * Serves as the handler for any element type T that needs no child handling. CreateElement builds
 * a new T through the new() constraint, and the other members do nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    // This class is for elements which do not have any attribues or children
    class EmptyElement<T> : IMergeable, IOperator, IParseable, ISerializable where T : BaseElement, new()
    {
        void IMergeable.Merge(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts) { }

        BaseElement IParseable.CreateElement() => new T();

        string[] IParseable.GetSupportedChildrenNames() => Array.Empty<string>();

        /// <summary>
        /// Any child passed in is dropped silently, and GetSupportedChildrenNames reports no child
        /// names.
        /// </summary>
        void IParseable.SetChild(BaseElement parent, BaseElement child) { }

        void ISerializable.Serialize(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement element) { }
    }
}
