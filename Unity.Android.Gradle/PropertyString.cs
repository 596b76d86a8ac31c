/*
 * A property with a string value.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a gradle property with a string value.
    /// </summary>
    public sealed class PropertyString : Property<string>
    {
        public PropertyString(string name, AssignType assignType) : base(name, assignType) {}

        private PropertyString(PropertyString property) : base(property) {}

        internal override BaseElement Clone()
        {
            return new PropertyString(this);
        }
    }
}
