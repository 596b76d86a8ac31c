/*
 * Runs the Gradle wrapper of the intermediate Gradle project. CleanupGradle stops the Gradle
 * daemons when the editor quits, if that project has a wrapper.
 */
using System.Diagnostics;
using System.IO;
using UnityEditor.Android.PostProcessor;
using UnityEngine;

namespace UnityEditor.Android
{
    static class GradleWrapper
    {
        public static void CleanupGradle()
        {
            var projectRoot = Path.GetDirectoryName(Application.dataPath);
            var wrapper = Path.Combine(projectRoot, Constants.AndroidIntermediateGradleProjectPath, Utils.Bat("gradlew"));
            if (File.Exists(wrapper))
                Process.Start(wrapper, "--stop").WaitForExit();
        }
    }
}
