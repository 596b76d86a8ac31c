/*
 * Stand-in for the native build system's toolchains (Bee.Toolchain.*), which no registry serves.
 * Installations are found in folders named by settings instead of on the machine:
 * BEE_MSVC_DIR holds one folder per Visual Studio version (e.g. 16.0, with VC/bin/<arch> for each
 * architecture it builds), BEE_WINDOWS10SDK_DIR one per Windows 10 SDK version (e.g. 10.0.19041.0),
 * and BEE_XCODE_DIR the Xcode<version>.app folders, each with SDKs/MacOSX<version>.sdk, and an SDKs
 * folder of system-wide SDKs. Settings objects record each option as a flag.
 */
using System;
using System.Linq;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using Bee.Toolchain.GNU;
using Bee.Toolchain.LLVM;
using Bee.Toolchain.VisualStudio;
using Bee.Toolchain.VisualStudio.MsvcVersions;
using Bee.Toolchain.Xcode;
using NiceIO;

namespace Bee.Toolchain.VisualStudio
{
    public enum DebugInformationFormat { None }
    public enum CompilerRuntimeLibrary { MultiThreadedDLL }
    public enum ExceptionSettings { UnwindObjectDestructors }
    public enum IteratorDebugging { Disabled }
    public enum IncrementalLinkingMode { DefaultReleaseOff }
    public enum SubSystemType { Windows }
    public enum LinkerDebugMode { TargetOnly }

    public class MsvcCompilerSettings : CompilerSettings
    {
        public MsvcCompilerSettings WithDebugInformationFormat(DebugInformationFormat format) => With<MsvcCompilerSettings>($"DebugInformationFormat={format}");
        public MsvcCompilerSettings WithCompilerRuntimeLibrary(CompilerRuntimeLibrary library) => With<MsvcCompilerSettings>($"CompilerRuntimeLibrary={library}");
        public MsvcCompilerSettings WithExceptionSettings(ExceptionSettings settings, bool enabled) => With<MsvcCompilerSettings>($"ExceptionSettings={settings}:{enabled}");
        public MsvcCompilerSettings WithUnicode() => With<MsvcCompilerSettings>("Unicode");
        public MsvcCompilerSettings WithIteratorDebugging(IteratorDebugging debugging) => With<MsvcCompilerSettings>($"IteratorDebugging={debugging}");
        public MsvcCompilerSettings WithAdditionalSecurityChecks(bool enabled) => With<MsvcCompilerSettings>($"AdditionalSecurityChecks={enabled}");
    }

    public class MsvcDynamicLinker : DynamicLinker
    {
        public MsvcDynamicLinker WithEntryPoint(string entryPoint) => With<MsvcDynamicLinker>($"/ENTRY:{entryPoint}");
        public MsvcDynamicLinker WithCustomFlags_workaround(params string[] flags) => With<MsvcDynamicLinker>(flags);
        public MsvcDynamicLinker WithIncrementalLinking(IncrementalLinkingMode mode) => With<MsvcDynamicLinker>($"IncrementalLinking={mode}");
        public MsvcDynamicLinker WithNoDefaultLibs(params string[] libraries) => With<MsvcDynamicLinker>(libraries.Select(l => $"/NODEFAULTLIB:{l}").ToArray());
        public MsvcDynamicLinker WithSubSystemType(SubSystemType type) => With<MsvcDynamicLinker>($"/SUBSYSTEM:{type}");
        public MsvcDynamicLinker WithDebugMode(LinkerDebugMode mode) => With<MsvcDynamicLinker>($"DebugMode={mode}");
    }

    public class MsvcDynamicLibrary : PrecompiledLibrary
    {
        public MsvcDynamicLibrary(NPath path) : base(path)
        {
        }
    }

    public abstract class VisualStudioSdk : Sdk
    {
        public int SdkBuildVersion { get; protected set; }

        protected VisualStudioSdk(Version version, NPath path) : base(version, path)
        {
        }
    }

