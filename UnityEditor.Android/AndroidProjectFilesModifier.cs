/*
 * Lets a build script take part in generating the Android project in two steps. First, a
 * subclass's Setup returns a context in which it declares the extra files it will write, the files
 * it depends on, and files or directories to copy from the source tree. Then
 * OnModifyAndroidProjectFiles receives the AndroidProjectFiles instance, whose Set methods, by
 * their documentation, accept only paths declared here. Setup returns null unless overridden, and
 * callbackOrder defaults to 0. Each declaration method rejects a duplicate with ArgumentException,
 * checking outputs by path and copies by destination, and each kind of copy keeps its own
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor.Build;
using UnityEngine.Internal;

namespace UnityEditor.Android
{
    /// <summary>
    /// You create an instance of IProjectModifiers to apply a modifications to the project when the project is generated. You implement the OnModifyAndroidProjectFiles callback to modify the underlying Android project files.
    /// </summary>
    public abstract class AndroidProjectFilesModifier : IOrderedCallback
    {
        /// <summary>
        /// This callback is called after Project Modifiers create Android project files in the project. Use the Instance argument to modify the project contents.
        /// </summary>
        /// <param name="projectFiles">The instance argument is a collection of all Android files in the project which Unity generated.</param>
        public abstract void OnModifyAndroidProjectFiles(AndroidProjectFiles projectFiles);

        /// <summary>
        /// This property is the callback order. Unity executes the highest priority callback first.
        /// </summary>
        public virtual int callbackOrder { get => 0; }

        /// <summary>
        /// By overriding Setup object you can add copy files and directories from the source tree.
        /// </summary>
        /// <returns>Context containing copied files and directories from the source tree.</returns>
        public virtual AndroidProjectFilesModifierContext Setup() { return null; }
    }

    /// <summary>
    /// Declarations of dependencies and outputs which will be fed to Project Modifier OnModifyAndroidProjectFiles callback
    /// </summary>
    public class AndroidProjectFilesModifierContext
    {
        internal string[] ConfigurationManagerAssemblies { get; set; }

        /// <summary>
        /// Dependencies as raw files paths. File contents can be read in OnModifyAndroidProjectFiles callback
        /// </summary>
        public class AdditionalDependencies
        {
            /// <summary>
            /// The internal constructor keeps callers from creating their own instance, so the only
            /// one a modifier gets is the context's Dependencies property.
            /// </summary>
            internal AdditionalDependencies()
            {
            }

            /// <summary>
            /// Raw file source tree paths.
            /// </summary>
            public string[] DependencyFiles { get; set; }

            /// <summary>
            /// Raw file GUIDs. File paths can be read in OnModifyAndroidProjectFiles callback resolved via AssetDatabase.GUIDToAssetPath
            /// </summary>
            public string[] DependencyFilesAsGUIDs { get; set; }
        }

        /// <summary>
        /// Expected Project Modifier declared outputs.
        /// </summary>
        public class AdditionalOutputs
        {
            /// <summary>
            /// One list per output kind, paralleling the Additional dictionaries of
            /// AndroidProjectFiles; each list keeps paths in the order they were declared.
            /// </summary>
            internal List<string> AdditionalManifests { get; } = new List<string>();
            internal List<string> AdditionalBuildGradleFiles { get; } = new List<string>();
            internal List<string> AdditionalGradleSettings { get; } = new List<string>();
            internal List<string> AdditionalGradleProperties { get; } = new List<string>();
            internal List<string> AdditionalFilesWithContents { get; } = new List<string>();

            /// <summary>
            /// Same internal-constructor rule as AdditionalDependencies: the context's Outputs
            /// property holds the single instance.
            /// </summary>
            internal AdditionalOutputs()
            {
            }

            /// <summary>
            /// Declare new AndroidManifest.xml file to be created in the project. The actual settings will be provided in Project Modifier OnModifyAndroidProjectFiles callback.
            /// </summary>
            /// <param name="path">Relative file path to the root of the Android project.</param>
            public void AddManifestFile(string path)
            {
                // List.Contains uses string equality, so this is a linear, ordinal, case-sensitive
                // scan. "A.xml" and "a.xml" both pass, while declaring the same path twice throws
                // before anything is added.
                if (AdditionalManifests.Contains(path))
                    throw new ArgumentException("Additional Android Manifest file already exists: " + path);

                // A null path is accepted and stored; a second null is then rejected by the
                // Contains check above.
                AdditionalManifests.Add(path);
            }

            /// <summary>
            /// Declare new module build.gradle file to be created in the project. The actual settings will be provided in Project Modifier OnModifyAndroidProjectFiles callback.
            /// </summary>
            /// <param name="path">Relative file path to the root of the Android project.</param>
            public void AddBuildGradleFile(string path)
            {
                // The same path may be declared both as a manifest and as a build.gradle file,
                // since each kind checks only its own list.
                if (AdditionalBuildGradleFiles.Contains(path))
                    throw new ArgumentException("Additional Android Build Gradle file already exists: " + path);

                AdditionalBuildGradleFiles.Add(path);
            }

            /// <summary>
            /// Declare new gradle.settings file to be created in the project. The actual settings will be provided in Project Modifier OnModifyAndroidProjectFiles callback.
            /// </summary>
            /// <param name="path">Relative file path to the root of the Android project.</param>
            public void AddGradleSettingsFile(string path)
            {
                if (AdditionalGradleSettings.Contains(path))
                    throw new ArgumentException("Additional Android Gradle Settings file already exists: " + path);

                AdditionalGradleSettings.Add(path);
            }

            /// <summary>
            /// Declare new gradle.properties file to be created in the project. The actual settings will be provided in Project Modifier OnModifyAndroidProjectFiles callback.
            /// </summary>
            /// <param name="path">Relative file path to the root of the Android project.</param>
            public void AddGradlePropertiesFile(string path)
            {
                if (AdditionalGradleProperties.Contains(path))
                    throw new ArgumentException("Additional Android Gradle Properties file already exists: " + path);

                AdditionalGradleProperties.Add(path);
            }

            /// <summary>
            /// Declare new raw file to be created in the project. The content is expected to be added in Project Modifier via AndroidProjectFiles.SetFileContents callback.
            /// This function is used by AndroidProjectFilesModifier in case raw files need to be manipulated inside OnModifyAndroidProjectFiles e.g manipulation of additional
            /// files inside android library folders. For setting gradle, manifest and gradle properties file directly using AdditionalManifests, AdditionalBuildGradleFiles,
            /// AdditionalGradleSettings, AdditionalGradleProperties should be used instead.
            /// </summary>
            /// <param name="path">Relative file path to the root of the Android project.</param>
            public void AddFileWithContents(string path)
            {
                // Declaring a raw file path here is what SetFileContents requires, per its
                // documentation. The duplicate test is the same ordinal, per-list check the other
                // outputs use.
                if (AdditionalFilesWithContents.Contains(path))
                    throw new ArgumentException("Additional file already exists: " + path);

                AdditionalFilesWithContents.Add(path);
            }
        }

        /// <summary>
        /// Copy requests are keyed by destination, so two sources cannot target one output path,
        /// while one source may be copied to several destinations.
        /// </summary>
        internal Dictionary<string, Unity.Android.Types.CopyFileData> AdditionalFilesToCopy { get; } = new Dictionary<string, Unity.Android.Types.CopyFileData>();
        /// <summary>
        /// GUID-based requests live in a separate dictionary, so the same destination can appear
        /// once here and once in AdditionalFilesToCopy without either check firing.
        /// </summary>
        internal Dictionary<string, Unity.Android.Types.CopyFileData> AdditionalFilesAsGUIDsToCopy { get; } = new Dictionary<string, Unity.Android.Types.CopyFileData>();
        /// <summary>
        /// Directory copies likewise have their own path and GUID dictionaries, independent of the
        /// file ones.
        /// </summary>
        internal Dictionary<string, Unity.Android.Types.CopyDirectoryData> AdditionalDirectoriesToCopy { get; } = new Dictionary<string, Unity.Android.Types.CopyDirectoryData>();
        internal Dictionary<string, Unity.Android.Types.CopyDirectoryData> AdditionalDirectoriesAsGUIDsToCopy { get; } = new Dictionary<string, Unity.Android.Types.CopyDirectoryData>();

        /// <summary>
        /// Dependencies declared by the Modifier. Values in Dependencies will be set with a non-zero value and CS Scripts will be recompiled in editor if source files change.
        /// </summary>
        public AdditionalDependencies Dependencies { get; } = new AdditionalDependencies();

        /// <summary>
        /// Outputs declared by the Modifier. Outputs which are not declared but modified by the Modifier, the result will not be copied to the exported project and will be ignored.
        /// </summary>
        public AdditionalOutputs Outputs { get; } = new AdditionalOutputs();

        /// <summary>
        /// Copies a file from the source tree to the destination in the generated project. Source can be a file or a path to Asset relative to the Unity project Assets directory.
        /// </summary>
        /// <param name="source">Path to the source file (Asset path).</param>
        /// <param name="destination"> Output file relative path.</param>
        public void AddFileToCopy(string source, string destination)
        {
            // ContainsKey throws ArgumentNullException for a null destination, so a null
            // destination fails before the duplicate message can be built.
            if (AdditionalFilesToCopy.ContainsKey(destination))
                throw new ArgumentException("Trying to add new new file with a destination that is already added: " + destination);

            // The destination is stored both as the key and inside the CopyFileData, and the
            // source is passed through unresolved. For example, AddFileToCopy("Assets/a.txt",
            // "unityLibrary/a.txt") records that pair under "unityLibrary/a.txt".
            AdditionalFilesToCopy.Add(destination, new Unity.Android.Types.CopyFileData(source, destination));
        }


        /// <summary>
        /// Copies a file from the source tree to the destination in the generated project.
        /// </summary>
        /// <param name="guid">GUID of the file to be copied from editor source tree</param>
        /// <param name="destination"> Output file relative path.</param>
        public void AddFileAsGuidToCopy(string guid, string destination)
        {
            // Checks only AdditionalFilesAsGUIDsToCopy, not the path-based dictionary.
            if (AdditionalFilesAsGUIDsToCopy.ContainsKey(destination))
                throw new ArgumentException("Trying to add new new file with a destination that is already added: " + destination);

            // CopyFileData is built the same way as in AddFileToCopy, so only the dictionary it is
            // stored in tells a GUID apart from a path.
            AdditionalFilesAsGUIDsToCopy.Add(destination, new Unity.Android.Types.CopyFileData(guid, destination));
        }

        /// <summary>
        /// Copies a directory from the source tree to the destination in the generated project.
        /// </summary>
        /// <param name="source">Source directory</param>
        /// <param name="destination">Destination directory</param>
        /// <param name="includePattern">Regex pattern of source directory items to copy e.g ".png$" to copy all *.png files only</param>
        /// <param name="excludePattern">Regex pattern of source directory items to exclude from copy e.g @"\.meta$" to exclude *.meta files</param>
        public void AddDirectoryToCopy(string source, string destination, [DefaultValue("null")] string includePattern = null, [DefaultValue(@"\.meta$")] string excludePattern = @"\.meta$")
        {
            // Duplicate destinations are checked only within directory copies by path, so a file
            // copy may name the same destination.
            if (AdditionalDirectoriesToCopy.ContainsKey(destination))
                throw new ArgumentException("Trying to add new new file with a destination that is already added: " + destination);

            // With the default arguments, includePattern is null and excludePattern is @"\.meta$",
            // so an item such as "icon.png.meta" matches the exclude regex. The DefaultValue
            // attributes restate these same defaults as strings.
            AdditionalDirectoriesToCopy.Add(destination, new Unity.Android.Types.CopyDirectoryData(source, destination, includePattern, excludePattern));
        }

        /// <summary>
        /// Copies a directory from the source tree to the destination in the generated project.
        /// </summary>
        /// <param name="guid">GUID of the directory to be copied from editor source tree</param>
        /// <param name="destination">Destination directory</param>
        /// <param name="includePattern">Regex pattern of source directory items to copy e.g ".png$" to copy all *.png files only</param>
        /// <param name="excludePattern">Regex pattern of source directory items to exclude from copy e.g @"\.meta$" to exclude *.meta files</param>
        public void AddDirectoryAsGuidToCopy(string guid, string destination, [DefaultValue("null")] string includePattern = null, [DefaultValue(@"\.meta$")] string excludePattern = @"\.meta$")
        {
            // Independent of AdditionalDirectoriesToCopy, so a path-based and a GUID-based
            // directory may share a destination.
            if (AdditionalDirectoriesAsGUIDsToCopy.ContainsKey(destination))
                throw new ArgumentException("Trying to add new new file with a destination that is already added: " + destination);

            // The patterns pass straight to CopyDirectoryData, with the GUID in the position that
            // AddDirectoryToCopy uses for the source directory.
            AdditionalDirectoriesAsGUIDsToCopy.Add(destination, new Unity.Android.Types.CopyDirectoryData(guid, destination, includePattern, excludePattern));
        }
    }
}
