/*
 * The queries element of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Queries : BaseElement
    {
        public ElementsList<Package> PackageList { get; internal set; }
        public ElementsList<Intent> IntentList { get; internal set; }
        public ElementsList<Provider> ProviderList { get; internal set; }

        /// <summary>
        /// The three lists start empty, and this element is their owner.
        /// </summary>
        public Queries() : base("queries")
        {
            PackageList = new ElementsList<Package>(this);
            IntentList = new ElementsList<Intent>(this);
            ProviderList = new ElementsList<Provider>(this);
        }

        /// <summary>
        /// The base constructor copies the shared parts. The package, intent and provider lists are
        /// then copied into lists owned by the copy.
        /// </summary>
        Queries(Queries queries) : base(queries)
        {
            PackageList = new ElementsList<Package>(queries.PackageList, this);
            IntentList = new ElementsList<Intent>(queries.IntentList, this);
            ProviderList = new ElementsList<Provider>(queries.ProviderList, this);
        }

        /// <summary>
        /// The clone shares the source's ID, which a merge needs for pairing.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new Queries(this);
        }
    }
}
