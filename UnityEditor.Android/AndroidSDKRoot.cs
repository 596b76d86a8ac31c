/*
 * Locates the Android SDK folder through one lazily created root object, whose preference key,
 * environment variable name and embedded-flag key are handed to the shared logic of its base
 * class. The default directory prefers an embedded "sdk/builds" folder and otherwise falls back to
 * an "SDK" folder beside the Android playback engine. GuessDirectory probes environment variables,
 * then Windows registry entries or home-folder locations, and returns the first candidate that
 * passes Validate, or an empty string. Validation adds a check for the sdkmanager tool on top of
 * the base checks.
 */
using System;
using System.IO;
using UnityEditorInternal;
using UnityEditor.Utils;
using System.Linq;

namespace UnityEditor.Android
{
    class AndroidSDKRoot : AndroidRoot
    {
        /// <summary>
        /// Created on the first GetInstance call and reused afterwards; nothing in this class
        /// resets it.
        /// </summary>
        private static AndroidSDKRoot s_Instance;

        public override string Name { get { return "Android SDK"; } }
        public override string ShortName { get { return "SDK"; } }

        protected override string DirectoryPreferenceKey { get { return "AndroidSdkRoot"; } }
        protected override string EnvironmentVarName { get { return "ANDROID_SDK_ROOT"; } }
        protected override string EmbeddedPreferenceKey { get { return "SdkUseEmbedded"; } }

        private AndroidSDKRoot()
        {
        }

        public static AndroidSDKRoot GetInstance()
        {
            return s_Instance ?? (s_Instance = new AndroidSDKRoot());
        }

        internal override string GetDefaultDirectory()
        {
            // The candidate is built with Unity-style separators and only converted to the OS form
            // when it is returned.
            string sdk = Paths.ConvertSeparatorsToUnity(Paths.Combine(GetEmbeddedDirectory(), "sdk/builds"));
            if (Validate(sdk))
            {
                return ConvertToOSPath(sdk);
            }
            // Since ShortName is "SDK", this is the playback engine directory plus "SDK", and it
            // is returned without validation.
            return ConvertToOSPath(Path.Combine(BuildPipeline.GetPlaybackEngineDirectory(BuildTarget.Android, BuildOptions.None), ShortName));
        }

        /// <summary>
        /// The first candidate that validates wins; for example, if ANDROID_SDK_ROOT is invalid but
        /// ANDROID_HOME is valid, ANDROID_HOME is returned and no registry or folder probing
        /// happens.
        /// </summary>
        protected override string GuessDirectory()
        {
            // look for ANDROID_SDK_ROOT
            string sdk = Environment.GetEnvironmentVariable(EnvironmentVarName);
            if (Validate(sdk)) return sdk;

            // Not defined (or is invalid), look for ANDROID_HOME
            sdk = Environment.GetEnvironmentVariable("ANDROID_HOME");
            if (Validate(sdk)) return sdk;

            if (Utils.IsWindows)
            {
                // registry entry added by the SDK installer 
                sdk = RegistryUtil.GetRegistryStringValue(@"SOFTWARE\Android SDK Tools", @"Path", String.Empty, RegistryView.Default);
                if (Validate(sdk)) return sdk;

                // older registry entry added by the SDK installer 
                sdk = RegistryUtil.GetRegistryStringValue(@"SOFTWARE\Android SDK Tools", @"Path", String.Empty, RegistryView.Registry32);
                if (Validate(sdk)) return sdk;

                // Use the default Windows location
                string userDir = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                // Skipped when LOCALAPPDATA is unset or missing; otherwise the candidate is
                // LOCALAPPDATA\Android\sdk.
                if (!String.IsNullOrEmpty(userDir) && Directory.Exists(userDir))
                {
                    sdk = Paths.Combine(userDir, "Android", "sdk");
                    if (Validate(sdk)) return sdk;
                }

                // Use the old 64bit default Windows location
                string programFiles = Environment.GetEnvironmentVariable("ProgramFiles");
                if (!String.IsNullOrEmpty(programFiles) && Directory.Exists(programFiles))
                {
                    // Here the overload scans subfolders of Program Files rather than testing a
                    // fixed path.
                    sdk = GuessDirectory(programFiles);
                    if (!String.IsNullOrEmpty(sdk))
                        return sdk;
                }

                // Use the old 32bit default Windows location
                string programFiles32 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                if (!String.IsNullOrEmpty(programFiles32) && Directory.Exists(programFiles32))
                {
                    sdk = GuessDirectory(programFiles32);

                    if (!String.IsNullOrEmpty(sdk))
                        return sdk;
                }
            }
            else
            {
                // Non-Windows hosts check HOME/Library/Android/sdk first, then scan HOME's direct
                // subfolders.
                string home = Environment.GetEnvironmentVariable("HOME");
                if (!String.IsNullOrEmpty(home) && Directory.Exists(home))
                {
                    sdk = Paths.Combine(home, "Library", "Android", "sdk");
                    if (Validate(sdk)) return sdk;

                    // We haven't found a valid path yet, so try to locate it.
                    sdk = GuessDirectory(home);

                    if (!String.IsNullOrEmpty(sdk))
                        return sdk;
                }
            }

            // An empty string tells the caller that no location was found.
            return String.Empty;
        }

        /// <summary>
        /// Scans only immediate subdirectories whose names contain "ndroid" and returns the first
        /// one that validates, or an empty string.
        /// </summary>
        private string GuessDirectory(string directory)
        {
            string[] dirs = Directory.GetDirectories(directory, "*ndroid*");
            return dirs.FirstOrDefault(Validate) ?? String.Empty;
        }

        /// <summary>
        /// Returns null when the directory is accepted and an error message otherwise; a message
        /// from the base check is returned before the sdkmanager test runs.
        /// </summary>
        public override string ValidateWithErrorMessage(string directory)
        {
            // Validate gives us a bool and no reason. 
            var ret = base.ValidateWithErrorMessage(directory);
            if (!String.IsNullOrEmpty(ret))
                return ret;

            // uninstalling and installing new SDK could leave the registry empty. Check it out aswell.
            string sdkmanager = Paths.Combine(AndroidSDKTools.DetermineToolsLocation(directory, false), "bin", Utils.Bat("sdkmanager"));
            if (File.Exists(sdkmanager))
                return null;
            // The message includes the full sdkmanager path that was tested, so the user can see
            // exactly which file is missing.
            return "Unable to detect " + ShortName + " in the selected directory. " + sdkmanager + " does not exist. " + AndroidSDKTools.SdkToolsNotFoundMessage;
        }
    }
}
