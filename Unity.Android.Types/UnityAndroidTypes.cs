/*
 * Defines the plain data types passed into mobile build project generation, plus one behavioural
 * part: a set of per-processor device descriptors. Most classes are property bags that the caller
 * fills in, with AndroidGradleProjectCreateInfo gathering the rest into one object. The
 * descriptors live in the static All array, and callers reach them through the AndroidArchitecture
 * bit flags. GetTargetDeviceType maps a single flag to a descriptor, and GetTargetDeviceTypes
 * expands a combined mask into a list. GetCorrectDeviceType can then swap the ARM64 descriptor for
 * a variant that is kept outside All.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Unity.Android.Types
{
    /// <summary>
    /// A closed set of delivery modes written as shared instances rather than an enum, so values
    /// are compared by reference. The constructor is private, so these four static fields are the
    /// only instances that can exist. Name has a public setter, so changing it on one of these
    /// instances changes it for every holder of that instance.
    /// </summary>
    public class AndroidAssetPackDeliveryType
    {
        public string Name {get; set; }

        AndroidAssetPackDeliveryType(string name)
        {
            Name = name;
        }

        public static readonly AndroidAssetPackDeliveryType None = new AndroidAssetPackDeliveryType(string.Empty);
        public static readonly AndroidAssetPackDeliveryType InstallTime = new AndroidAssetPackDeliveryType("install-time");
        public static readonly AndroidAssetPackDeliveryType FastFollow = new AndroidAssetPackDeliveryType("fast-follow");
        public static readonly AndroidAssetPackDeliveryType OnDemand = new AndroidAssetPackDeliveryType("on-demand");
    }

    /// <summary>
    /// Pairs a source file path with its Java package name; ToString joins both, for example "Path:
    /// a/B.java Java Package Name: com.x".
    /// </summary>
    public class AndroidSourceFile
    {
        public string Path { get; set; }
        public string PackageName { get; set; }

        public override string ToString()
        {
            return "Path: " + Path + " Java Package Name: " + PackageName;
        }
    }

    /// <summary>
    /// Record struct, so two values are equal when both array references are equal, not when the
    /// arrays hold equal contents.
    /// </summary>
    public record struct UserCopyData(Unity.Android.Types.CopyFileData[] FilesToCopy, Unity.Android.Types.CopyDirectoryData[] DirectoriesToCopy);

    public record struct CopyFileData(string SourceFile, string DestinationFile);

    /// <summary>
    /// Both patterns are carried as given, with no validation or parsing here.
    /// </summary>
    public record struct CopyDirectoryData(string SourceDirectory, string DestinationDirectory, string IncludePattern, string ExcludePattern);

    /// <summary>
    /// Holds the static libraries for one processor architecture; AndroidIL2CppConfiguration keeps
    /// one of these per architecture in its ABI array.
    /// </summary>
    public class AndroidIL2CppConfigurationABI
    {
        public AndroidArchitecture Architecture {get; set;}
        public string[]            StaticLibraries {get; set;}
    }

    public class InstallIntoBuildsFolderData
    {
        public bool StripEngineCode {get; set;}
    }

    /// <summary>
    /// Native compiler settings for one configuration; GetABI picks the per-architecture entry out
    /// of the ABI array.
    /// </summary>
    public class AndroidIL2CppConfiguration
    {
        public string Name {get; set;}

        public AndroidIL2CppConfigurationABI[] ABI {get; set;}

        public string   IL2CppBinaryPathWithoutExtension {get; set;}
        public string[] IL2CppCommandLineArguments       {get; set;}

        public bool GenerateUsymFile {get; set;}

        /// <summary>
        /// Scans ABI in order and returns the first entry whose Architecture equals the argument,
        /// so with duplicates the earliest one wins. The match is exact equality: a combined mask
        /// such as ARMv7|ARM64 matches only an entry stored with that same combined value. If
        /// nothing matches, it throws, so callers must add an entry for every architecture they ask
        /// about. A null ABI array makes the foreach throw.
        /// </summary>
        public AndroidIL2CppConfigurationABI GetABI(AndroidArchitecture architecture)
        {
            foreach (var currentABI in ABI)
            {
                if (currentABI.Architecture == architecture)
                    return currentABI;
            }

            throw new Exception(string.Format("Couldn't locate IL2CPP configuration for ABI '{0}'", architecture));
        }
    }

    /// <summary>
    /// CreateGradleFile and DeliveryType are plain settings with no defaults; DeliveryType stays
    /// null unless the caller sets it.
    /// </summary>
    public class AndroidAssetPack
    {
        public string                    Name {get; set;}
        public bool                      CreateGradleFile {get; set;}
        public AndroidAssetPackDeliveryType  DeliveryType {get; set;}
    }

    /// <summary>
    /// Two independent lists, one of paths relative to some root and one of file extensions; either
    /// can be null, since neither has an initializer.
    /// </summary>
    public class AndroidNoCompressOptions
    {
        public string[] RelativeFilePaths {get; set;}
        public string[] FileExtensions {get; set;}
    }

    // This class is used to create artifacts needed to create a Gradle Project and kept non-static as separate instances can be created at the same time.
    public class AndroidGradleProjectCreateInfo
    {
        // Create Artifacts path
        public string ArtifactsPath;

        // Environment variable inputs for external build system (Gradle/CMake/VS)
        public string[] EnvironmentVariableInputs;

        // Platform information
        public AndroidHostPlatform HostPlatform {get; set;}

        public AndroidApplicationType ApplicationType {get; set;}

        public AndroidBuildType  BuildType {get; set;}

        // Android SDK/NDK
        public string AndroidSDKPath {get; set;}
        public string AndroidNDKPath {get; set;}
        public string AndroidJavaPath {get; set;}

        public int      PreferredHeapSizeForJVM {get; set;}

        // Gradle
        public string GradleVersion {get; set;}

        // Path to the main gradle file in UnityLibrary gradle project
        public string UnityLibraryBuildGradleTemplatePath {get; set;}
        // Path to the launcher build gradle file
        public string LauncherBuildGradleTemplatePath {get; set;}
        // Path to the main project gradle file
        public string ProjectLevelBuildGradleTemplatePath {get; set;}
        // Path to gradle properties file
        public string GradlePropertiesTemplatePath {get; set;}
        // Path to the prepared shim library module template
        public string GradleLibraryTemplatePath {get; set;}
        // Path to the prepared main proguard file
        public string UnityProguardTemplatePath {get; set;}
        // Path to the user's read/write proguard file
        public string ProguardUserPath {get; set;}
        // Path to settings.gradle template file used by the player
        public string GradleSettingsTemplatePath {get; set;}


        // Relative path of the main build gradle file in UnityLibrary gradle project.
        public string UnityLibraryBuildGradleRelativePath {get; set;}
        // Relative path of the launcher build gradle file
        public string LauncherBuildGradleRelativePath {get; set;}
        // Relative path of the base project gradle file
        public string BaseProjectBuildGradleRelativePath {get; set;}
        // Relative path of gradle properties file
        public string GradlePropertiesRelativePath {get; set;}
        // Relative path of LocalProperties file
        public string LocalPropertiesRelativePath {get; set;}
        // Relative paths of the device libraries .aar files
        public string[] AdditionalLibrariesRelativePaths {get; set;}
        // Path to Unity Proguard file
        public string UnityProguardRelativePath {get; set;}
        // Path to the user's read/write proguard file
        public string UserProguardRelativePath {get; set;}
        // Relative path of settings.gradle file
        public string GradleSettingsRelativePath {get; set;}
        // Additional gradle templates inputs
        public string[] AdditionalUserInputs {get; set;}
        // Additional gradle templates outputs
        public AdditionalUserOutputs AdditionalUserOutputs {get; set;}
        // Additional copy data
        public UserCopyData UserCopyData {get; set;}

        // Build Tools version
        public string BuildTools {get; set;}

        public int TargetSDKVersion {get; set;}
        public int MinSDKVersion {get; set;}

        public string PackageName {get; set;}

        /// <summary>
        /// A bit mask that may name several architectures at once; GetTargetDeviceTypes turns it
        /// into one descriptor per set bit. GetTargetDeviceType, by contrast, needs a single bit.
        /// </summary>
        public AndroidArchitecture Architectures {get; set;}
        /// <summary>
        /// The explicit None initializer matters because Mono is the enum's zero value, so without
        /// it an unset property would read as Mono.
        /// </summary>
        public AndroidScriptingImplementation ScriptingImplementation {get; set; } = AndroidScriptingImplementation.None;

        /// <summary>
        /// Only a setting here; nothing in these types reads it.
        /// </summary>
        public bool BuildApkPerCpuArchitecture {get; set;}

        /// <summary>
        /// The device descriptors carry VersionCodeBase values 1 to 4, but nothing in these types
        /// combines them with this value.
        /// </summary>
        public int VersionCode {get; set;}
        public string VersionName {get; set;}

        /// <summary>
        /// Stored as an int, not an enum or bool; nothing here limits its range.
        /// </summary>
        public int Minify {get; set;}

        // Android preferences
        public AndroidNoCompressOptions NoCompressOptions {get; set;}

        // Keystore data
        public bool   UseCustomKeystore {get; set;}
        public string KeystorePath {get; set;}
        public string KeystoreName {get; set;}
        public string KeystorePassword {get; set;}
        public string KeystoreAliasName {get; set;}
        public string KeystoreAliasPassword {get; set;}

        // IL2CPP
        public AndroidIL2CppConfiguration IL2CppConfiguration {get; set;}

        public string PlayerPackage {get; set;}
        public string PlayerPackageTools {get; set;}

        /// <summary>
        /// The List properties start as empty lists, so callers can Add at once. The array
        /// properties such as AssetPacks, Dependencies and JarFiles start as null.
        /// </summary>
        public List<string> AndroidLibraries {get; set; } = new List<string>();
        public List<string> AARFiles {get; set; } = new List<string>();

        // Built in java sources
        public List<string> BuiltinJavaSourcePaths {get; set; } = new List<string>();
        public List<AndroidSourceFile> JavaSourcePaths {get; set; } = new List<AndroidSourceFile>();
        // Kotlin sources
        public List<AndroidSourceFile> KotlinSourcePaths {get; set; } = new List<AndroidSourceFile>();

        public bool SymlinkSources {get; set; }

        public bool InstallIntoBuildsFolder {get; set; }

        /// <summary>
        /// Set alongside InstallIntoBuildsFolder; this object may be null when that flag is false,
        /// since nothing here creates it.
        /// </summary>
        public InstallIntoBuildsFolderData InstallIntoBuildsFolderData {get; set; }

        public string   UnityPath {get; set; }
        public string   UnityProjectPath {get; set; }

        // Determine whether to set independent CMake Intermediate Directories or not
        public bool OverrideCMakeIntermdiateDirectory { get; set; }

        /// <summary>
        /// Each pack names its own delivery type; the array may be null if the caller sets none.
        /// </summary>
        public AndroidAssetPack[] AssetPacks {get; set;}

        public string[] Dependencies {get; set;}

        /// <summary>
        /// AndroidApplicationEntry has no zero member, so an unset value holds 0, which matches
        /// neither Activity nor GameActivity.
        /// </summary>
        public AndroidApplicationEntry ApplicationEntry {get; set; }

        public string[] JarFiles {get; set; }

        public bool UseOptimizedFramePacing {get; set;}

        public bool ReportGooglePlayAppDependencies { get; set; }

        public string UnityVersion {get; set; }
    }

    /// <summary>
    /// Plain public fields with no properties or defaults; every bool starts false and
    /// TargetSDKVersion starts at 0.
    /// </summary>
    public class AndroidGradleResourcesInformation
    {
        public int  TargetSDKVersion;
        public bool RoundIconsAvailable;
        public bool RoundIconsSupported;
        public bool AdaptiveIconsSupported;
        public bool AdaptiveIconsAvailable;
    }

    /// <summary>
    /// String constants rather than an enum, so values pass straight into text settings; nothing
    /// checks that a string is one of these three.
    /// </summary>
    public class AndroidInitialLaunchType
    {
        public const string Maximize = "maximize";
        public const string Tablet   = "tablet";
        public const string Phone    = "phone";
    }

    /// <summary>
    /// Describes one target processor by the names each tool expects for it: the ABI folder name,
    /// the Gradle flavour, the Visual Studio platform and the NDK toolchain, architecture and
    /// binary prefix. Each concrete subclass returns fixed strings, and TargetArchitecture ties the
    /// descriptor back to one AndroidArchitecture bit.
    /// </summary>
    public abstract class AndroidTargetDeviceType
    {
        public abstract string Architecture
        {
            get;
        }

        public abstract string Il2CppArchitecture
        {
            get;
        }

        public abstract string ABI
        {
            get;
        }

        /// <summary>
        /// A compile-time constant, so callers embed the value 22. APILevel is virtual but no
        /// subclass here overrides it, so every descriptor shown reports 22.
        /// </summary>
        public const uint MinSupportedAPILevel = 22;
        public virtual uint APILevel => MinSupportedAPILevel;

        public abstract string GradleProductFlavor
        {
            get;
        }
        public abstract string VisualStudioPlatform
        {
            get;
        }
        public abstract string NDKToolchain
        {
            get;
        }
        public abstract string NDKArchitecture
        {
            get;
        }
        public abstract string NDKBinPrefix
        {
            get;
        }

        public abstract AndroidArchitecture TargetArchitecture
        {
            get;
        }

        /// <summary>
        /// Fixed per architecture: ARMv7 is 1, ARM64 is 2, x86 is 3 and x86_64 is 4.
        /// </summary>
        public abstract int VersionCodeBase { get; }

        /// <summary>
        /// One shared descriptor per architecture, listed in ARMv7, ARM64, x86, x86_64 order. The
        /// field is readonly but the array elements can still be replaced. The lookup methods below
        /// search only this array.
        /// </summary>
        public static readonly AndroidTargetDeviceType[] All = new AndroidTargetDeviceType[] { new AndroidTargetDeviceARMv7(),
            new AndroidTargetDeviceARM64(),
            new AndroidTargetDevicex86(),
            new AndroidTargetDevicex86_64()
        };

        /// <summary>
        /// Points at the same array object as All, so a change to an element through one name shows
        /// through the other.
        /// </summary>
        public static readonly AndroidTargetDeviceType[] AllSupported = All;

        /// <summary>
        /// Kept out of All, so the lookups by architecture never return it; only
        /// GetCorrectDeviceType hands it out.
        /// </summary>
        internal static readonly AndroidTargetDeviceType ARM64PacBtiDeviceType = new AndroidTargetDeviceARM64PacBti();

        /// <summary>
        /// Swaps in the shared PAC/BTI descriptor when the flag is on and the input is an ARM64
        /// descriptor. Example: (All[1], true) returns ARM64PacBtiDeviceType, while (All[0], true)
        /// returns All[0] unchanged. Since the variant subclasses AndroidTargetDeviceARM64, passing
        /// it back in with true returns that same instance.
        /// </summary>
        public static AndroidTargetDeviceType GetCorrectDeviceType(AndroidTargetDeviceType originalType, bool enableArmv9SecurityFeatures)
        {
            if (enableArmv9SecurityFeatures &&
                    originalType is AndroidTargetDeviceARM64)
            {
                return ARM64PacBtiDeviceType;
            }

            return originalType;
        }

        /// <summary>
        /// Needs exactly one architecture bit. None, All and combined masks such as ARM64|X86
        /// (value 6) match no descriptor's TargetArchitecture, so the method throws instead of
        /// returning null.
        /// </summary>
        public static AndroidTargetDeviceType GetTargetDeviceType(AndroidArchitecture architecture)
        {
            AndroidTargetDeviceType device = All.FirstOrDefault(d => d.TargetArchitecture == architecture);

            if (device == null)
                throw new Exception(string.Format("Could resolve device descriptor for '{0}' architecture", architecture));

            return device;
        }

        /// <summary>
        /// Walks the named single-bit values of AndroidArchitecture, skipping None and All, and
        /// adds the descriptor for each bit that is set in the mask. Enum.GetValues returns values
        /// sorted by magnitude, so the list always comes out in ARMv7, ARM64, X86, X86_64 order.
        /// Example: ARM64|X86 = 6; 6&amp;1 is 0 so it is skipped, 6&amp;2 adds ARM64, 6&amp;4 adds
        /// X86, and 6&amp;8 is skipped. None gives an empty list, while All gives all four.
        /// </summary>
        public static List<AndroidTargetDeviceType> GetTargetDeviceTypes(AndroidArchitecture targetArchitectures)
        {
            List<AndroidTargetDeviceType> types = new List<AndroidTargetDeviceType>();

            var individualArchitectures = Enum.GetValues(typeof(AndroidArchitecture))
                .Cast<AndroidArchitecture>()
                .Where(architecture => architecture != AndroidArchitecture.None && architecture != AndroidArchitecture.All);

            foreach (AndroidArchitecture architecture in individualArchitectures)
            {
                if ((targetArchitectures & architecture) == 0)
                    continue;

                // Single throws if All holds zero or several descriptors for this bit, so each
                // named architecture must appear in All exactly once.
                AndroidTargetDeviceType device = All.Single(d => d.TargetArchitecture == architecture);

                types.Add(device);
            }

            return types;
        }

        /// <summary>
        /// By default every option except Mono is accepted, including None; ARMv7 overrides this to
        /// accept all of them.
        /// </summary>
        public virtual bool SupportsScriptingImplementation(AndroidScriptingImplementation scriptingImplementation)
        {
            if (scriptingImplementation == AndroidScriptingImplementation.Mono)
                return false;

            return true;
        }
    }

    /// <summary>
    /// 32-bit ARM descriptor; it is the only one shown that also accepts Mono.
    /// </summary>
    public class AndroidTargetDeviceARMv7 : AndroidTargetDeviceType
    {
        public override string Architecture
        {
            get
            {
                return "ARMv7";
            }
        }

        public override string Il2CppArchitecture
        {
            get
            {
                return "armv7";
            }
        }

        public override string ABI
        {
            get
            {
                return "armeabi-v7a";
            }
        }

        public override string GradleProductFlavor
        {
            get
            {
                return "arm7";
            }
        }
        public override string VisualStudioPlatform
        {
            get
            {
                return "ARM";
            }
        }
        public override string NDKToolchain
        {
            get
            {
                return "arm-linux-androideabi";
            }
        }

        public override string NDKArchitecture
        {
            get
            {
                return "arm";
            }
        }

        /// <summary>
        /// For both ARM descriptors the bin prefix equals NDKToolchain, while x86 uses "x86" as the
        /// toolchain and "i686-linux-android" as the prefix.
        /// </summary>
        public override string NDKBinPrefix
        {
            get
            {
                return "arm-linux-androideabi";
            }
        }

        public override AndroidArchitecture TargetArchitecture
        {
            get
            {
                return AndroidArchitecture.ARMv7;
            }
        }

        public override int VersionCodeBase
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns true for every value, Mono included, unlike the base rule.
        /// </summary>
        public override bool SupportsScriptingImplementation(AndroidScriptingImplementation scriptingImplementation)
        {
            return true;
        }
    }

    /// <summary>
    /// 64-bit ARM descriptor; GetCorrectDeviceType keys on this type, so subclasses of it are
    /// treated as ARM64 too.
    /// </summary>
    public class AndroidTargetDeviceARM64 : AndroidTargetDeviceType
    {
        public override string Architecture
        {
            get
            {
                return "ARM64";
            }
        }

        public override string Il2CppArchitecture
        {
            get
            {
                return "arm64";
            }
        }

        public override string ABI
        {
            get
            {
                return "arm64-v8a";
            }
        }


        public override string GradleProductFlavor
        {
            get
            {
                return "arm8";
            }
        }
        public override string VisualStudioPlatform
        {
            get
            {
                return "ARM64";
            }
        }
        public override string NDKToolchain
        {
            get
            {
                return "aarch64-linux-android";
            }
        }

        public override string NDKArchitecture
        {
            get
            {
                return "arm64";
            }
        }

        public override string NDKBinPrefix
        {
            get
            {
                return "aarch64-linux-android";
            }
        }

        public override AndroidArchitecture TargetArchitecture
        {
            get
            {
                return AndroidArchitecture.ARM64;
            }
        }

        public override int VersionCodeBase
        {
            get
            {
                return 2;
            }
        }
    }

    /// <summary>
    /// Inherits every ARM64 value, TargetArchitecture included, and replaces only ABI. Because it
    /// reports ARM64, any code that maps a descriptor back to its architecture sees it as plain
    /// ARM64.
    /// </summary>
    public class AndroidTargetDeviceARM64PacBti : AndroidTargetDeviceARM64
    {
        public override string ABI
        {
            get
            {
                return "armv9";
            }
        }
    }

    public class AndroidTargetDevicex86 : AndroidTargetDeviceType
    {
        public override string Architecture
        {
            get
            {
                return "x86";
            }
        }

        public override string Il2CppArchitecture
        {
            get
            {
                return "x86";
            }
        }

        public override string ABI
        {
            get
            {
                return "x86";
            }
        }


        public override string GradleProductFlavor
        {
            get
            {
                return "x86";
            }
        }
        public override string VisualStudioPlatform
        {
            get
            {
                return "x86";
            }
        }
        public override string NDKToolchain
        {
            get
            {
                return "x86";
            }
        }

        public override string NDKArchitecture
        {
            get
            {
                return "x86";
            }
        }

        public override string NDKBinPrefix
        {
            get
            {
                return "i686-linux-android";
            }
        }

        public override AndroidArchitecture TargetArchitecture
        {
            get
            {
                return AndroidArchitecture.X86;
            }
        }

        public override int VersionCodeBase
        {
            get
            {
                return 3;
            }
        }
    }

    /// <summary>
    /// Note that the Il2Cpp and Visual Studio names are "x64", while the ABI, flavour and NDK names
    /// are "x86_64".
    /// </summary>
    public class AndroidTargetDevicex86_64 : AndroidTargetDeviceType
    {
        public override string Architecture
        {
            get
            {
                return "x86_64";
            }
        }

        public override string Il2CppArchitecture
        {
            get
            {
                return "x64";
            }
        }

        public override string ABI
        {
            get
            {
                return "x86_64";
            }
        }

        public override string GradleProductFlavor
        {
            get
            {
                return "x86_64";
            }
        }
        public override string VisualStudioPlatform
        {
            get
            {
                return "x64";
            }
        }
        public override string NDKToolchain
        {
            get
            {
                return "x86_64";
            }
        }

        public override string NDKArchitecture
        {
            get
            {
                return "x86_64";
            }
        }

        public override string NDKBinPrefix
        {
            get
            {
                return "x86_64-linux-android";
            }
        }

        public override AndroidArchitecture TargetArchitecture
        {
            get
            {
                return AndroidArchitecture.X86_64;
            }
        }

        public override int VersionCodeBase
        {
            get
            {
                return 4;
            }
        }
    }

    /// <summary>
    /// Names and paths consumed when the build is made as a Visual Studio project, separate from
    /// the Gradle create info.
    /// </summary>
    public class AndroidVisualStudioProjectCreateInfo
    {
        public string UnityPlayerDependencyProjectName {get; set;}
        public string SafeProductName {get; set;}
        public string GradleTemplates {get; set;}
        public string JarDirectory {get; set;}
        public string GradleProjectRelativePath {get; set;}
    }

    /// <summary>
    /// A struct with array fields, so default(AdditionalUserOutputs) holds five null arrays rather
    /// than empty ones.
    /// </summary>
    public struct AdditionalUserOutputs
    {
        public string[] AdditionalManifests;
        public string[] AdditionalBuildGradleFiles;
        public string[] AdditionalGradleSettings;
        public string[] AdditionalGradleProperties;
        public string[] AdditionalFilesWithContents;
    }

    /// <summary>
    /// The members are single bits (1 and 2), but the enum has no Flags attribute and no zero
    /// member.
    /// </summary>
    public enum AndroidApplicationEntry
    {
        Activity = 1 << 0,
        GameActivity = 1 << 1,
    }

    /// <summary>
    /// Disabled is 0 and each mode takes its own bit, so a value can be tested with the &amp;
    /// operator.
    /// </summary>
    public enum AndroidApplicationSplitMode
    {
        Disabled = 0,
        UsingObb = (1 << 0),
        UsingAssetPacks = (1 << 1)
    }

    public enum AndroidApplicationType
    {
        None                  = -1,
        APK                   = 0,
        AppBundle             = 1,
    }

    /// <summary>
    /// Each named architecture takes one bit, so sets combine with |. All is ~0U, which sets every
    /// bit including unnamed ones, so (All &amp; X) is nonzero for any named X;
    /// GetTargetDeviceTypes skips All and None when it walks the members.
    /// </summary>
    [Flags]
    public enum AndroidArchitecture : uint
    {
        None   =  0,
        ARMv7  = (1 << 0),
        ARM64  = (1 << 1),
        X86    = (1 << 2),
        X86_64 = (1 << 3),
        All    = ~0U
    }

    /// <summary>
    /// The values are fixed at 1 and 3 and are not contiguous, so casts from stored integers must
    /// use these numbers.
    /// </summary>
    public enum AndroidBuildSystem
    {
            Gradle = 1,
            VisualStudio = 3
    }

    public enum AndroidBuildType
    {
        None        = -1,
        Debug       = 0,
        Development = 1,
        Release     = 2
    }

    public enum AndroidCreateSymbols
    {
        Disabled    = 0,
        Public      = 1,
        Debugging   = 2
    }

    public enum AndroidFullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow    = 1,
        MaximizedWindow     = 2,
        Windowed            = 3
    }

    public enum AndroidGamepadSupportLevel
    {
        SupportsDPad      = 0,
        SupportsGamepad   = 1,
        RequiresGamepad   = 2,
    }

    public enum AndroidGraphicsDeviceType
    {
        [System.Obsolete("OpenGL ES 2.0 is no longer supported in Unity 2023.1")]
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Vulkan    = 21
    }

    public enum AndroidHostPlatform
    {
        None    = -1,
        Windows = 0,
        OSX     = 1,
        Linux   = 2
    }

    public enum AndroidOrientation
    {
        Portrait            = 0,
        PortraitUpsideDown  = 1,
        LandscapeRight      = 2,
        LandscapeLeft       = 3,
        AutoRotation        = 4
    }

    public enum AndroidPreferredInstallLocation
    {
        Auto            = 0,
        PreferExternal  = 1,
        ForceInternal   = 2
    }

    /// <summary>
    /// Mono is the zero value and therefore the default of an unset field, and None is -1; the
    /// create info initializes to None for this reason.
    /// </summary>
    [Flags]
    public enum AndroidScriptingImplementation
    {
        None    = -1,
        Mono    = 0,
        IL2CPP  = 1
    }

    public enum AndroidSplashScreenScale
    {
        Center      = 0,
        ScaleToFit  = 1,
        ScaleToFill = 2
    }

    public enum AndroidTargetDevices
    {
        AllDevices = 0,
        PhonesTabletsAndTVDevicesOnly = 1,
        ChromeOSDevicesOnly = 2,
    }

    public enum AndroidTextureSupport
    {
        Generic = 0,
        DXT     = 1,
        PVRTC   = 2,
        ETC     = 4,
        ETC2    = 5,
        ASTC    = 6,
    }
}
