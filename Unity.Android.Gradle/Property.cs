/*
 * A property with a typed value, kept as its invariant text. Booleans are written in lower case as
 * gradle expects.
 */
using System;
using System.Globalization;

namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a gradle property of type <typeparamref name="T"/>.
    /// </summary>
    public class Property<T> : BaseProperty
    {
        public Property(string name, AssignType assignType) : base(name, assignType) {}

        protected Property(Property<T> property) : base(property) {}

        /// <summary>
        /// Sets the property value.
        /// </summary>
        public void Set(T value)
        {
            SetRaw(value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture));
            m_UserModified = true;
        }

        /// <summary>
        /// Gets the property value, or the default value when it is not set.
        /// </summary>
        public T Get()
        {
            var raw = GetRaw();
            if (raw == null)
                return default;
            return (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
        }

        internal override BaseElement Clone()
        {
            return new Property<T>(this);
        }
    }
}
