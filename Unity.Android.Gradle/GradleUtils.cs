/*
 * Rules and copies shared by the element tree and the merger: a parent may not be the element or
 * one of its descendants, dependencies among siblings may not form a loop, a copied tree keeps
 * only dependencies on siblings it holds, and values are copied from one tree into another.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    internal static class GradleUtils
    {
        /// <summary>
        /// Throws when <paramref name="parent"/> is <paramref name="element"/> or one of its descendants.
        /// </summary>
        internal static void ValidateRelationship(BaseElement element, BaseBlock parent)
        {
            for (var block = parent; block != null; block = block.Parent)
            {
                if (block == element)
                    throw new ArgumentException($"Element ({element.GetUniqueName()}) cannot be a child of itself or of one of its children.");
            }
        }

        /// <summary>
        /// Throws when <paramref name="dependency"/> depends on <paramref name="element"/>, directly or through other siblings.
        /// </summary>
        internal static void CheckDependenciesLoop(BaseElement element, BaseElement dependency)
        {
            var siblings = element.Parent.AllElements().ToList();
            var visited = new HashSet<uint>();
            var pending = new Stack<BaseElement>();
            pending.Push(dependency);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (!visited.Add(current.GetID()))
                    continue;
                foreach (var id in current.GetElementDependenciesIDs())
                {
                    if (id == element.GetID())
                        throw new ArgumentException($"Adding element with ID \"{dependency.GetID()}\" as a dependency of element with ID \"{element.GetID()}\" creates a dependency loop.");
                    var next = siblings.FirstOrDefault(s => s.GetID() == id);
                    if (next != null)
                        pending.Push(next);
                }
            }
        }

        /// <summary>
        /// Drops, in the whole copied tree, every dependency on an element that is not a sibling in the copy.
        /// </summary>
        internal static void SetCopiedDependencies(BaseBlock clone)
        {
            var siblings = clone.AllElements().ToList();
            foreach (var element in siblings)
            {
                foreach (var id in element.GetElementDependenciesIDs().ToList())
                {
                    if (siblings.All(s => s.GetID() != id))
                        element.RemoveElementDependencyById(id);
                }

                if (element is BaseBlock block)
                    SetCopiedDependencies(block);
            }
        }

        /// <summary>
        /// Replaces the content of <paramref name="to"/> with the content of <paramref name="from"/>.
        /// </summary>
        internal static void CopyBlock(BaseBlock from, BaseBlock to)
        {
            to.Clear();
            if (from.RawValue != null)
            {
                to.SetRaw(from.RawValue);
            }
            else
            {
                foreach (var element in to.DefaultElements)
                {
                    var source = from.DefaultElements.FirstOrDefault(e => e.GetID() == element.GetID());
                    if (source is BaseProperty sourceProperty && element is BaseProperty property && !sourceProperty.IsEmpty())
                        CopyPropertyValue(sourceProperty, property);
                    else if (source is BaseBlock sourceBlock && element is BaseBlock block)
                        CopyBlock(sourceBlock, block);
                }

                foreach (var element in from.Elements)
                    to.AddElement(element.Clone());
            }

            CopyDependencies(from, to);
        }

        /// <summary>
        /// Sets the value and dependencies of <paramref name="from"/> on <paramref name="to"/>.
        /// </summary>
        internal static void CopyPropertyValue(BaseProperty from, BaseProperty to)
        {
            to.SetRaw(from.GetRaw());
            CopyDependencies(from, to);
        }

        private static void CopyDependencies(BaseElement from, BaseElement to)
        {
            if (from.GetElementDependenciesIDs().Count > 0 && !to.IsEmpty())
                to.AddElementDependencies(from.GetElementDependenciesIDs());
        }
    }
}
