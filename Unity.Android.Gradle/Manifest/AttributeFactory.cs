/*
 * Creates the typed attributes of the manifest elements under their XML names; the declaration's
 * version and encoding start at their usual values.
 */
namespace Unity.Android.Gradle.Manifest
{
    /// <summary>
    /// Values of the XML declaration's standalone attribute. AttributeEnumString writes them as the
    /// lower-case member name, so Yes becomes "yes", and reads them back without regard to case.
    /// </summary>
    public enum Standalone
    {
        Yes,
        No
    }

    static class AttributeFactory
    {
        /// <summary>
        /// The starting value goes through the constructor rather than UpdateValue, so the
        /// attribute's Version stays 0 and the owning element's inclusion is not changed by it.
        /// </summary>
        internal static AttributeString CreateVersion(BaseElement parent) => new AttributeString(parent, "version", XmlProlog.DefaultVersion);

        internal static AttributeString CreateEncoding(BaseElement parent) => new AttributeString(parent, "encoding", XmlProlog.DefaultEncoding);

        /// <summary>
        /// This attribute starts with no value, so Get returns null until it is set.
        /// </summary>
        internal static AttributeEnumString<Standalone> CreateStandalone(BaseElement parent) => new AttributeEnumString<Standalone>(parent, "standalone");

        /// <summary>
        /// The prefix is part of the key. Once registered with AddDefaultAttribute,
        /// SetCustomAttribute("android:name", ...) reaches this typed attribute and not a custom
        /// one.
        /// </summary>
        internal static AttributeString CreateName(BaseElement parent) => new AttributeString(parent, "android:name");

        /// <summary>
        /// SDK levels start unset, and Get returns null until a number is set.
        /// </summary>
        internal static AttributeInteger CreateMinSdkVersion(BaseElement parent) => new AttributeInteger(parent, "android:minSdkVersion");

        internal static AttributeInteger CreateMaxSdkVersion(BaseElement parent) => new AttributeInteger(parent, "android:maxSdkVersion");

        internal static AttributeInteger CreateTargetSdkVersion(BaseElement parent) => new AttributeInteger(parent, "android:targetSdkVersion");
    }
}
