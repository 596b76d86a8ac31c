/*
 * Keeps an ordered, typed list of child elements under one parent element. Each element that
 * enters through add, range add or the index setter goes through SetElement. SetElement sets the
 * element's Parent to the owner and gives it the backing list. Lookup by ID throws when nothing
 * matches, while lookup by attribute values returns null. Enumeration walks a snapshot copy.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

namespace Unity.Android.Gradle.Manifest
{
    public class ElementsList<T> : IEnumerable<T> where T: BaseElement
    {
        internal BaseElement           Parent      { get => m_Parent; }
        private  List<T>               m_List      = null;
        private  BaseElement           m_Parent    = null;

        internal ElementsList(BaseElement parent)
        {
            m_Parent = parent;
            m_List   = new List<T>();
        }

        /// <summary>
        /// Deep copy: each source element is cloned and given the new owner, with Parent assigned
        /// directly instead of through SetElement.
        /// </summary>
        internal ElementsList(ElementsList<T> elementList, BaseElement parent)
        {
            m_Parent   = parent;
            m_List     = new List<T>();

            foreach (var element in elementList.m_List)
            {
                var newElement = (T)element.Clone();
                newElement.Parent = parent;
                newElement.SetParentList(m_List);

                m_List.Add(newElement);
            }
        }

        public T this[int index]
        {
            get => m_List[index];
            internal set => m_List[index] = SetElement(value);
        }

        public int Count { get => m_List.Count; }

        internal IList ToList()
        {
            // Returns the live backing list, not a copy, so an element handed it through
            // SetParentList sees later additions and removals.
            return m_List;
        }

        public void AddElement(T element)
        {
            m_List.Add(SetElement(element));
        }

        private T SetElement(T element)
        {
            // An element is accepted only if it has no parent yet or its parent has the same ID as
            // this list's owner; otherwise it throws before anything changes.
            if (element.Parent != null && Parent.GetID() != element.Parent.GetID())
                throw new ArgumentException($"Element of type \"{element.GetType().Name}\" with ID \"{element.GetID()}\" already belongs to a parent element with ID \"{element.Parent.GetID()}\").");

            element.Parent = m_Parent;
            element.SetParentList(ToList());

            return element;
        }

        public void AddElementsRange(IEnumerable<T> elements)
        {
            foreach (var element in elements)
            {
                AddElement(element);
            }
        }

        public T GetElement(uint elementID)
        {
            foreach (var element in m_List)
            {
                if (element.GetID() == elementID)
                    return element;
            }

            throw new ArgumentException($"Element with ID \"{elementID}\" is not in the list");
        }

        public T GetElement(Dictionary<string, string> attributes)
        {
            if (attributes == null || attributes.Count == 0)
                return m_List.FirstOrDefault(el => el.GetAllAttributes().Count == 0);

            // Every requested key must exist as a custom attribute with an equal value, and extra
            // attributes are ignored. For example, {"name": "camera"} matches an element whose
            // name is camera even if it has other attributes.
            return m_List.FirstOrDefault(el => attributes.All(attr =>
            {
                var attribute = el.GetCustomAttribute(attr.Key);
                return attribute != null && attribute.Value == attr.Value;
            }));
        }

        public T GetElement(string name, Dictionary<string, string> attributes)
        {
            if (attributes == null || attributes.Count == 0)
                return m_List.FirstOrDefault(el => el.GetName() == name && el.GetAllAttributes().Count == 0);

            return m_List.FirstOrDefault(el => el.GetName() == name && attributes.All(attr =>
            {
                var attribute = el.GetCustomAttribute(attr.Key);
                return attribute != null && attribute.Value == attr.Value;
            }));
        }

        public T RemoveElement(uint elementID)
        {
            return (T)GetElement(elementID).Remove();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerating a copy lets callers add or remove elements inside a foreach without the
            // List enumerator throwing.
            return new List<T>(m_List).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Clear()
        {
            m_List.Clear();
        }
    }
}
