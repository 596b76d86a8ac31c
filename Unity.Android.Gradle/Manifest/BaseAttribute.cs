/*
 * One attribute of a manifest element, kept as the text that the XML holds. The version grows on
 * every change, so a merge can tell a value that was set again from one left alone. Setting a value
 * includes the element that owns the attribute.
 */
namespace Unity.Android.Gradle.Manifest
{
    public abstract class BaseAttribute
    {
        readonly BaseElement m_Parent;

        internal string Name { get; }
        public string Value { get; private set; }
        internal int Version { get; private set; }

        internal BaseAttribute(BaseElement parent, string name, string value)
        {
            m_Parent = parent;
            Name = name;
            Value = value;
        }

        internal BaseAttribute(BaseElement parent, BaseAttribute attribute) : this(parent, attribute.Name, attribute.Value)
        {
            Version = attribute.Version;
        }

        internal void UpdateValue(string value)
        {
            Value = value;
            Version++;
            m_Parent.IsIncluded = true;
        }
    }
}
