/*
 * Base of every tree element. Each instance gets a numeric ID from a static counter and holds an
 * optional raw string, a version that grows on every change, and a list of sibling IDs it depends
 * on. Parent links are kept twice, as the live parent and a cached one, so children of a detached
 * element can detect the detachment and conflict resolution can still travel upward. Dependencies
 * may only join elements with the same parent, and raw strings may not be set below an ancestor
 * that holds one, while copies keep the source ID so they can be matched to the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a single gradle element.
    ///
    /// Base class of all elements.
    /// Contains default elements (properties and blocks), which must be declared in the declared the order in the file (eg. defaultConfig, buildtype).
    /// The child classes override <see cref="GetUniqueName"/> to enable dynamic elements (<see cref="Element"/> and <see cref="Property"/>)
    /// APIs to <see cref="Add{T}"/>, <see cref="Element"/> and <see cref="Get{T}"/> which also allows you to add, edit, and remove both default and dynamic elements.
    /// </summary>
    /// <remarks>
    /// Users can create their own Gradle file by extending from the <see cref="BaseGradleFile"/> class.
    /// </remarks>
    public abstract class BaseElement : ICloneable
    {
        /// <summary>
        /// Shared by all elements. Because the counter is incremented before use, the first ID
        /// after a reset is 1.
        /// </summary>
        private static uint s_ElementIdCounter;

        protected List<uint> m_ElementDependenciesIDs;

        /// <summary>
        /// Last non-null parent. It is kept when Parent is set to null, so a detached element still
        /// knows where it came from.
        /// </summary>
        private BaseBlock m_CachedParent;

        private BaseBlock m_Parent;

        private readonly uint m_ID;

        protected bool m_UserModified;

        protected int m_Version;

        /// <summary>
        /// Gets the element unique name used to identify elements.
        /// </summary>
        /// <returns>A string representing the unique name.</returns>
        public abstract string GetUniqueName();

        /// <summary>
        /// Returns the identifier of each element that this element depends on.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<uint> GetElementDependenciesIDs() => m_ElementDependenciesIDs;

        /// <summary>
        /// Clone the object instantiating a new with the same parameters
        /// </summary>
        /// <returns>Exact icopy of this object</returns>
        internal abstract BaseElement Clone();

        internal BaseBlock Parent
        {
            get => m_Parent;
            set
            {
                // Null detaches the element without clearing the cache, which is the state
                // ParentRemoved and GetTopLevelCachedParent test for.
                if (value != null)
                {
                    GradleUtils.ValidateRelationship(this, value);
                    m_CachedParent = value; // only cache valid elements
                }

                m_Parent = value;
            }
        }

        internal string RawValue { get; set; }

        /// <summary>
        /// Gets element internal identification number.
        /// </summary>
        /// <returns>Element internal identification number.</returns>
        public uint GetID()
        {
            return m_ID;
        }

        /// <summary>
        /// Gets internal element version which changes on every modification.
        /// </summary>
        /// <returns>Current element internal version.</returns>
        internal int GetVersion()
        {
            return m_Version;
        }

        /// <summary>
        /// Resolves a conflict on element which identification number was returned by <see cref="GetID"/>.
        /// Used on immutable element tree structures, which are obtained by calling <see cref="IProjectManager.GetState"/> methods such as <see cref="AGPVersionManager.GetState"/>.
        /// </summary>
        public void ResolveConflict()
        {
            ResolveConflict(m_ID);
        }

        /// <summary>
        /// A method that is invoked from a child element (or the element itself) to resolve a conflict on this element.
        /// </summary>
        /// <param name="elementId">Element identification number that we want to resolve.</param>
        protected virtual void ResolveConflict(uint elementId)
        {
            // Walks the cached parents upward until an element that overrides this method, such as
            // BaseGradleFile, records the ID. Using the cached link lets this work after the
            // element has been detached.
            m_CachedParent.ResolveConflict(elementId);
        }

        /// <summary>
        /// A default constructor used to create a new element with empty value.
        /// </summary>
        protected BaseElement()
        {
            m_ElementDependenciesIDs = new List<uint>();
            m_ID = ++s_ElementIdCounter;
        }

        /// <summary>
        /// A copy constructor used for deep copying elements.
        /// </summary>
        /// <param name="element">A element to copy from.</param>
        protected BaseElement(BaseElement element)
        {
            RawValue = element.RawValue;
            m_Version = element.m_Version;
            // The copy shares the source's ID, so merges can pair it with the original. Parent
            // links and the user-modified flag are not copied.
            m_ID = element.GetID();
            // This is a new list, so changing the copy's dependencies leaves the source's list
            // alone.
            m_ElementDependenciesIDs = new List<uint>(element.GetElementDependenciesIDs());
        }

        /// <summary>
        /// Marks that this element depends on another element.
        /// </summary>
        /// <param name="element">dependency which can not be empty and add any dependency to that</param>
        public void AddElementDependency(BaseElement element)
        {
            if (element.IsEmpty())
                throw new ArgumentException($"The element \"{element.GetType().Name}\" with ID \"{element.GetID()}\" is empty and will not be included. " +
                                            $"You cannot assign an empty element as a dependency.");
            if (IsEmpty())
                throw new ArgumentException($"The element \"{GetType().Name}\" with ID \"{GetID()}\" is empty and will not be included. " +
                                            $"You cannot assign a dependency to an empty element.");
            if (element.Parent == null)
                throw new ArgumentException($"Dependency element of type \"{element.GetType().Name}\" with ID \"{element.GetID()}\" is not assigned to any element tree. " +
                                            $"Assign this element as a child of a parent of the depending element.");
            if (m_Parent == null)
                throw new ArgumentException($"Dependency element of type \"{GetType().Name}\" with ID \"{GetID()}\" has a different parent. " +
                                            $"Only elements that have the same parent can depend on each other.");
            if (m_Parent != element.Parent)
                throw new ArgumentException($"Dependency element of type \"{element.GetType().Name}\" with ID \"{element.GetID()}\" has a different parent. " +
                                            $"Only elements that have the same parent can depend on each other (parent element ID \"{m_Parent.GetID()}\").");

            // The version grows even when the ID is already present and nothing else changes.
            m_Version++;
            if (m_ElementDependenciesIDs.Contains(element.GetID()))
                return; // element already registered asa a dependency

            // The loop check runs only for new IDs, before the ID is stored.
            GradleUtils.CheckDependenciesLoop(this, element);
            m_ElementDependenciesIDs.Add(element.GetID());
        }

        /// <summary>
        /// Marks that this element depends on an element with the given ID.
        /// </summary>
        /// <param name="elementId">dependency element ID</param>
        public void AddElementDependency(uint elementId)
        {
            if (m_Parent == null)
                throw new ArgumentException($"The element \"{GetType().Name}\" with ID \"{GetID()}\" is not assigned to any element tree. " +
                                            $"Assign this element as a child to another element in a gradle root element tree.");
            // The ID is searched among the parent's AllElements, and a match then goes through
            // every check of the overload above.
            var element = m_Parent.AllElements().FirstOrDefault(el => el.GetID() == elementId);
            if (element == null)
                throw new ArgumentException($"Dependency element with ID \"{elementId}\" has a different parent or does not exist. " +
                                            $"Only elements that have the same parent can depend on each other (parent element ID \"{m_Parent.GetID()}\").");

            AddElementDependency(element);
        }

        /// <summary>
        /// Marks that this element depends on a range of another elements.
        /// </summary>
        /// <param name="elements"><see cref="AddElementDependency(uint)"/></param>
        public void AddElementDependencies(IEnumerable<uint> elements)
        {
            // Stops at the first ID that throws, and the IDs added before it stay in place.
            foreach (var elementId in elements)
            {
                AddElementDependency(elementId);
            }
        }

        /// <summary>
        /// Removes an element as a dependency from this element.
        /// </summary>
        /// <param name="element">A reference to the dependency element to be removed.</param>
        public void RemoveElementDependency(BaseElement element)
        {
            m_ElementDependenciesIDs.Remove(element.GetID());
        }

        /// <summary>
        /// Clears this element dependency on all elements.
        /// </summary>
        public void RemoveAllElementDependencies()
        {
            m_ElementDependenciesIDs.Clear();
        }

        /// <summary>
        /// Removes a dependency element with the specified element ID from this element.
        /// </summary>
        /// <param name="id">Required element ID.</param>
        public void RemoveElementDependencyById(uint id)
        {
            m_ElementDependenciesIDs.RemoveAll(d => d == id);
        }

        /// <summary>
        /// Sets element value to the specified raw string.
        /// Assumes that the Element is supported and no validation is performed on the string.
        /// </summary>
        /// <param name="rawString">A raw string to set as element value.</param>
        public virtual void SetRaw(string rawString)
        {
            // Blocked while an ancestor is detached but still remembers a parent. Calling Clear on
            // that ancestor resets its cache and lifts the block.
            if (ParentRemoved())
            {
                var topLevelRemoved = GetTopLevelCachedParent();
                throw new InvalidOperationException(
                    $"Trying to set value for element ({GetUniqueName()}) when one of the parents ({topLevelRemoved.GetUniqueName()}) was removed from the file. " +
                    $"Either add parent element ({topLevelRemoved.GetUniqueName()}) element to another included element as a child or reset it by using Clear() method.");
            }

            // An element that already has its own raw string may replace it under a raw ancestor;
            // otherwise a raw ancestor blocks the call.
            if (RawValue == null && IsParentRaw())
            {
                var topLevelRaw = GetTopLevelRawElement();
                throw new InvalidOperationException(
                    $"Parent {topLevelRaw.GetUniqueName()} has a raw string value. Unable to set a raw string for element ({GetUniqueName()}) when one of the parents already has a raw string value. " +
               $"Use Clear() method on the parent ({topLevelRaw.GetUniqueName()}) to clear the property and then set the raw string.");
            }

            // Clear also increments the version, so one SetRaw raises it by two (for example, 4 to
            // 6) and drops existing dependencies.
            Clear();
            m_Version++;
            RawValue = rawString;
        }

        /// <summary>
        /// Gets the raw string inside this element.
        /// </summary>
        /// <returns>A string representing the full text found inside the element.</returns>
        public virtual string GetRaw()
        {
            return RawValue;
        }

        /// <summary>
        /// Used to convert element values to string. This converts the full element to its raw value.
        /// </summary>
        /// <returns>Element raw values.</returns>
        public override string ToString()
        {
            return RawValue;
        }

        /// <summary>
        /// Removes all internal values, this includes <see cref="RawValue"/>,<see cref="m_UserModified"/> and all element dependencies.
        /// </summary>
        /// <returns>Returns itself.</returns>
        public virtual BaseElement Remove()
        {
            // Only an element listed in the parent's Elements is unlinked; any other element stays
            // attached and is only reset.
            if (Parent != null && Parent.Elements.Contains(this))
                Parent.RemoveElement(GetID());
            m_Version++;
            m_ElementDependenciesIDs.Clear();
            RawValue = null;
            m_UserModified = false;
            return this;
        }

        /// <summary>
        /// Clears all internal values, this includes <see cref="RawValue"/>,<see cref="m_UserModified"/> and all element dependencies.
        /// </summary>
        public virtual void Clear()
        {
            // Unlike Remove, this syncs the cached parent to the live one, so a detached element
            // stops counting as removed.
            m_Version++;
            m_ElementDependenciesIDs.Clear();
            RawValue = null;
            m_UserModified = false;
            m_CachedParent = m_Parent;
        }

        /// <summary>
        /// Checks whether this element has any value.
        /// </summary>
        /// <returns>Bool weather element is empty.</returns>
        internal virtual bool IsEmpty()
        {
            return GetRaw() == null;
        }

        /// <summary>
        /// Checks if this element value was modified by user by using SetValue method. This is used to check if element exists because of user made modification or was it declared inside a gradle build file.
        /// </summary>
        /// <returns>True if value was modified by user, false otherwise.</returns>
        internal bool UserModified()
        {
            return m_UserModified;
        }

        /// <summary>
        /// Checks if raw string was set on any parent of this element.
        /// </summary>
        /// <returns>Returns true if any parent element has a raw string, false otherwise.</returns>
        protected bool IsParentRaw()
        {
            // Starts at the parent, so this element's own raw string is not considered.
            var temp = m_Parent;
            while (temp != null)
            {
                if (temp.RawValue != null)
                    return true;
                temp = temp.m_Parent;
            }
            return false;
        }

        /// <summary>
        /// Checks if one of the parents were removed and replaced by another element,
        /// which is done when trying to set a value of a child element directly.
        /// </summary>
        /// <returns>True if any parent was removed</returns>
        protected bool ParentRemoved()
        {
            // An ancestor with no parent but a cached one was detached. The root of an untouched
            // tree has neither.
            var temp = m_Parent;
            while (temp != null)
            {
                if (temp.m_Parent == null && temp.m_CachedParent != null)
                {
                    return true;
                }

                temp = temp.m_Parent;
            }

            return false;
        }

        /// <summary>
        /// Returns the only cached parent of a removed parent tree, which is the parent passed to <see cref="Remove"/> method.
        /// If it is not removed, returns null.
        /// </summary>
        /// <returns>Element cached parent if any have been removed, null otherwise.</returns>
        protected BaseElement GetTopLevelCachedParent()
        {
            // Starts at this element itself and returns the cached parent of the first detached
            // element met going up, or null.
            var temp = this;
            while (temp != null)
            {
                if (temp.m_Parent == null && temp.m_CachedParent != null)
                {
                    return temp.m_CachedParent;
                }

                temp = temp.m_Parent;
            }

            return null;
        }

        /// <summary>
        /// Gets the top level element which has a non-null raw string value. Assumes that any element can only have a raw string if all of it's children and parents do not.
        /// </summary>
        /// <returns>The top level element with raw string, or null if this element does not have a raw element as a parent.</returns>
        protected BaseElement GetTopLevelRawElement()
        {
            // Returns the nearest ancestor that has a raw string. The final check runs on the
            // root, whose IsParentRaw is false, so a tree without raw ancestors gives null.
            var temp = this;
            while (temp.m_Parent != null)
            {
                if (temp.m_Parent.RawValue != null)
                {
                    return temp.m_Parent;
                }

                temp = temp.m_Parent;
            }

            return temp.IsParentRaw() ? temp : null;
        }

        /// <summary>
        /// Routes ICloneable to the internal Clone that each subclass implements.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Called by <see cref="BaseBlock.Parse"/> for content that no default element takes. A block that can hold such
        /// content adds it and returns the element that took it; the default takes nothing.
        /// </summary>
        /// <param name="content">Content to be parsed.</param>
        /// <returns>The element that took the content, null otherwise.</returns>
        internal virtual BaseElement SetCustomElementIfSupported(string content)
        {
            return null;
        }

        internal static void ResetElementCounter()
        {
            // Elements created afterwards are numbered from 1 again, while existing ones keep
            // their IDs.
            s_ElementIdCounter = 0;
        }
    }
}
