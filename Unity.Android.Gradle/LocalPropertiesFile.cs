/*
 * Models local.properties as a root block with three path properties written with AssignType.None.
 * The copy constructor clones each of them, and Clone sets up copied dependencies on the result.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Representation of local.properties file used in the build.
    /// </summary>
    public class LocalPropertiesFile : BaseGradleFile
    {
        public LocalPropertiesFile()
        {
            SdkDir = InitDefaultElement(new Property<string>("sdk.dir", AssignType.None));
            CMakeDir = InitDefaultElement(new Property<string>("cmake.dir", AssignType.None));
            NdkSymlinkDir = InitDefaultElement(new Property<string>("ndk.symlinkdir", AssignType.None));
        }

        /// <summary>
        /// Each property from the public constructor needs a CloneDefaultElement line here, or it
        /// stays null on clones.
        /// </summary>
        private LocalPropertiesFile(LocalPropertiesFile localPropertiesFile) : base(localPropertiesFile)
        {
            SdkDir = CloneDefaultElement(localPropertiesFile.SdkDir);
            CMakeDir = CloneDefaultElement(localPropertiesFile.CMakeDir);
            NdkSymlinkDir = CloneDefaultElement(localPropertiesFile.NdkSymlinkDir);
        }

        public Property<string> SdkDir { get; }

        public Property<string> CMakeDir { get; }

        public Property<string> NdkSymlinkDir { get; }

        internal override BaseElement Clone()
        {
            var clone = new LocalPropertiesFile(this);
            GradleUtils.SetCopiedDependencies(clone);
            return clone;
        }
    }
}
