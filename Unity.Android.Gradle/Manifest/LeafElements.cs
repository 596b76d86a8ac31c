/*
 * Manifest elements without typed children or typed attributes; their attributes and children are
 * custom ones. Each tag has its own type so that operators can file it.
 */
namespace Unity.Android.Gradle.Manifest
{
    /// <summary>
    /// The self-referencing constraint with new() lets one shared Clone build the exact tag type,
    /// so no leaf type needs its own copy constructor.
    /// </summary>
    public abstract class LeafElement<T> : BaseElement where T : LeafElement<T>, new()
    {
        protected LeafElement(string name) : base(name) { }

        internal override BaseElement Clone()
        {
            // new T() takes a fresh ID from the global counter. CopyFrom then replaces it with
            // this element's ID, inclusion, custom attributes and custom elements. If CopyFrom
            // were skipped, the clone would carry a new ID and a merge could not pair it with its
            // source.
            var clone = new T();
            clone.CopyFrom(this);
            return clone;
        }
    }

    /// <summary>
    /// Each leaf type only passes its tag name. The public parameterless constructor is what the
    /// new() constraint needs. Each tag string is also the key under which OperatorFactory maps the
    /// tag to EmptyElement of the same type.
    /// </summary>
    public sealed class SupportsGlTexture : LeafElement<SupportsGlTexture> { public SupportsGlTexture() : base("supports-gl-texture") { } }
    public sealed class Instrumentation : LeafElement<Instrumentation> { public Instrumentation() : base("instrumentation") { } }
    public sealed class PermissionGroup : LeafElement<PermissionGroup> { public PermissionGroup() : base("permission-group") { } }
    public sealed class PermissionTree : LeafElement<PermissionTree> { public PermissionTree() : base("permission-tree") { } }
    public sealed class UsesPermission : LeafElement<UsesPermission> { public UsesPermission() : base("uses-permission") { } }
    public sealed class UsesFeature : LeafElement<UsesFeature> { public UsesFeature() : base("uses-feature") { } }
    public sealed class Permission : LeafElement<Permission> { public Permission() : base("permission") { } }
    public sealed class UsesConfiguration : LeafElement<UsesConfiguration> { public UsesConfiguration() : base("uses-configuration") { } }
    public sealed class SupportsScreens : LeafElement<SupportsScreens> { public SupportsScreens() : base("supports-screens") { } }
    public sealed class UsesNativeLibrary : LeafElement<UsesNativeLibrary> { public UsesNativeLibrary() : base("uses-native-library") { } }
    public sealed class UsesLibrary : LeafElement<UsesLibrary> { public UsesLibrary() : base("uses-library") { } }
    public sealed class MetaData : LeafElement<MetaData> { public MetaData() : base("meta-data") { } }
    public sealed class Profileable : LeafElement<Profileable> { public Profileable() : base("profileable") { } }
    public sealed class Layout : LeafElement<Layout> { public Layout() : base("layout") { } }
    /// <summary>
    /// Screen elements are the items of CompatibleScreens.ScreenList.
    /// </summary>
    public sealed class Screen : LeafElement<Screen> { public Screen() : base("screen") { } }
    /// <summary>
    /// Category, Data and Action fill the lists of IntentFilter. Intent also holds a Data list and
    /// a single Action slot.
    /// </summary>
    public sealed class Category : LeafElement<Category> { public Category() : base("category") { } }
    public sealed class Data : LeafElement<Data> { public Data() : base("data") { } }
    /// <summary>
    /// Inside this namespace the name Action refers to this class, not System.Action.
    /// </summary>
    public sealed class Action : LeafElement<Action> { public Action() : base("action") { } }
    public sealed class Package : LeafElement<Package> { public Package() : base("package") { } }
    public sealed class GrantUriPermission : LeafElement<GrantUriPermission> { public GrantUriPermission() : base("grant-uri-permission") { } }
    public sealed class PathPermission : LeafElement<PathPermission> { public PathPermission() : base("path-permission") { } }
}
