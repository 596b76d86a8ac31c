/*
 * Models gradle.properties as a root block with six fixed properties, each written with an equals
 * sign. The public constructor registers them as default elements. The private copy constructor
 * clones each one from the source file, and Clone then runs SetCopiedDependencies on the result.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing the root gradle.properties file used in the build.
    /// </summary>
    public sealed class GradlePropertiesFile : BaseGradleFile
    {
        /// <summary>
        /// Gets the jvm argument value, this will return null if argument is missing or not set.
        /// Used to set execution behavior of the build, which effects performance.
        /// </summary>
        public Property<string> JvmArgs { get; }

        /// <summary>
        /// Gets the parallel property value.
        /// Used to instruct gradle build system to run subproject like unityLibrary in defined order or in parallel.
        /// </summary>
        public PropertyBoolean Parallel { get; }

        /// <summary>
        /// Gets the unityStreamingAssets property value.
        /// This is required by unity as runtime property, to enable streaming assets.
        /// </summary>
        public Property<string> UnityStreamingAssets { get; }

        /// <summary>
        /// Gets the unityRootPath property value.
        /// This is required by unity as runtime property, to know which dynamic path to use. Were the export root is only known at runtime.
        /// </summary>
        public PropertyString UnityRootPath { get; }

        /// <summary>
        /// Gets the unityProjectPath property value.
        /// This is required by unity as runtime property, to know which dynamic path to use. Were the project root is only known at runtime.
        /// </summary>
        public PropertyString UnityProjectPath { get; }

        /// <summary>
        /// Gets the android.bundle.enableUncompressedNativeLibs property value.
        /// This is required by unity as runtime property, to enable enableUncompressedNativeLibs, to be packed into androide app bundle.
        /// </summary>
        public PropertyBoolean EnableUncompressedNativeLibs { get; }

        /// <summary>
        /// A constructor for exported gradle.properties.
        /// </summary>
        public GradlePropertiesFile()
        {
            // Each property registered here needs a matching CloneDefaultElement line in the copy
            // constructor, because a get-only property left unassigned there would be null on
            // every clone.
            JvmArgs = InitDefaultElement(new Property<string>("org.gradle.jvmargs", AssignType.Equals));
            Parallel = InitDefaultElement(new PropertyBoolean("org.gradle.parallel", AssignType.Equals));

            // unity specific properties
            UnityStreamingAssets = InitDefaultElement(new Property<string>("unityStreamingAssets", AssignType.Equals));
            UnityRootPath = InitDefaultElement(new PropertyString("unityRootPath", AssignType.Equals));
            UnityProjectPath = InitDefaultElement(new PropertyString("unityProjectPath", AssignType.Equals));

            EnableUncompressedNativeLibs = InitDefaultElement(new PropertyBoolean("android.bundle.enableUncompressedNativeLibs", AssignType.Equals));
        }

        /// <summary>
        /// A constructor used to clone an existing GradlePropertiesFile.
        /// </summary>
        /// <param name="gradlePropertiesFile">Gradle properties file to be cloned</param>
        private GradlePropertiesFile(GradlePropertiesFile gradlePropertiesFile) : base(gradlePropertiesFile)
        {
            // Each clone replaces the matching property of this copy, so its value and ID come
            // from the source file.
            JvmArgs = CloneDefaultElement(gradlePropertiesFile.JvmArgs);
            Parallel = CloneDefaultElement(gradlePropertiesFile.Parallel);

            UnityStreamingAssets = CloneDefaultElement(gradlePropertiesFile.UnityStreamingAssets);
            UnityRootPath = CloneDefaultElement(gradlePropertiesFile.UnityRootPath);
            UnityProjectPath = CloneDefaultElement(gradlePropertiesFile.UnityProjectPath);
            EnableUncompressedNativeLibs = CloneDefaultElement(gradlePropertiesFile.EnableUncompressedNativeLibs);
        }

        /// <summary>
        /// Creates a deep copy of this element.
        /// All elements <see cref="BaseElement.m_UserModified"/> variable is copied to th clone to differentiate if copy will be used for written unmodified template or for export into full gradle build.
        /// </summary>
        /// <returns>A clone element</returns>
        internal override BaseElement Clone()
        {
            var clone = new GradlePropertiesFile(this);
            // Dependencies are set up on the finished clone, after every default element has been
            // copied.
            GradleUtils.SetCopiedDependencies(clone);
            return clone;
        }
    }
}
