/*
 * Base of the typed attribute sets that manifest elements expose, bound to the element that owns
 * the attributes.
 */
namespace Unity.Android.Gradle.Manifest
{
    public abstract class BaseAttributesContainer
    {
        internal BaseElement Parent { get; }

        internal BaseAttributesContainer(BaseElement parent)
        {
            Parent = parent;
        }

        internal BaseAttributesContainer(BaseElement parent, BaseAttributesContainer container) : this(parent) { }
    }
}
