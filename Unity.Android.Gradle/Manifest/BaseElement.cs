/*
 * Base of every manifest element: its tag name, an ID that copies keep so a merge can pair them,
 * default (typed) attributes, custom attributes and custom child elements. An element is included
 * unless it was removed; a typed attribute that is set includes its element again. A list element
 * that is removed also leaves the list that holds it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Unity.Android.Gradle.Manifest
{
    public abstract class BaseElement
    {
        static uint s_ElementIdCounter;

        readonly string m_Name;
        uint m_ID;
        IList m_ParentList;

        internal BaseElement Parent { get; set; }
        internal Dictionary<string, BaseAttribute> DefaultAttributes { get; } = new Dictionary<string, BaseAttribute>();
        internal Dictionary<string, AttributeString> CustomAttributes { get; private set; } = new Dictionary<string, AttributeString>();
        internal ElementsList<BaseElement> CustomElements { get; private set; }

        public bool IsIncluded { get; internal set; } = true;

        protected BaseElement(string name)
        {
            m_Name = name;
            m_ID = Interlocked.Increment(ref s_ElementIdCounter);
            CustomElements = new ElementsList<BaseElement>(this);
        }

        /// <summary>
        /// Copies the ID, the inclusion, the custom attributes and the custom elements; typed
        /// attributes and children are copied by the subclass.
        /// </summary>
        protected BaseElement(BaseElement element) : this(element.m_Name)
        {
            CopyFrom(element);
        }

        private protected void CopyFrom(BaseElement element)
        {
            m_ID = element.m_ID;
            IsIncluded = element.IsIncluded;
            CustomAttributes = ManifestUtils.CloneDictionary(this, element.CustomAttributes);
            CustomElements = new ElementsList<BaseElement>(element.CustomElements, this);
        }

        internal abstract BaseElement Clone();

        public uint GetID() => m_ID;

        public string GetName() => m_Name;

        /// <summary>
        /// The tag name, followed by the android:name value when the element has one, e.g.
        /// activity[com.example.Main].
        /// </summary>
        public string GetUniqueName()
        {
            var name = GetCustomAttribute("android:name")?.Value;
            return name == null ? m_Name : $"{m_Name}[{name}]";
        }

        internal void SetParentList(IList list)
        {
            m_ParentList = list;
        }

        /// <summary>
        /// Excludes the element and takes it out of the list that holds it.
        /// </summary>
        public BaseElement Remove()
        {
            m_ParentList?.Remove(this);
            m_ParentList = null;
            IsIncluded = false;
            return this;
        }

        internal T AddDefaultAttribute<T>(T attribute) where T : BaseAttribute
        {
            DefaultAttributes[attribute.Name] = attribute;
            return attribute;
        }

        internal T AddDefaultElement<T>(T element) where T : BaseElement
        {
            element.Parent = this;
            return element;
        }

        /// <summary>
        /// Sets a typed attribute when the element has one under that name, else a custom one.
        /// </summary>
        public void SetCustomAttribute(string name, string value)
        {
            if (DefaultAttributes.TryGetValue(name, out var attribute))
                attribute.UpdateValue(value);
            else if (CustomAttributes.TryGetValue(name, out var customAttribute))
                customAttribute.UpdateValue(value);
            else
                CustomAttributes[name] = new AttributeString(this, name, value);
        }

        public BaseAttribute GetCustomAttribute(string name)
        {
            if (DefaultAttributes.TryGetValue(name, out var attribute))
                return attribute;
            return CustomAttributes.TryGetValue(name, out var customAttribute) ? customAttribute : null;
        }

        /// <summary>
        /// The typed attributes that are set and all custom attributes.
        /// </summary>
        public Dictionary<string, BaseAttribute> GetAllAttributes()
        {
            return DefaultAttributes.Where(a => a.Value.Value != null)
                .Concat(CustomAttributes.Select(a => new KeyValuePair<string, BaseAttribute>(a.Key, a.Value)))
                .ToDictionary(a => a.Key, a => a.Value);
        }

        public BaseElement AddCustomElement(string name, Dictionary<string, string> attributes)
        {
            var element = new CustomElement(name);
            foreach (var attribute in attributes ?? new Dictionary<string, string>())
                element.SetCustomAttribute(attribute.Key, attribute.Value);
            CustomElements.AddElement(element);
            return element;
        }

        sealed class CustomElement : BaseElement
        {
            internal CustomElement(string name) : base(name) { }

            CustomElement(CustomElement element) : base(element) { }

            internal override BaseElement Clone() => new CustomElement(this);
        }
    }
}
