/*
 * A service of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Service : BaseElement
    {
        public ElementsList<MetaData> MetaDataList { get; internal set; }
        public ElementsList<IntentFilter> IntentFilterList { get; internal set; }

        /// <summary>
        /// Both lists start empty and belong to this service.
        /// </summary>
        public Service() : base("service")
        {
            MetaDataList = new ElementsList<MetaData>(this);
            IntentFilterList = new ElementsList<IntentFilter>(this);
        }

        /// <summary>
        /// After the base copy of the ID and the custom parts, both lists are copied into lists
        /// owned by the new service.
        /// </summary>
        Service(Service service) : base(service)
        {
            MetaDataList = new ElementsList<MetaData>(service.MetaDataList, this);
            IntentFilterList = new ElementsList<IntentFilter>(service.IntentFilterList, this);
        }

        /// <summary>
        /// The copy keeps the ID, which a merge uses for pairing.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new Service(this);
        }
    }
}
