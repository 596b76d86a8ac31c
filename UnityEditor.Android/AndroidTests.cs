/*
 * Prepares the editor's player settings for Android test runs. SetupShared sets the application
 * entry point and switches IL2CPP to the Debug compiler configuration for the Android target,
 * logging each step to the console. The native-test variants then copy Java test sources from the
 * developer source folder into the project. They throw if that folder is unknown or the test
 * directory is missing.
 */
using System;
using System.IO;
using UnityEditor.Build;
using Unity.Android.Types;
using UnityEngine;

namespace UnityEditor.Android
{
    class AndroidTests
    {
        static void SetupShared(AndroidApplicationEntry entry)
        {
            Console.WriteLine($"AndroidTests.SetupPlaymodeTests: ");
            Console.WriteLine($"    PlayerSettings.Android.applicationEntry = {entry}");
            PlayerSettings.Android.applicationEntry = entry;
            var config = Il2CppCompilerConfiguration.Debug;
            Console.WriteLine($"    PlayerSettings.SetIl2CppCompilerConfiguration(Il2CppCompilerConfiguration.{config})");
            PlayerSettings.SetIl2CppCompilerConfiguration(NamedBuildTarget.Android, config);
        }
        static void SetupNativeTestsShared()
        {
            var sourceFolder = Unsupported.GetBaseUnityDeveloperFolder();
            if (string.IsNullOrEmpty(sourceFolder))
                throw new Exception($"Expected path for Unity repository, but Unsupported.GetBaseUnityDeveloperFolder() returned empty path.");
            var testDir = Path.Combine(sourceFolder, "PlatformDependent/AndroidPlayer/Source/Java/com/unity3d/tests");
            if (!Directory.Exists(testDir))
                throw new DirectoryNotFoundException(testDir);
            // The destination is Application.dataPath, which is the project's Assets folder.
            FileUtil.CopyDirectory(testDir, Application.dataPath, true);
        }

        internal static void SetupTests()
        {
            // Starting from Activity and OR-ing in every value the enum declares gives one flags
            // value that contains the bits of each declared entry point. Playmode tests set up
            // this way therefore request all of them at once.
            var entries = (AndroidApplicationEntry[])Enum.GetValues(typeof(AndroidApplicationEntry));
            var combined = AndroidApplicationEntry.Activity;
            foreach (var e in entries)
                combined |= e;
            SetupShared(combined);
        }

        internal static void SetupPlaymodeTests() => SetupTests();

        internal static void SetupNativeTestsForActivity()
        {
            SetupShared(AndroidApplicationEntry.Activity);
            SetupNativeTestsShared();
        }

        internal static void SetupPlaymodeTestsForActivity() => SetupShared(AndroidApplicationEntry.Activity);

        internal static void SetupNativeTestsForGameActivity()
        {
            SetupShared(AndroidApplicationEntry.GameActivity);
            SetupNativeTestsShared();
        }

        internal static void SetupPlaymodeTestsForGameActivity() => SetupShared(AndroidApplicationEntry.GameActivity);
    }
}
