/*
 * Locates the command line tools inside an Android SDK folder: the "latest" installation under
 * cmdline-tools when there is one, else the legacy tools folder.
 */
using System.IO;
using UnityEditor.Utils;
using UnityEngine;

namespace UnityEditor.Android
{
    static class AndroidSDKTools
    {
        public const string SdkToolsNotFoundMessage = "Install the Android SDK Command-line Tools with the Android SDK Manager.";

        public static string DetermineToolsLocation(string sdkRoot, bool logWarnings)
        {
            var latest = Paths.Combine(sdkRoot, "cmdline-tools", "latest");
            if (Directory.Exists(latest))
                return latest;
            if (logWarnings)
                Debug.LogWarning("No cmdline-tools/latest in " + sdkRoot + ", using the legacy tools folder.");
            return Paths.Combine(sdkRoot, "tools");
        }
    }

    static class Utils
    {
        public static bool IsWindows => System.OperatingSystem.IsWindows();

        /// <summary>
        /// Name of a tool's batch script: "name.bat" on Windows, else "name".
        /// </summary>
        public static string Bat(string name) => IsWindows ? name + ".bat" : name;
    }
}
