/*
 * Holds the Android project's generated files for a modifier callback to read and replace: seven
 * fixed files exposed through properties, plus keyed collections of extra manifests, Gradle files,
 * properties files and raw byte contents. Each fixed-file getter returns its backing field only
 * when it is set; otherwise it throws through ValidateNotNull, whose message names a
 * player-settings template taken from MapTemplateSettingName. The Set methods only replace entries
 * whose path is already a key in the matching dictionary, so the key set never grows here. Per
 * their docs, those paths come from declarations made in AndroidProjectFilesModifier.Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Unity.Android.Gradle;
using Unity.Android.Gradle.Manifest;

namespace UnityEditor.Android
{
    /// <summary>
    /// Represents collection of files, which are part of the final Android project.
    /// </summary>
    public class AndroidProjectFiles
    {
        /// <summary>
        /// Keyed by project-relative path with the default string comparer, so lookups are ordinal
        /// and case-sensitive: "a/AndroidManifest.xml" and "A/AndroidManifest.xml" are different
        /// entries.
        /// </summary>
        internal Dictionary<string, AndroidManifestFile> AdditionalManifestsDictionary { get; } = new Dictionary<string, AndroidManifestFile>();
        internal Dictionary<string, ModuleBuildGradleFile> AdditionalBuildGradleFilesDictionary { get; } = new Dictionary<string, ModuleBuildGradleFile>();
        internal Dictionary<string, GradleSettingsFile> AdditionalGradleSettingsDictionary { get; } = new Dictionary<string, GradleSettingsFile>();
        internal Dictionary<string, GradlePropertiesFile> AdditionalGradlePropertiesDictionary { get; } = new Dictionary<string, GradlePropertiesFile>();
        /// <summary>
        /// Raw file contents stored as bytes; the string overload of SetFileContents converts text
        /// to UTF-8 before it is stored here.
        /// </summary>
        internal Dictionary<string, byte[]> AdditionalFilesWithContentsDictionary { get; } = new Dictionary<string, byte[]>();

        /// <summary>
        /// A null field means the file is not available, and the public getter turns that into a
        /// MemberAccessException instead of returning null.
        /// </summary>
        AndroidManifestFile m_LauncherManifest;
        AndroidManifestFile m_UnityLibraryManifest;
        ModuleBuildGradleFile m_LauncherBuildGradle;
        ModuleBuildGradleFile m_UnityLibraryBuildGradle;
        ProjectLevelBuildGradleFile m_ProjectLevelBuildGradle;
        GradleSettingsFile m_GradleSettings;
        GradlePropertiesFile m_GradleProperties;

        /// <summary>
        /// Launcher module AndroidManifest.xml equivalent.
        /// </summary>
        public AndroidManifestFile LauncherManifest { get => ValidateNotNull(m_LauncherManifest, nameof(LauncherManifest)); internal set => m_LauncherManifest = value; }

        /// <summary>
        /// Android Library module AndroidManifest.xml equivalent.
        /// </summary>
        public AndroidManifestFile UnityLibraryManifest { get => ValidateNotNull(m_UnityLibraryManifest, nameof(UnityLibraryManifest)); internal set => m_UnityLibraryManifest = value; }

        /// <summary>
        /// Launcher module build.gradle equivalent.
        /// </summary>
        public ModuleBuildGradleFile LauncherBuildGradle { get => ValidateNotNull(m_LauncherBuildGradle, nameof(LauncherBuildGradle)); internal set => m_LauncherBuildGradle = value; }

        /// <summary>
        /// Android Library build.gradle equivalent.
        /// </summary>
        public ModuleBuildGradleFile UnityLibraryBuildGradle { get => ValidateNotNull(m_UnityLibraryBuildGradle, nameof(UnityLibraryBuildGradle)); internal set => m_UnityLibraryBuildGradle = value; }

        /// <summary>
        /// Project build.gradle equivalent.
        /// </summary>
        public ProjectLevelBuildGradleFile ProjectLevelBuildGradle { get => ValidateNotNull(m_ProjectLevelBuildGradle, nameof(ProjectLevelBuildGradle)); internal set => m_ProjectLevelBuildGradle = value; }

        /// <summary>
        /// settings.gradle equivalent.
        /// </summary>
        public GradleSettingsFile GradleSettings { get => ValidateNotNull(m_GradleSettings, nameof(GradleSettings)); internal set => m_GradleSettings = value; }

        /// <summary>
        /// gradle.properties equivalent.
        /// </summary>
        public GradlePropertiesFile GradleProperties { get => ValidateNotNull(m_GradleProperties, nameof(GradleProperties)); internal set => m_GradleProperties = value; }

        /// <summary>
        /// Additional Android libraries build.gradle. Key is a relative library path.
        /// e.g "libraries/AndroidLibrary/build.gradle"
        /// </summary>
        public IReadOnlyDictionary<string, ModuleBuildGradleFile> AdditionalLibrariesBuildGradleFiles { get; internal set; }

        /// <summary>
        /// Reset manifest file contents. Path must be previously declared in AndroidProjectFilesModifier.Setup callback, by calling context object
        /// AddManifestFile method. If not it will throw an exception.
        /// </summary>
        /// <param name="path">Path to the file by which it was added to project</param>
        /// <param name="manifest">Manifest file object</param>
        public void SetManifestFile(string path, AndroidManifestFile manifest)
        {
            // All over the pairs is true when no key equals path. That also covers an empty
            // dictionary and a null path, since dictionary keys are never null. In each of these
            // cases an ArgumentException is thrown instead of the indexer creating a new entry.
            if (AdditionalManifestsDictionary.All(f => f.Key != path))
                throw new ArgumentException("Additional Android Manifest file was not declared in the Setup: " + path);

            // The key already exists, so the indexer only replaces the stored object; passing null
            // stores null for that path.
            AdditionalManifestsDictionary[path] = manifest;
        }

        /// <summary>
        /// Reset build.gradle file contents. Path must be previously declared in AndroidProjectFilesModifier.Setup callback, by calling context object
        /// AddBuildGradleFile method. If not it will throw an exception.
        /// </summary>
        /// <param name="path">Path to the file by which it was added to project</param>
        /// <param name="buildGradle">Build Gradle file object</param>
        public void SetBuildGradleFile(string path, ModuleBuildGradleFile buildGradle)
        {
            // Same rule as SetManifestFile, applied to the extra module build.gradle files. This
            // dictionary is separate from the manifest one, so one path may be a key in both.
            if (AdditionalBuildGradleFilesDictionary.All(f => f.Key != path))
                throw new ArgumentException("Additional Android Build Gradle file was not declared in the Setup: " + path);

            AdditionalBuildGradleFilesDictionary[path] = buildGradle;
        }

        /// <summary>
        /// Reset gradle.settings file contents. Path must be previously declared in AndroidProjectFilesModifier.Setup callback, by calling context object
        /// AddGradleSettingsFile method. If not it will throw an exception.
        /// </summary>
        /// <param name="path">Path to the file by which it was added to project</param>
        /// <param name="gradleSettings">Gradle settings file object</param>
        public void SetGradleSettingsFile(string path, GradleSettingsFile gradleSettings)
        {
            if (AdditionalGradleSettingsDictionary.All(f => f.Key != path))
                throw new ArgumentException("Additional Android Gradle Settings file was not declared in the Setup: " + path);

            AdditionalGradleSettingsDictionary[path] = gradleSettings;
        }

        /// <summary>
        /// Reset gradle.properties file contents. Path must be previously declared in AndroidProjectFilesModifier.Setup callback, by calling context object
        /// AddGradlePropertiesFile method. If not it will throw an exception.
        /// </summary>
        /// <param name="path">Path to the file by which it was added to project</param>
        /// <param name="gradleProperties">Gradle properties file object</param>
        public void SetGradlePropertiesFile(string path, GradlePropertiesFile gradleProperties)
        {
            if (AdditionalGradlePropertiesDictionary.All(f => f.Key != path))
                throw new ArgumentException("Additional Android Gradle Properties file was not declared in the Setup: " + path);

            AdditionalGradlePropertiesDictionary[path] = gradleProperties;
        }

        /// <summary>
        /// Reset file contents to new text. Path must be previously declared in AndroidProjectFilesModifier.Setup callback,
        /// by calling context object AddFileWithContents method. If not it will throw an exception.
        /// </summary>
        /// <param name="path">Path to the file by which it was added to project</param>
        /// <param name="contents">Contents of the file</param>
        public void SetFileContents(string path, string contents)
        {
            // Encoding.UTF8.GetBytes writes no byte order mark, and a null string throws
            // ArgumentNullException before the path check runs. For example, "é" becomes the two
            // bytes 0xC3 0xA9.
            SetFileContents(path, Encoding.UTF8.GetBytes(contents));
        }

        /// <summary>
        /// Reset file contents to binary data. Path must be previously declared in AndroidProjectFilesModifier.Setup callback,
        /// by calling context object AddFileWithContents method. If not it will throw an exception.
        /// </summary>
        /// <param name="path">Path to the file by which it was added to project</param>
        /// <param name="contents">Contents of the file</param>
        public void SetFileContents(string path, byte[] contents)
        {
            // Same declared-path check as the other Set methods; an undeclared path throws even
            // though the string overload has already encoded the text.
            if (AdditionalFilesWithContentsDictionary.All(f => f.Key != path))
                throw new ArgumentException("Additional file was not declared in the Setup: " + path);

            // The array reference is stored as given, so later changes the caller makes to that
            // same array show up in the stored contents.
            AdditionalFilesWithContentsDictionary[path] = contents;
        }

        /// <summary>
        /// Returns the file unchanged when it is present. The name is the property's nameof value,
        /// so the message can point at the matching template setting.
        /// </summary>
        static T ValidateNotNull<T>(T file, string name)
        {
            if (file == null)
            {
                // Example: with m_LauncherBuildGradle null, reading LauncherBuildGradle throws
                // with text ending in Remove "Custom Launcher Gradle Template" template in the
                // player settings to use this property.
                throw new MemberAccessException($"Cannot access property {name} because template is used for the underlying file. Remove {MapTemplateSettingName(name)} template in the player settings to use this property.");
            }
            return file;
        }

        /// <summary>
        /// Maps a property name to the quoted player-settings label of the template that takes its
        /// place. The result is inserted into the ValidateNotNull message, which is why each label
        /// carries its own quotes.
        /// </summary>
        static string MapTemplateSettingName(string propertyName)
        {
            // The cases use nameof, so a renamed property keeps its case label in step with it.
            switch (propertyName)
            {
                case nameof(LauncherManifest):
                    return "\"Custom Launcher Manifest\"";
                case nameof(UnityLibraryManifest):
                    return "\"Custom Main Manifest\"";
                case nameof(UnityLibraryBuildGradle):
                    return "\"Custom Main Gradle Template\"";
                case nameof(LauncherBuildGradle):
                    return "\"Custom Launcher Gradle Template\"";
                case nameof(ProjectLevelBuildGradle):
                    return "\"Custom Base Gradle Template\"";
                case nameof(GradleProperties):
                    return "\"Custom Gradle Properties Template\"";
                case nameof(GradleSettings):
                    return "\"Custom Gradle Settings Template\"";
                // Each of the seven properties that calls ValidateNotNull has a case above, so
                // this fallback, which returns the name unquoted, is reached only for other names.
                default:
                    return propertyName;
            }
        }
    }
}
