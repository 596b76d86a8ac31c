/*
 * An intent filter of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class IntentFilter : BaseElement
    {
        public ElementsList<Category> CategoryList { get; internal set; }
        public ElementsList<Data> DataList { get; internal set; }
        public ElementsList<Action> ActionList { get; internal set; }

        /// <summary>
        /// The three lists start empty. This element has no single-slot children, so nothing here
        /// needs to start excluded.
        /// </summary>
        public IntentFilter() : base("intent-filter")
        {
            CategoryList = new ElementsList<Category>(this);
            DataList = new ElementsList<Data>(this);
            ActionList = new ElementsList<Action>(this);
        }

        /// <summary>
        /// The base constructor copies the ID, the inclusion and the custom attributes and
        /// elements. Each typed list is then copied into a list owned by the new filter.
        /// </summary>
        IntentFilter(IntentFilter intentFilter) : base(intentFilter)
        {
            CategoryList = new ElementsList<Category>(intentFilter.CategoryList, this);
            DataList = new ElementsList<Data>(intentFilter.DataList, this);
            ActionList = new ElementsList<Action>(intentFilter.ActionList, this);
        }

        /// <summary>
        /// The clone shares the source's ID, which a merge uses to pair the two.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new IntentFilter(this);
        }
    }
}
