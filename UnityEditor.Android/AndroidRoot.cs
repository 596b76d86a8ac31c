/*
 * Shared logic of a folder of Android tools (the SDK) that the user picks in the preferences. The
 * embedded flag, on by default, selects the folder that ships with the editor; otherwise the
 * folder stored under the preference key is used while it validates, and GuessDirectory looks
 * for one (environment variable first) when it does not. Setting a new path stores it and fires
 * OnRootPathChanged.
 */
using System;
using System.IO;

namespace UnityEditor.Android
{
    abstract class AndroidRoot
    {
        public event Action<AndroidRoot> OnRootPathChanged;

        public abstract string Name { get; }
        public abstract string ShortName { get; }

        protected abstract string DirectoryPreferenceKey { get; }
        protected abstract string EnvironmentVarName { get; }
        protected abstract string EmbeddedPreferenceKey { get; }

        internal abstract string GetDefaultDirectory();
        protected abstract string GuessDirectory();

        public bool UseEmbedded
        {
            get => EditorPrefs.GetBool(EmbeddedPreferenceKey, true);
            set
            {
                if (value == UseEmbedded)
                    return;
                EditorPrefs.SetBool(EmbeddedPreferenceKey, value);
                OnRootPathChanged?.Invoke(this);
            }
        }

        public string RootPath
        {
            get
            {
                if (UseEmbedded)
                    return GetDefaultDirectory();
                var directory = EditorPrefs.GetString(DirectoryPreferenceKey);
                return Validate(directory) ? directory : GuessDirectory();
            }
            set
            {
                if (value == EditorPrefs.GetString(DirectoryPreferenceKey))
                    return;
                EditorPrefs.SetString(DirectoryPreferenceKey, value);
                OnRootPathChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// The folder of the Android playback engine, where the editor's own tools are installed.
        /// </summary>
        internal string GetEmbeddedDirectory()
        {
            return BuildPipeline.GetPlaybackEngineDirectory(BuildTarget.Android, BuildOptions.None);
        }

        internal static string ConvertToOSPath(string path)
        {
            return path.Replace('/', Path.DirectorySeparatorChar);
        }

        public bool Validate(string directory)
        {
            return String.IsNullOrEmpty(ValidateWithErrorMessage(directory));
        }

        /// <summary>
        /// Returns null when the directory exists, else the reason why it cannot be used.
        /// </summary>
        public virtual string ValidateWithErrorMessage(string directory)
        {
            if (String.IsNullOrEmpty(directory))
                return "No " + Name + " directory was given.";
            if (!Directory.Exists(directory))
                return "The " + Name + " directory " + directory + " does not exist.";
            return null;
        }
    }
}
