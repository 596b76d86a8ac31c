/*
 * A content provider of the manifest, with its typed children in lists.
 */
namespace Unity.Android.Gradle.Manifest
{
    /// <summary>
    /// A provider has list children only. Unlike Manifest or Intent, it has no single slots that
    /// start excluded.
    /// </summary>
    public sealed class Provider : BaseElement
    {
        public ElementsList<MetaData> MetaDataList { get; internal set; }
        public ElementsList<GrantUriPermission> GrantUriPermissionList { get; internal set; }
        public ElementsList<IntentFilter> IntentFilterList { get; internal set; }
        public ElementsList<PathPermission> PathPermissionList { get; internal set; }

        /// <summary>
        /// All four lists start empty and are owned by this provider.
        /// </summary>
        public Provider() : base("provider")
        {
            MetaDataList = new ElementsList<MetaData>(this);
            GrantUriPermissionList = new ElementsList<GrantUriPermission>(this);
            IntentFilterList = new ElementsList<IntentFilter>(this);
            PathPermissionList = new ElementsList<PathPermission>(this);
        }

        /// <summary>
        /// The base constructor copies the ID, the inclusion and the custom attributes and
        /// elements. Each typed list is then copied into a list owned by the new provider.
        /// </summary>
        Provider(Provider provider) : base(provider)
        {
            MetaDataList = new ElementsList<MetaData>(provider.MetaDataList, this);
            GrantUriPermissionList = new ElementsList<GrantUriPermission>(provider.GrantUriPermissionList, this);
            IntentFilterList = new ElementsList<IntentFilter>(provider.IntentFilterList, this);
            PathPermissionList = new ElementsList<PathPermission>(provider.PathPermissionList, this);
        }

        /// <summary>
        /// The clone keeps the same ID, which a merge uses to pair it with the source.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new Provider(this);
        }
    }
}
