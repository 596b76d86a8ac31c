/*
 * A manifest attribute holding a whole number, written as invariant text; null when unset.
 */
using System.Globalization;

namespace Unity.Android.Gradle.Manifest
{
    public sealed class AttributeInteger : BaseAttribute
    {
        internal AttributeInteger(BaseElement parent, string name) : base(parent, name, null) { }

        internal AttributeInteger(BaseElement parent, AttributeInteger attribute) : base(parent, attribute) { }

        public void Set(int value) => UpdateValue(value.ToString(CultureInfo.InvariantCulture));

        public int? Get() => Value == null ? null : int.Parse(Value, CultureInfo.InvariantCulture);
    }
}
