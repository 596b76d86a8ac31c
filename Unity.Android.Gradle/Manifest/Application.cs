/*
 * The application element of the manifest, with its typed children in lists and in single slots; a
 * slot stays out of the file until it is parsed or set.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Application : BaseElement
    {
        public ElementsList<UsesNativeLibrary> UsesNativeLibraryList { get; internal set; }
        public ElementsList<UsesLibrary> UsesLibraryList { get; internal set; }
        public ElementsList<Service> ServiceList { get; internal set; }
        public ElementsList<Receiver> ReceiverList { get; internal set; }
        public ElementsList<Provider> ProviderList { get; internal set; }
        public ElementsList<MetaData> MetaDataList { get; internal set; }
        public ElementsList<Activity> ActivityList { get; internal set; }
        public ElementsList<ActivityAlias> ActivityAliasList { get; internal set; }
        /// <summary>
        /// Profileable is the one single-slot child; the lists above hold any number of elements of
        /// their type.
        /// </summary>
        public Profileable Profileable { get; internal set; }

        public Application() : base("application")
        {
            UsesNativeLibraryList = new ElementsList<UsesNativeLibrary>(this);
            UsesLibraryList = new ElementsList<UsesLibrary>(this);
            ServiceList = new ElementsList<Service>(this);
            ReceiverList = new ElementsList<Receiver>(this);
            ProviderList = new ElementsList<Provider>(this);
            MetaDataList = new ElementsList<MetaData>(this);
            ActivityList = new ElementsList<Activity>(this);
            ActivityAliasList = new ElementsList<ActivityAlias>(this);
            // IsIncluded starts false, and AddDefaultElement returns the element it registers, so
            // the property and the default element are the same object.
            Profileable = AddDefaultElement(new Profileable { IsIncluded = false });
        }

        /// <summary>
        /// Each list is rebuilt from the source's list with this element as owner, and Profileable
        /// is cloned and registered as a default element of the copy, so the copy does not keep the
        /// source's Profileable object.
        /// </summary>
        Application(Application application) : base(application)
        {
            UsesNativeLibraryList = new ElementsList<UsesNativeLibrary>(application.UsesNativeLibraryList, this);
            UsesLibraryList = new ElementsList<UsesLibrary>(application.UsesLibraryList, this);
            ServiceList = new ElementsList<Service>(application.ServiceList, this);
            ReceiverList = new ElementsList<Receiver>(application.ReceiverList, this);
            ProviderList = new ElementsList<Provider>(application.ProviderList, this);
            MetaDataList = new ElementsList<MetaData>(application.MetaDataList, this);
            ActivityList = new ElementsList<Activity>(application.ActivityList, this);
            ActivityAliasList = new ElementsList<ActivityAlias>(application.ActivityAliasList, this);
            Profileable = AddDefaultElement(ManifestUtils.CloneElement(application.Profileable));
        }

        /// <summary>
        /// Cloning goes through the private copy constructor, which copies all eight lists and the
        /// Profileable slot.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new Application(this);
        }
    }
}
