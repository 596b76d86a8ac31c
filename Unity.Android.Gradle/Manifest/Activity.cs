/*
 * An activity of the manifest, with its typed children in lists and in single slots; a slot stays
 * out of the file until it is parsed or set.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Activity : BaseElement
    {
        public ElementsList<IntentFilter> IntentFilterList { get; internal set; }
        public ElementsList<MetaData> MetaDataList { get; internal set; }
        public Layout Layout { get; internal set; }

        public Activity() : base("activity")
        {
            IntentFilterList = new ElementsList<IntentFilter>(this);
            MetaDataList = new ElementsList<MetaData>(this);
            Layout = AddDefaultElement(new Layout { IsIncluded = false });
        }

        Activity(Activity activity) : base(activity)
        {
            IntentFilterList = new ElementsList<IntentFilter>(activity.IntentFilterList, this);
            MetaDataList = new ElementsList<MetaData>(activity.MetaDataList, this);
            Layout = AddDefaultElement(ManifestUtils.CloneElement(activity.Layout));
        }

        internal override BaseElement Clone()
        {
            return new Activity(this);
        }
    }
}
