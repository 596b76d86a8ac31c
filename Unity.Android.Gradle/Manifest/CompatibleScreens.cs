/*
 * The compatible-screens element of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class CompatibleScreens : BaseElement
    {
        public ElementsList<Screen> ScreenList { get; internal set; }

        public CompatibleScreens() : base("compatible-screens")
        {
            // The list starts empty and is owned by this element.
            ScreenList = new ElementsList<Screen>(this);
        }

        CompatibleScreens(CompatibleScreens compatibleScreens) : base(compatibleScreens)
        {
            // By the time this runs, the base constructor has copied the ID, the inclusion and the
            // custom parts. This line copies the screen list into a list owned by the copy.
            ScreenList = new ElementsList<Screen>(compatibleScreens.ScreenList, this);
        }

        /// <summary>
        /// The copy keeps this element's ID, so a merge can pair it with the source.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new CompatibleScreens(this);
        }
    }
}
