/*
 * Collects names shared across Android post-processing: string key names of the kind
 * PostProcessorContext stores values under, two integer project-type codes, relative project
 * paths, a warning format string, and the names of Gradle template, ProGuard and manifest files.
 * Each string constant from ArtifactsPath through PostGenerateGradleCallbackUsed, apart from
 * MonoLibName, equals its own identifier name. The const members are fixed values, while the
 * static string fields are ordinary assignable fields initialized once with the class.
 */
namespace UnityEditor.Android.PostProcessor
{
    internal static class Constants
    {
        public const string ArtifactsPath = "ArtifactsPath";
        public const string AutoRunPlayer = "AutoRunPlayer";
        public const string BuildApkPerCpuArchitecture = "BuildApkPerCpuArchitecture";
        public const string BuildType = "BuildType";
        public const string BuildReport = "BuildReport";
        public const string BuildTarget = "BuildTarget";
        public const string BuildSystem = "BuildSystem";
        public const string CreateSymbols = "CreateSymbols";
        public const string DeploymentTargets = "DeploymentTargets";
        public const string DevelopmentPlayer = "DevelopmentPlayer";
        public const string FilteredDeviceTypes = "FilteredDeviceTypes";
        public const string ExportAndroidProject = "ExportAndroidProject";
        public const string Plugins = "Plugins";
        public const string PluginFolders = "PluginFolders";
        public const string InstallPath = "InstallPath";
        public const string InstallDirectory = "InstallDirectory";
        public const string JavaTools = "JavaTools";
        public const string Minification = "Minification";
        public const string MinSDKVersion = "MinSDKVersion";
        public const string PackageName = "PackageName";
        public const string PlayerPackage = "PlayerPackage";
        public const string ProjectType = "ProjectType";
        public const string SafeProductName = "SafeProductName";
        public const string ScriptingBackend = "ScriptingBackend";
        public const string SDKTools = "SDKTools";
        public const string SourceBuild = "SourceBuild";
        public const string StagingArea = "StagingArea";
        public const string StripEngineCode = "StripEngineCode";
        public const string FilteredTargetArchitectures = "FilteredTargetArchitectures";
        public const string TargetSDKVersion = "TargetSDKVersion";
        public const string ApplicationSplitMode = "ApplicationSplitMode";
        public const string CustomAssetPacks = "CustomAssetPacks";
        public const string TargetTextureCompression = "TargetTextureCompression";
        public const string Variation = "Variation";
        public const string BuildAppBundle = "BuildAppBundle";
        public const string PatchPackage = "PatchPackage";
        public const string SymlinkSources = "SymlinkSources";
        public const string LibraryManifestRelativePath = "LibraryManifestRelativePath";
        public const string Il2CppBackupFolder = "Il2CppBackupFolder";
        public const string BuildProgramOutput = "BuildProgramOutput";

        public const string GradleProjectOutput = "GradleProjectOutput";

        /// <summary>
        /// Unlike its neighbours, this is a shared-library file name (.so) rather than a key name.
        /// </summary>
        public const string MonoLibName = "libmonobdwgc-2.0.so";

        //Android Gradle Build data
        public const string GradleBuildResult = "GradleBuildResult";
        public const string UserSymbols = "UserSymbols";

        //sourcebuild
        public const string SourceBuildUnityLibraryPath = "SourceBuildUnityLibraryPath";
        public const string FinalSymbolsPath = "FinalSymbolsPath";

        public const int ProjectType_Gradle = 1;
        public const int ProjectType_VisualStudio = 3;

        /// <summary>
        /// The enclosing class is internal, so these internal constants have the same reach as the
        /// public ones above.
        /// </summary>
        internal const string AdditionalInputFiles = "AdditionalInputFiles";
        internal const string AdditionalUserFiles = "AdditionalUserFiles";
        internal const string UserCopyData = "UserCopyData";
        internal const string ConfigurationManagerAssemblies = "ConfigurationManagerAssemblies";
        internal const string PostGenerateGradleCallbackUsed = "PostGenerateGradleCallbackUsed";


        /// <summary>
        /// Relative, forward-slash paths under the Unity project root, in its Library and Assets
        /// folders.
        /// </summary>
        internal static string AndroidLibraryPath = "Library/Bee/Android";
        /// <summary>
        /// Built once during type initialization, giving "Library/Bee/Android/Prj"; assigning
        /// AndroidLibraryPath later does not change it. This relies on AndroidLibraryPath being
        /// declared above, since static field initializers run in textual order. Placed below, it
        /// would read null and yield "/Prj".
        /// </summary>
        internal static string AndroidIntermediateGradleProjectPath = AndroidLibraryPath + "/Prj";
        internal static string AndroidPluginPath = "Assets/Plugins/Android";

        /// <summary>
        /// A composite format string with a single {0} placeholder, filled in by String.Format with
        /// one argument; a literal brace in it would need doubling.
        /// </summary>
        internal static string kWarningMessageForSupportedAspectRatio = "The minimum supported aspect ratio should be lower than maximum supported aspect ratio ({0})!";

        /// <summary>
        /// Bare file names with no folder part, covering the Gradle templates, the ProGuard files
        /// and the three manifest names.
        /// </summary>
        internal static string MainTemplateGradle = "mainTemplate.gradle";
        internal static string LauncherTemplateGradle = "launcherTemplate.gradle";
        internal static string BaseProjectTemplateGradle = "baseProjectTemplate.gradle";
        internal static string GradleTemplateProperties = "gradleTemplate.properties";
        internal static string LibraryTemplateGradle = "libTemplate.gradle";
        internal static string SettingsTemplateGradle = "settingsTemplate.gradle";
        internal static string UnityProGuardTemplate = "UnityProGuardTemplate.txt";
        internal static string ProGuardUser = "proguard-user.txt";
        internal static string UnityManifestXml = "UnityManifest.xml";
        internal static string AndroidManifestXml = "AndroidManifest.xml";
        internal static string LauncherManifestXml = "LauncherManifest.xml";
    }
}
