/*
 * The root manifest element of the manifest, with its typed children in lists and in single slots;
 * a slot stays out of the file until it is parsed or set.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Manifest : BaseElement
    {
        public ElementsList<SupportsGlTexture> SupportsGlTextureList { get; internal set; }
        /// <summary>
        /// Every list is created in the constructor and replaced by a copy in the copy constructor,
        /// so none is null on a constructed manifest.
        /// </summary>
        public ElementsList<UsesPermissionSdk23> UsesPermissionSdk23List { get; internal set; }
        public ElementsList<Instrumentation> InstrumentationList { get; internal set; }
        public ElementsList<PermissionGroup> PermissionGroupList { get; internal set; }
        public ElementsList<PermissionTree> PermissionTreeList { get; internal set; }
        public ElementsList<UsesPermission> UsesPermissionList { get; internal set; }
        public ElementsList<UsesFeature> UsesFeatureList { get; internal set; }
        public ElementsList<Permission> PermissionList { get; internal set; }
        /// <summary>
        /// Queries is a list, so a manifest can hold more than one queries element.
        /// </summary>
        public ElementsList<Queries> QueriesList { get; internal set; }
        /// <summary>
        /// The single slots below are never null after construction. Each holds an element whose
        /// IsIncluded flag says whether it is present.
        /// </summary>
        public Application Application { get; internal set; }
        public UsesConfiguration UsesConfiguration { get; internal set; }
        public SupportsScreens SupportsScreens { get; internal set; }
        public CompatibleScreens CompatibleScreens { get; internal set; }
        public UsesSdk UsesSdk { get; internal set; }

        public Manifest() : base("manifest")
        {
            SupportsGlTextureList = new ElementsList<SupportsGlTexture>(this);
            UsesPermissionSdk23List = new ElementsList<UsesPermissionSdk23>(this);
            InstrumentationList = new ElementsList<Instrumentation>(this);
            PermissionGroupList = new ElementsList<PermissionGroup>(this);
            PermissionTreeList = new ElementsList<PermissionTree>(this);
            UsesPermissionList = new ElementsList<UsesPermission>(this);
            UsesFeatureList = new ElementsList<UsesFeature>(this);
            PermissionList = new ElementsList<Permission>(this);
            QueriesList = new ElementsList<Queries>(this);
            // The object initializer sets IsIncluded to false before AddDefaultElement makes this
            // manifest the child's Parent. Setting a typed attribute on the child later sets
            // IsIncluded back to true through UpdateValue, so callers never create the slot
            // themselves. The slot has no parent list, so Remove on it only clears IsIncluded.
            Application = AddDefaultElement(new Application { IsIncluded = false });
            UsesConfiguration = AddDefaultElement(new UsesConfiguration { IsIncluded = false });
            SupportsScreens = AddDefaultElement(new SupportsScreens { IsIncluded = false });
            CompatibleScreens = AddDefaultElement(new CompatibleScreens { IsIncluded = false });
            UsesSdk = AddDefaultElement(new UsesSdk { IsIncluded = false });
        }

        /// <summary>
        /// base(manifest) has already copied the ID, the inclusion and the custom attributes and
        /// elements by the time the lists below are rebuilt as lists owned by the copy.
        /// </summary>
        Manifest(Manifest manifest) : base(manifest)
        {
            SupportsGlTextureList = new ElementsList<SupportsGlTexture>(manifest.SupportsGlTextureList, this);
            UsesPermissionSdk23List = new ElementsList<UsesPermissionSdk23>(manifest.UsesPermissionSdk23List, this);
            InstrumentationList = new ElementsList<Instrumentation>(manifest.InstrumentationList, this);
            PermissionGroupList = new ElementsList<PermissionGroup>(manifest.PermissionGroupList, this);
            PermissionTreeList = new ElementsList<PermissionTree>(manifest.PermissionTreeList, this);
            UsesPermissionList = new ElementsList<UsesPermission>(manifest.UsesPermissionList, this);
            UsesFeatureList = new ElementsList<UsesFeature>(manifest.UsesFeatureList, this);
            PermissionList = new ElementsList<Permission>(manifest.PermissionList, this);
            QueriesList = new ElementsList<Queries>(manifest.QueriesList, this);
            // Each slot is cloned and then passed through AddDefaultElement, so the clone's Parent
            // is the new manifest rather than the source.
            Application = AddDefaultElement(ManifestUtils.CloneElement(manifest.Application));
            UsesConfiguration = AddDefaultElement(ManifestUtils.CloneElement(manifest.UsesConfiguration));
            SupportsScreens = AddDefaultElement(ManifestUtils.CloneElement(manifest.SupportsScreens));
            CompatibleScreens = AddDefaultElement(ManifestUtils.CloneElement(manifest.CompatibleScreens));
            UsesSdk = AddDefaultElement(ManifestUtils.CloneElement(manifest.UsesSdk));
        }

        /// <summary>
        /// The copy keeps the manifest's ID, so a merge can match it with the original root.
        /// </summary>
        internal override BaseElement Clone()
        {
            return new Manifest(this);
        }
    }
}
