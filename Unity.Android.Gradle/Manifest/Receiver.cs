/*
 * A broadcast receiver of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Receiver : BaseElement
    {
        public ElementsList<MetaData> MetaDataList { get; internal set; }
        public ElementsList<IntentFilter> IntentFilterList { get; internal set; }

        /// <summary>
        /// Both lists start empty and belong to this receiver.
        /// </summary>
        public Receiver() : base("receiver")
        {
            MetaDataList = new ElementsList<MetaData>(this);
            IntentFilterList = new ElementsList<IntentFilter>(this);
        }

        /// <summary>
        /// After the base copy of the ID and the custom parts, both lists are copied into lists
        /// owned by the new receiver.
        /// </summary>
        Receiver(Receiver receiver) : base(receiver)
        {
            MetaDataList = new ElementsList<MetaData>(receiver.MetaDataList, this);
            IntentFilterList = new ElementsList<IntentFilter>(receiver.IntentFilterList, this);
        }

        /// <summary>
        /// The copy keeps the ID so a merge can pair it.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new Receiver(this);
        }
    }
}
