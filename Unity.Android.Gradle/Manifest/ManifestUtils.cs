/*
 * Static helpers for casting and copying manifest elements and their data.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Unity.Android.Gradle.Manifest
{
    internal static class ManifestUtils
    {
        internal static T CastElement<T>(BaseElement element) where T : BaseElement
        {
            // Because this uses as, a null element and a wrongly typed element end in the same
            // ArgumentException.
            var convertedElement = element as T;

            if (convertedElement == null)
                throw new ArgumentException($"Element cannot be cast to {typeof(T)}.");

            return convertedElement;
        }

        internal static T CloneElement<T>(T element) where T : BaseElement
        {
			// A null element yields null instead of throwing.
			return (T)element?.Clone();
        }

        internal static List<string> CloneCustomElementsList(List<string> list)
        {
            var clonedList = new List<string>();

            foreach (var element in list)
                clonedList.Add(element);

            return clonedList;
        }

        internal static Dictionary<string, T> CloneDictionary<T>(BaseElement parent, Dictionary<string, T> dict) where T : BaseAttribute
        {
            // Each value is rebuilt as an AttributeString bound to the given parent, under the
            // same key.
            return dict.ToDictionary(entry => entry.Key,
                                     entry => new AttributeString(parent, entry.Value as AttributeString) as T);
        }
    }
}
