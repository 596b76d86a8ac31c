/*
 * A property with a boolean value, written as true or false.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a gradle property with a boolean value.
    /// </summary>
    public sealed class PropertyBoolean : Property<bool>
    {
        public PropertyBoolean(string name, AssignType assignType) : base(name, assignType) {}

        private PropertyBoolean(PropertyBoolean property) : base(property) {}

        internal override BaseElement Clone()
        {
            return new PropertyBoolean(this);
        }
    }
}
