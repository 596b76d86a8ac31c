/*
 * A custom element that is kept as its text, such as a line or a block that no default element
 * takes.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a custom gradle element given by its content.
    /// </summary>
    public sealed class Element : BaseElement
    {
        public Element(string content)
        {
            RawValue = content;
        }

        private Element(Element element) : base(element) {}

        public override string GetUniqueName()
        {
            return RawValue;
        }

        internal override BaseElement Clone()
        {
            return new Element(this);
        }
    }
}