    public static class MsvcCustomizations
    {
        public static ICustomizationFor<MsvcCompilerSettings> CompilerSettingsForMsvc(this NativeProgram program) => program.CustomizationFor<MsvcCompilerSettings>();
        public static ICustomizationFor<MsvcDynamicLinker> DynamicLinkerSettingsForMsvc(this NativeProgram program) => program.CustomizationFor<MsvcDynamicLinker>();
    }
}

namespace Bee.Toolchain.VisualStudio.MsvcVersions
{
    public class MsvcInstallation : Sdk, IComparable<MsvcInstallation>
    {
        public static SdkLocator<MsvcInstallation> Locator { get; } = new("BEE_MSVC_DIR", d => new MsvcInstallation(VersionIn(d, ""), d));

        MsvcInstallation(Version version, NPath path) : base(version, path)
        {
        }

        public NPath VisualStudioDirectory => Path.Combine("VC");
        public bool IsArchitectureSupported(Architecture architecture) => VisualStudioDirectory.Combine($"bin/{architecture.Name}").DirectoryExists();
        public string HumanDescription => $"{HumanDescriptionFromVersion(Version)} ({Version})";

        public static string HumanDescriptionFromVersion(Version version) => version.Major switch
        {
            14 => "Visual Studio 2015",
            15 => "Visual Studio 2017",
            16 => "Visual Studio 2019",
            17 => "Visual Studio 2022",
            _ => $"Visual Studio {version}"
        };

        public int CompareTo(MsvcInstallation other) => Version.CompareTo(other.Version);
    }
}

namespace Bee.Toolchain.Windows
{
    public class Windows10Sdk : Sdk
    {
        public static SdkLocator<Windows10Sdk> Locator { get; } = new("BEE_WINDOWS10SDK_DIR", d => new Windows10Sdk(VersionIn(d, ""), d));

        Windows10Sdk(Version version, NPath path) : base(version, path)
        {
        }
    }

    /// <summary>A Visual Studio installation with a Windows 10 SDK, for one architecture.</summary>
    public class WindowsSdk : VisualStudioSdk
    {
        public Architecture Architecture { get; }

        public WindowsSdk(MsvcInstallation msvc, Windows10Sdk windows10Sdk, Architecture architecture, bool forUniversalWindowsPlatform)
            : base(msvc.Version, msvc.Path)
        {
            Architecture = architecture;
            SdkBuildVersion = windows10Sdk.Version.Build;
        }
    }

    public class WindowsToolchain : ToolChain
    {
        public WindowsToolchain(WindowsSdk sdk) : base(sdk, sdk.Architecture)
        {
        }

        public override Platform Platform => Platform.Windows;
        public override string LegacyPlatformIdentifier => $"windows_{Architecture.Name}";
        public override StaticLibraryFormat StaticLibraryFormat { get; } = new("lib", "lib.exe");
        public override NativeProgramFormat ExecutableFormat { get; } = new("exe", "link.exe");
        public override bool EnablingExceptionsRequiresRTTI => false;
        public override CompilerSettings CreateCompilerSettings() => new MsvcCompilerSettings();
        public override DynamicLinker CreateDynamicLinker() => new MsvcDynamicLinker();
    }
}

namespace Bee.Toolchain.GNU
{
    public enum StrictOverflowOptimization { Disabled }
    public enum StrictAliasingOptimization { Disabled }

    public class GccLikeCompilerSettings : CompilerSettings
    {
        public GccLikeCompilerSettings WithOptimization(StrictOverflowOptimization optimization) => With<GccLikeCompilerSettings>($"StrictOverflow={optimization}");
        public GccLikeCompilerSettings WithOptimization(StrictAliasingOptimization optimization) => With<GccLikeCompilerSettings>($"StrictAliasing={optimization}");
    }

