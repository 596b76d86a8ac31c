/*
 * An AndroidManifest.xml: its XML declaration and its manifest root, which is null until one is
 * parsed or assigned.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class AndroidManifestFile
    {
        public XmlProlog Xml { get; } = new XmlProlog();

        public Manifest Manifest { get; set; }
    }
}
