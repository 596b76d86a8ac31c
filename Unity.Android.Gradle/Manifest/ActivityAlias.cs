/*
 * An activity alias of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    /// <summary>
    /// The children of an activity-alias are kept in two typed lists, one for intent filters and
    /// one for meta data, each created with this element as its owner.
    /// </summary>
    public sealed class ActivityAlias : BaseElement
    {
        public ElementsList<IntentFilter> IntentFilterList { get; internal set; }
        public ElementsList<MetaData> MetaDataList { get; internal set; }

        public ActivityAlias() : base("activity-alias")
        {
            IntentFilterList = new ElementsList<IntentFilter>(this);
            MetaDataList = new ElementsList<MetaData>(this);
        }

        /// <summary>
        /// The copy builds new lists from the source's lists and passes this element as their
        /// owner, so the clone's lists are not the source's list objects.
        /// </summary>
        ActivityAlias(ActivityAlias activityAlias) : base(activityAlias)
        {
            IntentFilterList = new ElementsList<IntentFilter>(activityAlias.IntentFilterList, this);
            MetaDataList = new ElementsList<MetaData>(activityAlias.MetaDataList, this);
        }

        internal override BaseElement Clone()
        {
            return new ActivityAlias(this);
        }
    }
}
