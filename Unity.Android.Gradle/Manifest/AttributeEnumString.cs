/*
 * A manifest attribute holding one value of an enum, written as the lower-case member name.
 */
using System;

namespace Unity.Android.Gradle.Manifest
{
    public sealed class AttributeEnumString<T> : BaseAttribute where T : struct, Enum
    {
        internal AttributeEnumString(BaseElement parent, string name) : base(parent, name, null) { }

        internal AttributeEnumString(BaseElement parent, AttributeEnumString<T> attribute) : base(parent, attribute) { }

        public void Set(T value) => UpdateValue(value.ToString().ToLowerInvariant());

        public T? Get() => Value == null ? null : Enum.Parse<T>(Value, true);
    }
}
