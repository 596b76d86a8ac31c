using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Unity.Android.Gradle;
using Unity.Android.Types;
using UnityEditor;
using UnityEditor.Analytics;
using UnityEditor.Android;
using UnityEditor.Android.PostProcessor;
using UnityEditor.Build;
using UnityEditor.Hardware;
using UnityEditor.Modules;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The editor's settings and the module's singletons are static, so these tests share one class and run one at a time.
    /// </summary>
    public class EditorModuleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, which
        /// Dispose removes with everything in it.
        /// </summary>
        readonly string m_Work = Directory.CreateTempSubdirectory("EditorModuleTests").FullName;

        /// <summary>
        /// Static settings such as the SDK root or Application.dataPath may still point into this
        /// deleted folder afterwards, which is why each test that relies on them sets them again.
        /// </summary>
        public void Dispose() => Directory.Delete(m_Work, true);

        /// <summary>
        /// An SDK folder with the stand-in adb and the given devices ("serial brand model" lines), set as the SDK root.
        /// </summary>
        string UseSdk(string devices, bool withSdkManager = true)
        {
            // The layout is sdk/platform-tools holding adb, devices.txt and later adb.log, plus an
            // optional empty cmdline-tools/latest/bin/sdkmanager.
            var sdk = Path.Combine(m_Work, "sdk");
            Directory.CreateDirectory(Path.Combine(sdk, "platform-tools"));
            // Overwrite is allowed because UseSdk can run twice in one test on the same folder, as
            // SdkRootValidatesSdkManagerAndReportsPathChanges does.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "adb"), Path.Combine(sdk, "platform-tools", "adb"), true);
            File.WriteAllText(Path.Combine(sdk, "platform-tools", "devices.txt"), devices);
            if (withSdkManager)
            {
                Directory.CreateDirectory(Path.Combine(sdk, "cmdline-tools", "latest", "bin"));
                // Only the file's presence matters here: with it ValidateWithErrorMessage gives
                // null, and once cmdline-tools is removed it reports the tools as missing.
                File.WriteAllText(Path.Combine(sdk, "cmdline-tools", "latest", "bin", "sdkmanager"), "");
            }
            // Both values are set on the shared singleton, so this SDK stays in effect for later
            // tests until another call replaces it.
            AndroidSDKRoot.GetInstance().UseEmbedded = false;
            AndroidSDKRoot.GetInstance().RootPath = sdk;
            return sdk;
        }

        /// <summary>
        /// Throws if adb has not been called yet, since the log exists only after a call.
        /// </summary>
        string AdbLog(string sdk) => File.ReadAllText(Path.Combine(sdk, "platform-tools", "adb.log"));

        /// <summary>
        /// Checks that OnLoad subscribes to USB changes and editor quit, and that OnUnload removes
        /// both handlers.
        /// </summary>
        [Fact]
        public void LoadRegistersHandlersAndUnloadRemovesThem()
        {
            var sdk = UseSdk("dev1 google Pixel\n");
            var module = new TargetExtension();
            module.OnLoad();
            // Invoking the delegate directly fails with a NullReferenceException unless OnLoad
            // subscribed to it; the array holds only nulls, so the expected dev1 comes from
            // devices.txt.
            Usb.DevicesChanged(new UsbDevice[20]);
            Assert.Equal("dev1", AndroidExtensionData.Proxies.Single().Id);

            ((AndroidBuildWindowExtension)module.CreateBuildWindowExtension()).FetchTargets();
            // By the time the quit and unload calls have run, the log must contain kill-server.
            EditorApplication.editorApplicationQuit();
            module.OnUnload();

            Assert.Contains("kill-server", AdbLog(sdk));
            // The published device list keeps dev1 even after unloading.
            Assert.Equal("dev1", DevDeviceList.GetDevices("Android").Single().id);
            // Null here means that no handler at all is left on either delegate, not just that
            // this module's handler was removed.
            Assert.Null(Usb.DevicesChanged);
            Assert.Null(EditorApplication.editorApplicationQuit);
        }

        [Fact]
        public void FactoriesCacheWhereTheModuleKeepsOneObject()
        {
            // Checks which factory methods return a cached object and which return a new one on
            // each call.
            var module = new TargetExtension();

            Assert.Same(module.CreatePluginImporterExtension(), module.CreatePluginImporterExtension());
            Assert.Same(module.CreateDeploymentTargetsExtension(), module.CreateDeploymentTargetsExtension());
            Assert.Same(module.CreateTextureImportSettingsExtension(), module.CreateTextureImportSettingsExtension());
            Assert.Same(module.GetEditorAnalyticsExtension(), module.GetEditorAnalyticsExtension());
            // Compares against a second module, so the build window extension is shared between
            // instances, not merely cached within one.
            Assert.Same(module.CreateBuildWindowExtension(), new TargetExtension().CreateBuildWindowExtension());
            // The postprocessor is the one product built anew on each call.
            Assert.NotSame(module.CreateBuildPostprocessor(), module.CreateBuildPostprocessor());
            Assert.IsType<PlayerSettingsEditorExtension>(module.CreateSettingsEditorExtension());
            Assert.IsType<AndroidPreferenceWindowExtension>(module.CreatePreferenceWindowExtension());
            Assert.Equal(module.AssemblyReferencesForUserScripts, module.AssemblyReferencesForEditorCsharpProject);
        }

        [Fact]
        public void ScriptingImplementationsAreMonoAndIl2cppBothEnabled()
        {
            var implementations = new TargetExtension().CreateScriptingImplementations();

            // Order matters: Mono2x must come before IL2CPP, and Supported must list the same two.
            Assert.Equal(new[] { ScriptingImplementation.Mono2x, ScriptingImplementation.IL2CPP }, implementations.Enabled());
            Assert.Equal(implementations.Supported(), implementations.Enabled());
        }

        [Fact]
        public void SymlinkSourcesPassesThroughToEditorUserBuildSettings()
        {
            // Checks the setting in both directions, so UserBuildSettings can neither keep its own
            // copy nor be read-only.
            UserBuildSettings.symlinkSources = true;
            Assert.True(EditorUserBuildSettings.symlinkSources);
            EditorUserBuildSettings.symlinkSources = false;
            Assert.False(UserBuildSettings.symlinkSources);
        }

        [Fact]
        public void AndroidTestsSetTheEntryAndDebugConfigurationAndCopyJavaTests()
        {
            // Playmode setup must select both entry points at once and the Debug IL2CPP
            // configuration.
            AndroidTests.SetupPlaymodeTests();
            Assert.Equal(AndroidApplicationEntry.Activity | AndroidApplicationEntry.GameActivity, PlayerSettings.Android.applicationEntry);
            Assert.Equal(Il2CppCompilerConfiguration.Debug, PlayerSettings.GetIl2CppCompilerConfiguration(NamedBuildTarget.Android));

            // An empty developer folder gives a plain Exception; an existing folder without the
            // Java test sources gives DirectoryNotFoundException.
            Unsupported.baseUnityDeveloperFolder = "";
            Assert.Throws<Exception>(() => AndroidTests.SetupNativeTestsForActivity());
            Unsupported.baseUnityDeveloperFolder = m_Work;
            Assert.Throws<DirectoryNotFoundException>(() => AndroidTests.SetupNativeTestsForGameActivity());

            // The Java tests are looked up under this fixed path below the developer folder set
            // above.
            var testDir = Path.Combine(m_Work, "PlatformDependent/AndroidPlayer/Source/Java/com/unity3d/tests");
            Directory.CreateDirectory(testDir);
            File.WriteAllText(Path.Combine(testDir, "T.java"), "class T {}");
            // dataPath decides where the copied files land; the test expects them flat in Assets,
            // not under the Java package folders.
            UnityEngine.Application.dataPath = Path.Combine(m_Work, "Assets");
            AndroidTests.SetupNativeTestsForGameActivity();
            // GameActivity alone replaces the combined value left by the playmode setup.
            Assert.Equal(AndroidApplicationEntry.GameActivity, PlayerSettings.Android.applicationEntry);
            Assert.True(File.Exists(Path.Combine(m_Work, "Assets", "T.java")));
        }

        [Fact]
        public void PostProcessorContextGetsWhatWasSet()
        {
            var context = new PostProcessorContext();
            context.Set(Constants.StagingArea, "Temp/Staging");

            Assert.Equal("Temp/Staging", context.Get<string>(Constants.StagingArea));
            // Reading a stored string as int throws, and the message names the key that failed.
            Assert.Contains("Failure while accessing StagingArea", Assert.Throws<Exception>(() => context.Get<int>(Constants.StagingArea)).Message);
            // TryGet on a key that was never set returns false and leaves the out value null
            // instead of throwing.
            Assert.False(context.TryGet(Constants.InstallPath, out string missing));
            Assert.Null(missing);
        }

        [Fact]
        public void SdkRootValidatesSdkManagerAndReportsPathChanges()
        {
            var root = AndroidSDKRoot.GetInstance();
            var sdk = UseSdk("");
            // Counts OnRootPathChanged events while the root moves: m_Work (1), m_Work again (no
            // event, same value), sdk (2).
            var changes = 0;
            Action<AndroidRoot> onChange = r => changes++;
            root.OnRootPathChanged += onChange;
            root.RootPath = m_Work;
            root.RootPath = m_Work;
            root.RootPath = sdk;
            // The root is a singleton, so the handler is removed before asserting, which keeps
            // later tests from incrementing this counter.
            root.OnRootPathChanged -= onChange;

            Assert.Equal(2, changes);
            Assert.Equal(sdk, root.RootPath);
            Assert.Null(root.ValidateWithErrorMessage(sdk));
            // Removing cmdline-tools turns the earlier null result into the missing-tools message.
            Directory.Delete(Path.Combine(sdk, "cmdline-tools"), true);
            Assert.Contains(AndroidSDKTools.SdkToolsNotFoundMessage, root.ValidateWithErrorMessage(sdk));
            Assert.Contains("does not exist", root.ValidateWithErrorMessage(Path.Combine(m_Work, "none")));

            // Calls UseSdk again, which rebuilds the same m_Work/sdk folder, so guessed is the
            // same path as sdk.
            var guessed = UseSdk("");
            // With the stored path pointing at a missing folder, the getter must return the folder
            // named in ANDROID_SDK_ROOT.
            root.RootPath = Path.Combine(m_Work, "none");
            Environment.SetEnvironmentVariable("ANDROID_SDK_ROOT", guessed);
            Assert.Equal(guessed, root.RootPath);
            // Environment variables are process-wide, so the variable is cleared before the next
            // test runs.
            Environment.SetEnvironmentVariable("ANDROID_SDK_ROOT", null);
        }

        [Fact]
        public void DiscoveryReusesProxiesForwardsPortsForNewDevicesAndClearsWithoutAdb()
        {
            // Proxies is static and earlier tests leave entries in it, so the indexes asserted
            // below depend on clearing it first.
            AndroidExtensionData.Proxies.Clear();
            var sdk = UseSdk("dev1 google Pixel 7\n");
            var module = new TargetExtension();
            module.OnUsbDevicesChanged(new UsbDevice[10]);
            var first = AndroidExtensionData.Proxies.Single();
            File.WriteAllText(Path.Combine(sdk, "platform-tools", "devices.txt"), "dev1 google Pixel 7\ndev2 samsung S23\n");
            module.OnUsbDevicesChanged(new UsbDevice[11]);

            // Rescanning keeps the same proxy object for dev1 and appends one for the new dev2.
            Assert.Same(first, AndroidExtensionData.Proxies[0]);
            Assert.Equal("dev2", AndroidExtensionData.Proxies[1].Id);
            // The name is built as brand_model@ADB:serial, so "samsung S23" becomes samsung_S23.
            Assert.Equal("AndroidPlayer(samsung_S23@ADB:dev2)", DevDeviceList.GetDevices("Android")[1].name);
            var log = AdbLog(sdk);
            // Each newly found device gets a reverse forward of tcp:34998 to tcp:34999, and dev1
            // must have exactly one across both scans.
            Assert.Contains("-s dev2 reverse tcp:34998 tcp:34999", log);
            Assert.Single(log.Split('\n'), l => l.StartsWith("-s dev1 reverse"));

            // A device that ADB lists only from the second attempt on is found by a retry.
            int Scans() => AdbLog(sdk).Split('\n').Count(l => l == "devices");
            var scans = Scans();
            // The task waits for the next listing call to begin, then adds dev3 100 ms later, so
            // that first attempt misses dev3 and only a retry can find it.
            var lateListing = Task.Run(() =>
            {
                while (Scans() == scans)
                    Thread.Sleep(10);
                Thread.Sleep(100);
                File.WriteAllText(Path.Combine(sdk, "platform-tools", "devices.txt"), "dev1 google Pixel 7\ndev2 samsung S23\ndev3 sony Xperia\n");
            });
            module.OnUsbDevicesChanged(new UsbDevice[12]);
            // Waiting lets the writer finish, so dev3's presence does not depend on thread timing.
            lateListing.Wait();
            Assert.Equal("dev3", AndroidExtensionData.Proxies[2].Id);

            // Without the adb program, the next scan must empty both the proxies and the published
            // device list instead of keeping old entries.
            File.Delete(Path.Combine(sdk, "platform-tools", "adb"));
            module.OnUsbDevicesChanged(new UsbDevice[13]);
            Assert.Empty(AndroidExtensionData.Proxies);
            Assert.Empty(DevDeviceList.GetDevices("Android"));
        }

        [Fact]
        public void BuildWindowRescanPublishesDevicesAndProxiesAsDiscoveryDoes()
        {
            var sdk = UseSdk("dev1 google Pixel 7\n");
            var module = new TargetExtension();
            // OnLoad comes first so that FetchTargets below runs with the module's handlers in
            // place, as in the editor.
            module.OnLoad();
            module.OnUsbDevicesChanged(new UsbDevice[30]);
            var first = AndroidExtensionData.Proxies.Single();
            File.WriteAllText(Path.Combine(sdk, "platform-tools", "devices.txt"), "dev1 google Pixel 7\ndev2 samsung S23\n");

            ((AndroidBuildWindowExtension)module.CreateBuildWindowExtension()).FetchTargets();
            module.OnUnload();

            // The rescan from the build window keeps dev1's proxy and adds dev2 with the same
            // naming and port forwarding as USB discovery does.
            Assert.Same(first, AndroidExtensionData.Proxies[0]);
            Assert.Equal("dev2", ((AndroidDeviceProxy)module.CreateDevice("dev2")).Id);
            Assert.Equal("AndroidPlayer(samsung_S23@ADB:dev2)", DevDeviceList.GetDevices("Android")[1].name);
            Assert.Contains("-s dev2 reverse tcp:34998 tcp:34999", AdbLog(sdk));
        }

        [Fact]
        public void CreateDeviceHandsOutKnownProxiesOnly()
        {
            // Starts from a single known proxy, so the result depends only on this list.
            AndroidExtensionData.Proxies.Clear();
            AndroidExtensionData.Proxies.Add(new AndroidDeviceProxy("known"));
            var module = new TargetExtension();

            Assert.Equal("known", ((AndroidDeviceProxy)module.CreateDevice("known")).Id);
            // An unknown id throws, and the message quotes the id in parentheses.
            Assert.Contains("(unknown)", Assert.Throws<AndroidDeviceNotFoundException>(() => module.CreateDevice("unknown")).Message);
        }

        /// <summary>
        /// Runs before SecondModifier because of its lower callbackOrder; the "first, second"
        /// contents of order.txt prove that order.
        /// </summary>
        class FirstModifier : AndroidProjectFilesModifier
        {
            public override int callbackOrder => 0;

            /// <summary>
            /// Setup declares every output and copy in advance; the post-process tests show that
            /// each declared item is then written to the project.
            /// </summary>
            public override AndroidProjectFilesModifierContext Setup()
            {
                var context = new AndroidProjectFilesModifierContext();
                context.Outputs.AddFileWithContents("order.txt");
                context.Outputs.AddBuildGradleFile("libraries/extra/build.gradle");
                // Copies the Assets/res folder by path, so the copy lands in
                // unityLibrary/src/main/res.
                context.AddDirectoryToCopy("Assets/res", "unityLibrary/src/main/res");
                // These GUIDs match the .meta files that PostProcessProject writes, so the same
                // folder and icon are copied a second time, this time by GUID.
                context.AddDirectoryAsGuidToCopy("5b1e0c7d", "launcher/src/main/res");
                context.AddFileAsGuidToCopy("9a4f3e21", "launcher/icon.png");
                // Declared but never filled in OnModifyAndroidProjectFiles, which the test at 659
                // uses to check that it is still written, as an empty root.
                context.Outputs.AddManifestFile("extra/AndroidManifest.xml");
                return context;
            }

            public override void OnModifyAndroidProjectFiles(AndroidProjectFiles projectFiles)
            {
                projectFiles.SetFileContents("order.txt", "first");
                var gradle = new ModuleBuildGradleFile();
                gradle.AddElement(new Element("apply plugin: 'com.android.library'"));
                projectFiles.SetBuildGradleFile("libraries/extra/build.gradle", gradle);
                // Raises minSdkVersion from the 23 in the starting manifest to 24.
                projectFiles.UnityLibraryManifest.Manifest.UsesSdk.Attributes.MinSdkVersion.Set(24);
            }
        }

        /// <summary>
        /// Runs second and depends on FirstModifier having already set order.txt.
        /// </summary>
        class SecondModifier : AndroidProjectFilesModifier
        {
            public override int callbackOrder => 1;

            public override AndroidProjectFilesModifierContext Setup()
            {
                var context = new AndroidProjectFilesModifierContext();
                context.Outputs.AddFileWithContents("order.txt");
                return context;
            }

            /// <summary>
            /// Reads back the bytes the first modifier stored, decodes them as UTF-8 and appends,
            /// giving "first, second".
            /// </summary>
            public override void OnModifyAndroidProjectFiles(AndroidProjectFiles projectFiles) =>
                projectFiles.SetFileContents("order.txt", System.Text.Encoding.UTF8.GetString(projectFiles.AdditionalFilesWithContentsDictionary["order.txt"]) + ", second");
        }

        /// <summary>
        /// Runs the build postprocessor over a project with the unityLibrary manifest; the Unity project's Assets/res folder holds an icon, each with its .meta file.
        /// </summary>
        string PostProcessProject()
        {
            var project = Path.Combine(m_Work, "Prj");
            Directory.CreateDirectory(Path.Combine(project, "unityLibrary/src/main"));
            // The android namespace is declared on uses-sdk itself, and the modifier's change must
            // still come out as android:minSdkVersion="24".
            File.WriteAllText(Path.Combine(project, "unityLibrary/src/main/AndroidManifest.xml"), "<manifest><uses-sdk android:minSdkVersion=\"23\" xmlns:android=\"http://schemas.android.com/apk/res/android\" /></manifest>");
            UnityEngine.Application.dataPath = Path.Combine(m_Work, "Assets");
            Directory.CreateDirectory(Path.Combine(m_Work, "Assets/res"));
            File.WriteAllText(Path.Combine(m_Work, "Assets/res/icon.png"), "png");
            // The guid lines here are the ones FirstModifier names, linking its by-GUID copies to
            // icon.png and the res folder.
            File.WriteAllText(Path.Combine(m_Work, "Assets/res/icon.png.meta"), "fileFormatVersion: 2\nguid: 9a4f3e21");
            File.WriteAllText(Path.Combine(m_Work, "Assets/res.meta"), "fileFormatVersion: 2\nguid: 5b1e0c7d");

            // installPath is the Gradle project root under which all declared outputs are written.
            new TargetExtension().CreateBuildPostprocessor().PostProcess(new BuildPostProcessArgs { installPath = project });
            return project;
        }

        [Fact]
        public void BuildPostprocessorRunsModifiersInOrderAndWritesTheirFiles()
        {
            var project = PostProcessProject();

            Assert.Equal("first, second", File.ReadAllText(Path.Combine(project, "order.txt")));
            Assert.Equal("apply plugin: 'com.android.library'", File.ReadAllText(Path.Combine(project, "libraries/extra/build.gradle")));
            Assert.Contains("android:minSdkVersion=\"24\"", File.ReadAllText(Path.Combine(project, "unityLibrary/src/main/AndroidManifest.xml")));
            Assert.True(File.Exists(Path.Combine(project, "unityLibrary/src/main/res/icon.png")));
            // Copying a folder leaves out the .meta files that sit beside the assets.
            Assert.False(File.Exists(Path.Combine(project, "unityLibrary/src/main/res/icon.png.meta")));
        }

        [Fact]
        public void BuildPostprocessorCopiesByGuidAsByPath()
        {
            var project = PostProcessProject();

            // A single file copied by GUID keeps its contents and goes to exactly the destination
            // declared.
            Assert.Equal("png", File.ReadAllText(Path.Combine(project, "launcher/icon.png")));
            Assert.True(File.Exists(Path.Combine(project, "launcher/src/main/res/icon.png")));
            Assert.False(File.Exists(Path.Combine(project, "launcher/src/main/res/icon.png.meta")));
        }

        [Fact]
        public void BuildPostprocessorWritesADeclaredManifestLeftUnsetAsAnEmptyRoot()
        {
            var project = PostProcessProject();

            // EndsWith rather than Equal allows an XML declaration before the empty root element.
            Assert.EndsWith("<manifest />", File.ReadAllText(Path.Combine(project, "extra/AndroidManifest.xml")));
            Assert.Equal("first, second", File.ReadAllText(Path.Combine(project, "order.txt")));
        }

        [Fact]
        public void ProjectFilesRejectDuplicateAndUndeclaredPathsAndMissingFiles()
        {
            var context = new AndroidProjectFilesModifierContext();
            context.Outputs.AddManifestFile("extra/AndroidManifest.xml");
            // Declaring the same output path twice throws.
            Assert.Throws<ArgumentException>(() => context.Outputs.AddManifestFile("extra/AndroidManifest.xml"));
            context.AddFileToCopy("a.txt", "out/a.txt");
            // Two different sources aimed at the same destination throw, just as duplicate outputs
            // do.
            Assert.Throws<ArgumentException>(() => context.AddFileToCopy("b.txt", "out/a.txt"));

            var files = new AndroidProjectFiles();
            // Setting a Gradle properties file under a path that is not the expected one throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => files.SetGradlePropertiesFile("gradle2.properties", new GradlePropertiesFile()));
            // On a fresh AndroidProjectFiles, reading the launcher Gradle file throws, and the
            // message tells the user to remove the custom launcher template.
            Assert.Contains("Remove \"Custom Launcher Gradle Template\" template", Assert.Throws<MemberAccessException>(() => files.LauncherBuildGradle).Message);
        }

        [Fact]
        public void AnalyticsAddsOrientationMaskOnlyForAutoRotation()
        {
            var analytics = new TargetExtension().GetEditorAnalyticsExtension();
            PlayerSettings.defaultInterfaceOrientation = UIOrientation.Portrait;
            var portrait = new EditorAnalyticsEvent();
            analytics.AddExtraBuildAnalyticsFields(portrait);

            PlayerSettings.defaultInterfaceOrientation = UIOrientation.AutoRotation;
            PlayerSettings.allowedAutorotateToPortraitUpsideDown = false;
            PlayerSettings.allowedAutorotateToLandscapeRight = false;
            var autoRotation = new EditorAnalyticsEvent();
            analytics.AddExtraBuildAnalyticsFields(autoRotation);

            // Portrait adds no orientation field, yet build_mode is present in both events.
            Assert.False(portrait.parameters.ContainsKey("orientations_allowed"));
            Assert.Equal(AndroidBuildType.Development, portrait.parameters["build_mode"]);
            // With two autorotation flags turned off, the expected mask is 1 | 2 | 16, which is
            // 19.
            Assert.Equal(1 | 2 | 16, autoRotation.parameters["orientations_allowed"]);
        }

        [Fact]
        public void TextureSettingsWarnForAstcHdrAndWriteTheChosenFallback()
        {
            var extension = new TargetExtension().CreateTextureImportSettingsExtension();
            var settings = new BaseTextureImportPlatformSettings();
            settings.model.platformTextureSettings.format = TextureImporterFormat.ASTC_HDR_6x6;
            // The help boxes are static, so they are cleared before the call, leaving Single to
            // see only this call's warning.
            EditorGUILayout.helpBoxes.Clear();
            // Simulates choosing entry 2 in the popup, which must be stored as Quality16Bit; the
            // value is reset to null afterwards because it is static.
            EditorGUILayout.userIntPopupSelection = 2;
            extension.ShowImportSettings(settings);
            EditorGUILayout.userIntPopupSelection = null;

            Assert.StartsWith("ASTC HDR formats", EditorGUILayout.helpBoxes.Single());
            Assert.Equal(AndroidETC2FallbackOverride.Quality16Bit, settings.model.platformTextureSettings.androidETC2FallbackOverride);
        }

        [Fact]
        public void DefaultTextureCompressionIsFiveFormatsUntilSet()
        {
            var handler = new PlayerSettingsAndroidDefaultTextureCompressionHandler();
            // An empty format list is how the setting looks when it has never been set, and the
            // handler must still offer the five default names.
            PlayerSettings.Android.textureCompressionFormats = new TextureCompressionFormat[0];

            Assert.Equal(new[] { "ETC", "ETC2", "ASTC", "DXTC", "DXT + RGTC(BC4, BC5)" }, handler.displayNames);
            // Setting formats through the handler writes through to PlayerSettings.
            handler.formats = new[] { TextureCompressionFormat.ASTC };
            Assert.Equal(new[] { TextureCompressionFormat.ASTC }, PlayerSettings.Android.textureCompressionFormats);
        }

        [Fact]
        public void TargetDeviceTypesFollowArchitectures()
        {
            var arm64 = AndroidTargetDeviceType.GetTargetDeviceType(AndroidArchitecture.ARM64);

            // One device type per set flag, in ascending order: ARMv7 first, then X86_64.
            Assert.Equal(new[] { AndroidArchitecture.ARMv7, AndroidArchitecture.X86_64 },
                AndroidTargetDeviceType.GetTargetDeviceTypes(AndroidArchitecture.ARMv7 | AndroidArchitecture.X86_64).Select(t => t.TargetArchitecture));
            // Asking for PAC/BTI turns ARM64 into its own type; without it the same instance comes
            // back.
            Assert.IsType<AndroidTargetDeviceARM64PacBti>(AndroidTargetDeviceType.GetCorrectDeviceType(arm64, true));
            Assert.Same(arm64, AndroidTargetDeviceType.GetCorrectDeviceType(arm64, false));
            Assert.False(arm64.SupportsScriptingImplementation(AndroidScriptingImplementation.Mono));
            Assert.True(AndroidTargetDeviceType.GetTargetDeviceType(AndroidArchitecture.ARMv7).SupportsScriptingImplementation(AndroidScriptingImplementation.Mono));
            // An architecture value with no device type throws instead of returning null.
            Assert.Throws<Exception>(() => AndroidTargetDeviceType.GetTargetDeviceType(AndroidArchitecture.None));

            var first = new AndroidIL2CppConfigurationABI { Architecture = AndroidArchitecture.ARM64 };
            // Two entries share ARM64, and GetABI must return the first of them; an architecture
            // with no entry throws.
            var configuration = new AndroidIL2CppConfiguration { ABI = new[] { first, new AndroidIL2CppConfigurationABI { Architecture = AndroidArchitecture.ARM64 } } };
            Assert.Same(first, configuration.GetABI(AndroidArchitecture.ARM64));
            Assert.Throws<Exception>(() => configuration.GetABI(AndroidArchitecture.X86));
        }
    }
}