    public static class GccLikeCustomizations
    {
        public static ICustomizationFor<GccLikeCompilerSettings> CompilerSettingsForGccLike(this NativeProgram program) => program.CustomizationFor<GccLikeCompilerSettings>();
    }
}

namespace Bee.Toolchain.LLVM
{
    public enum Sanitizer { Address, Thread, UndefinedSanitizer }

    public class ClangCompilerSettings : GccLikeCompilerSettings
    {
        public ClangCompilerSettings WithSanitizerAbortOnFirstError(bool enabled) => With<ClangCompilerSettings>($"SanitizerAbortOnFirstError={enabled}");
        public ClangCompilerSettings WithSanitizers(params Sanitizer[] sanitizers) => With<ClangCompilerSettings>(sanitizers.Select(s => $"Sanitizer={s}").ToArray());
    }

    public static class ClangCustomizations
    {
        public static ICustomizationFor<ClangCompilerSettings> CompilerSettingsForClang(this NativeProgram program) => program.CustomizationFor<ClangCompilerSettings>();
    }
}

namespace Bee.Toolchain.Xcode
{
    public class XcodeInstallation : Sdk
    {
        public static SdkLocator<XcodeInstallation> Locator { get; } = new("BEE_XCODE_DIR", d => new XcodeInstallation(VersionIn(d, "Xcode", ".app"), d));

        XcodeInstallation(Version version, NPath path) : base(version, path)
        {
        }
    }

    public class XcodePlatformSdk : Sdk
    {
        public enum Identifier { MacOSX }

        internal XcodePlatformSdk(Version version, NPath path) : base(version, path)
        {
        }

        public static XcodePlatformSdkLocator LocatorFor(Identifier identifier) => new(identifier);
    }

    /// <summary>Finds platform SDKs inside an Xcode, or system-wide in the SDKs folder.</summary>
    public class XcodePlatformSdkLocator : SdkLocator<XcodePlatformSdk>
    {
        public XcodePlatformSdkLocator(XcodePlatformSdk.Identifier identifier)
            : base("BEE_XCODE_DIR", d => new XcodePlatformSdk(Sdk.VersionIn(d, identifier.ToString(), ".sdk"), d), "SDKs")
        {
        }

        public XcodePlatformSdk[] ScanForSystemInstalledSdks(XcodeInstallation xcode) => SdksIn(xcode.Path.Combine("SDKs"));
    }
}

namespace Bee.Toolchain.MacOS
{
    public enum StdLib { Cpp_libcpp }

    public class MacSdk : Sdk
    {
        public Architecture Architecture { get; }

        public MacSdk(XcodeInstallation xcode, XcodePlatformSdk platformSdk, Architecture architecture) : base(platformSdk.Version, platformSdk.Path)
        {
            Architecture = architecture;
        }

        public static SdkLocator<MacSdk> LocatorFor(Architecture architecture) => new("BEE_XCODE_DIR", _ => null);
    }

    public class MacToolchain : ToolChain
    {
        readonly string[] _targetFlags;

        public MacToolchain(MacSdk sdk, string minimumOSVersion, StdLib stdLib) : base(sdk, sdk.Architecture)
        {
            _targetFlags = new[] { $"-isysroot {sdk.Path}", $"-mmacosx-version-min={minimumOSVersion}", "-stdlib=libc++" };
        }

        public override Platform Platform => Platform.Mac;
        public override string LegacyPlatformIdentifier => $"mac_{Architecture.Name}";
        public override StaticLibraryFormat StaticLibraryFormat { get; } = new("a", "ar");
        public override NativeProgramFormat ExecutableFormat { get; } = new("", "clang++");
        public override bool EnablingExceptionsRequiresRTTI => true;
        public override CompilerSettings CreateCompilerSettings() => new ClangCompilerSettings().With<ClangCompilerSettings>(_targetFlags);
        public override DynamicLinker CreateDynamicLinker() => new DynamicLinker().With<DynamicLinker>(_targetFlags);
    }
}
