/*
 * A manifest attribute holding text.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class AttributeString : BaseAttribute
    {
        /// <summary>
        /// A null value means unset. BaseElement.GetAllAttributes leaves out a typed attribute
        /// while its Value is null.
        /// </summary>
        internal AttributeString(BaseElement parent, string name, string value = null) : base(parent, name, value) { }

        internal AttributeString(BaseElement parent, AttributeString attribute) : base(parent, attribute) { }

        /// <summary>
        /// Set(null) clears the text but still raises Version and includes the owning element.
        /// </summary>
        public void Set(string value) => UpdateValue(value);

        public string Get() => Value;
    }
}
