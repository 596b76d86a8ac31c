/*
 * Sets up how native programs are compiled and linked with MSVC for Windows desktop, and chooses
 * which Visual Studio and Windows 10 SDK to build with. The constructor builds a small precompiled
 * helper library from DllMain.cpp. ConfigureReusableNativePrograms adds platform sources, defines
 * and system import libraries, and links that helper into BigLibIL2CPP only when the output is not
 * a Windows DLL. ApplySettingsValidForAllPrograms holds the shared compiler options and is applied
 * to the helper too, while ConfigureGeneratedCodeProgram sets the entry point, subsystem and
 * per-file precompiled headers. UserAvailableToolchainFor collects every installation problem into
 * one message before throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.Toolchain.VisualStudio;
using Bee.Toolchain.VisualStudio.MsvcVersions;
using Bee.Toolchain.Windows;
using NiceIO;
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.BuildLogic.WindowsDesktop
{
	public sealed class WindowsDesktopBuildLogic : PlatformBuildLogic
	{
		/// <summary>
		/// Installations below 14.0 are rejected, while those from 14.0 up to but not including
		/// MsvcRecommendedVersion are accepted with a console warning; a 15.x install, for example,
		/// passes and gets the warning.
		/// </summary>
		private static readonly Version MsvcMinVersion = new Version(14, 0);

		private static readonly Version MsvcRecommendedVersion = new Version(16, 0);

		/// <summary>
		/// Starts the failure message in UserAvailableToolchainFor, and the detected problems are
		/// appended after it, so the trailing blank line keeps the two apart.
		/// </summary>
		private const string SystemRequirements = "IL2CPP C++ code builder is unable to build C++ code. In order to build C++ code for Windows Desktop, you must have one of these installed:\n * Visual Studio 2019 or newer with C++ compilers and Windows 10 SDK (recommended)\n * Visual Studio 2017 with C++ compilers and Windows 10 SDK\n * Visual Studio 2015 with C++ compilers and Windows 10 SDK\n\nVisual Studio 2017 (or newer) is detected using `vswhere.exe` as well as VSCOMNTOOLS environment variables.\nVisual Studio 2015 is detected by looking at \"SOFTWARE\\Microsoft\\VisualStudio\\14.0_Config\\InstallDir\" in the registry as well as VSCOMNTOOLS environment variables.\nWindows 10 SDK is detected by looking at \"SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SDKs\\Windows\\v10.0\\InstallationFolder\" in the registry.\n\n";

		/// <summary>
		/// Built once in the constructor, then linked into BigLibIL2CPP only for configurations
		/// where IsNotWindowsDll holds.
		/// </summary>
		private NativeProgramAsLibrary LackeyLibrary { get; }

		/// <summary>
		/// Creates a new array on every read, and it is read only once, to build WarningPolicies.
		/// </summary>
		private static string[] SilentWarnings => new string[] { "4102", "4800", "4056", "4190", "4723", "4467", "4503", "4996", "4200", "4834" };

		/// <summary>
		/// Each listed warning is neither printed nor turned into an error, and
		/// ApplySettingsValidForAllPrograms applies the list to every program it configures.
		/// </summary>
		private static WarningAndPolicy[] WarningPolicies { get; } = (from id in SilentWarnings
			select new WarningAndPolicy(id, WarningPolicy.DoNotPrintAndDoNotMakeError)).ToArray();

		public WindowsDesktopBuildLogic(EnvironmentData environmentData)
			: base(environmentData)
		{
			NativeProgram nativeProgram = new NativeProgram("Libil2cppLackey");
			nativeProgram.Sources.Add(environmentData.Il2cppDistributionDirectory + "/Libil2cppLackey/DllMain.cpp");
			nativeProgram.Exceptions.Add(enabled: false);
			// Gives the helper the same SDK build-version define and MSVC compiler options as
			// every other program.
			ApplySettingsValidForAllPrograms(nativeProgram);
			// With /NODEFAULTLIB on the next line, the DLL links no default libraries and starts
			// at DllMain instead of a CRT startup routine.
			nativeProgram.DynamicLinkerSettingsForMsvc().Add((MsvcDynamicLinker l) => l.WithEntryPoint("DllMain"));
			nativeProgram.DynamicLinkerSettingsForMsvc().Add((MsvcDynamicLinker l) => l.WithCustomFlags_workaround("/NODEFAULTLIB"));
			// Always built as a precompiled library in Release, whatever code generation the
			// requesting configuration uses.
			LackeyLibrary = new NativeProgramAsLibrary(nativeProgram)
			{
				BuildMode = NativeProgramLibraryBuildMode.PrecompiledLibrary,
				ConfigurationCustomizationCallback = (NativeProgramConfiguration c) => c.WithCodeGen(CodeGen.Release)
			};
		}

		public override Platform Platform => Platform.Windows;

		public override void ConfigureReusableNativePrograms(ReusableNativePrograms reusableNativePrograms)
		{
			reusableNativePrograms.MonoEgLibRuntimeDebugger.Sources.Add(ForMyPlatform, MonoSourcesDirectory + "/eglib/gunicode-win32.c");
			reusableNativePrograms.MonoRuntimeDebugger.Sources.Add(ForMyPlatform, MonoSourcesDirectory + "/utils/mono-os-wait-win32.c");
			// Concat appends four more suppressed warnings to the policies the program already
			// has, so earlier policies are kept.
			reusableNativePrograms.MonoRuntimeDebugger.CompilerSettingsForMsvc().Add(ForMyPlatform, (MsvcCompilerSettings s) => s.WithWarningPolicies(s.WarningPolicies.Concat(new WarningAndPolicy[]
			{
				new WarningAndPolicy("4244", WarningPolicy.DoNotPrintAndDoNotMakeError),
				new WarningAndPolicy("4267", WarningPolicy.DoNotPrintAndDoNotMakeError),
				new WarningAndPolicy("4047", WarningPolicy.DoNotPrintAndDoNotMakeError),
				new WarningAndPolicy("4197", WarningPolicy.DoNotPrintAndDoNotMakeError)
			}).ToArray()));
			reusableNativePrograms.BoehmGC.PublicDefines.Add(ForMyPlatform, "WIN32_THREADS");
			// Defined only when the output is not a Windows DLL, the same condition that links
			// LackeyLibrary on the BigLibIL2CPP line below.
			reusableNativePrograms.BigLibIL2CPP.Defines.Add(ForMyPlatform, (CompilationRequestConfiguration config) => config.CompilationSettings.IsNotWindowsDll, "LIBIL2CPP_IS_IN_EXECUTABLE=1");
			reusableNativePrograms.TinyLibIL2CPP.Defines.Add(ForMyPlatform, (CompilationRequestConfiguration config) => config.CompilationSettings.IsNotWindowsDll, "LIBIL2CPP_IS_IN_EXECUTABLE=1");
			reusableNativePrograms.BigLibIL2CPP.Defines.Add(ForMyPlatform, "NOMINMAX");
			reusableNativePrograms.BigLibIL2CPP.Libraries.Add(ForMyPlatform, (CompilationRequestConfiguration config) => config.CompilationSettings.IsNotWindowsDll, LackeyLibrary);
			NativeProgram[] programs = new NativeProgram[]
			{
				reusableNativePrograms.BigLibIL2CPP,
				reusableNativePrograms.TinyLibIL2CPP
			};
			// Both library variants get the same thirteen system import libraries.
			foreach (NativeProgram np in programs)
			{
				np.Libraries.Add(ForMyPlatform, new SystemLibrary("kernel32.lib"), new SystemLibrary("user32.lib"), new SystemLibrary("advapi32.lib"), new SystemLibrary("ole32.lib"), new SystemLibrary("oleaut32.lib"), new SystemLibrary("Shell32.lib"), new SystemLibrary("Crypt32.lib"), new SystemLibrary("psapi.lib"), new SystemLibrary("version.lib"), new SystemLibrary("MsWSock.lib"), new SystemLibrary("ws2_32.lib"), new SystemLibrary("Iphlpapi.lib"), new SystemLibrary("Dbghelp.lib"));
			}
		}

		public override void ApplySettingsValidForAllPrograms(NativeProgram program)
		{
			// Computed for each configuration from its toolchain, so the casts throw
			// InvalidCastException if that SDK is not a WindowsSdk that is also a VisualStudioSdk.
			program.Defines.Add(ForMyPlatform, (CompilationRequestConfiguration c) => new string[] { $"WINDOWS_SDK_BUILD_VERSION={((VisualStudioSdk)((WindowsSdk)c.ToolChain.Sdk)).SdkBuildVersion}" });
			program.CompilerSettingsForMsvc().Add(ForMyPlatform, (MsvcCompilerSettings c) => c.WithDebugInformationFormat(DebugInformationFormat.None).WithCompilerRuntimeLibrary(CompilerRuntimeLibrary.MultiThreadedDLL).WithExceptionSettings(ExceptionSettings.UnwindObjectDestructors, enabled: true)
				.WithUnicode()
				.WithWarningPolicies(WarningPolicies)
				.WithIteratorDebugging(IteratorDebugging.Disabled)
				.WithDefines("NOMINMAX", "_CRT_SECURE_NO_WARNINGS", "_SCL_SECURE_NO_WARNINGS"));
			// Extra security checks are added only to Debug builds that still link the CRT.
			program.CompilerSettingsForMsvc().Add(ForMyPlatform, (CompilationRequestConfiguration c) => c.CodeGen == CodeGen.Debug && !c.CompilationSettings.DontLinkCrt, (MsvcCompilerSettings settings) => settings.WithAdditionalSecurityChecks(enabled: true));
			// This line and the next have opposite conditions, so each configuration gets exactly
			// one flag: /Zc:inline for Debug, /Oi for all other code generation.
			program.CompilerSettingsForMsvc().Add(ForMyPlatform, (CompilationRequestConfiguration c) => c.CodeGen == CodeGen.Debug, (MsvcCompilerSettings settings) => settings.WithCustomFlags("/Zc:inline"));
			program.CompilerSettingsForMsvc().Add(ForMyPlatform, (CompilationRequestConfiguration c) => c.CodeGen != CodeGen.Debug, (MsvcCompilerSettings settings) => settings.WithCustomFlags("/Oi"));
		}

		public override void ConfigureGeneratedCodeProgram(NativeProgram generatedCodeProgram)
		{
			ICustomizationFor<MsvcDynamicLinker> linkerSettings = generatedCodeProgram.DynamicLinkerSettingsForMsvc();
			linkerSettings.Add(ForMyPlatform, (MsvcDynamicLinker s) => s.WithIncrementalLinking(IncrementalLinkingMode.DefaultReleaseOff));
			linkerSettings.Add(ForMyPlatform, delegate(MsvcDynamicLinker l)
			{
				// Keeps uuid.lib out of the default libraries and silences two linker warnings.
				l = l.WithNoDefaultLibs("uuid.lib");
				return l.WithCustomFlags_workaround("/IGNORE:4104", "/IGNORE:4206");
			});
			// /WX turns linker warnings into errors, matching the compile step when
			// TreatWarningsAsErrors is set.
			linkerSettings.Add(ForMyPlatform, (CompilationRequestConfiguration config) => config.CompilationSettings.TreatWarningsAsErrors, (MsvcDynamicLinker l) => l.WithCustomFlags_workaround("/WX"));
			// Entry point depends on two settings: an executable without the CRT starts at
			// wWinMain, and one with the CRT starts at wWinMainCRTStartup. When IsNotWindowsDll is
			// false, neither line applies and the Windows subsystem is set instead.
			linkerSettings.Add(ForMyPlatform, (CompilationRequestConfiguration config) => config.CompilationSettings.DontLinkCrt && config.CompilationSettings.IsNotWindowsDll, (MsvcDynamicLinker l) => l.WithEntryPoint("wWinMain"));
			linkerSettings.Add(ForMyPlatform, (CompilationRequestConfiguration config) => !config.CompilationSettings.DontLinkCrt && config.CompilationSettings.IsNotWindowsDll, (MsvcDynamicLinker l) => l.WithEntryPoint("wWinMainCRTStartup"));
			linkerSettings.Add(ForMyPlatform, (CompilationRequestConfiguration config) => !config.CompilationSettings.IsNotWindowsDll, (MsvcDynamicLinker l) => l.WithSubSystemType(SubSystemType.Windows));
			// TargetOnly debug mode applies only when the toolchain SDK's major version is 14 or
			// 15; other versions keep the linker default.
			linkerSettings.Add(ForMyPlatform, (CompilationRequestConfiguration config) => config.ToolChain.Sdk.Version.Major == 14 || config.ToolChain.Sdk.Version.Major == 15, (MsvcDynamicLinker l) => l.WithDebugMode(LinkerDebugMode.TargetOnly));
			// The file list is read from this separate collection, so the program's own Sources
			// are left unchanged.
			CollectionWithConditions<NPath, NativeProgramConfiguration> sources = new CollectionWithConditions<NPath, NativeProgramConfiguration>();
			generatedCodeProgram.Sources.CopyTo(sources);
			IEnumerable<NPath> fileList = sources.ForAny();
			IEnumerable<NPath> fileCpp = fileList.Where((NPath f) => f.HasExtension(".cpp"));
			IEnumerable<NPath> fileC = fileList.Where((NPath f) => !f.HasExtension(".cpp"));
			// Each library variant adds two headers: the C++ header for .cpp files and the C
			// header for the other source files. The IfBigLibIl2Cpp and IfTinyLibIl2Cpp conditions
			// decide which pair applies.
			generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfBigLibIl2Cpp, BigLibIl2CppDir + "/pch/pch-c.h", fileC);
			generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfBigLibIl2Cpp, BigLibIl2CppDir + "/pch/pch-cpp.hpp", fileCpp);
			generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfTinyLibIl2Cpp, TinyLibIl2CppDir + "/pch/pch-c.h", fileC);
			generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfTinyLibIl2Cpp, TinyLibIl2CppDir + "/pch/pch-cpp.hpp", fileCpp);
		}

		public override ToolChain UserAvailableToolchainFor(Architecture architecture)
		{
			// The Dummy locator is used only to ask whether MSVC can run on this host, so other
			// hosts fail here before any scanning.
			if (!MsvcInstallation.Locator.Dummy.SupportedOnHostPlatform)
			{
				throw new ToolchainNotFoundException("C++ code builder is unable to build C++ code. Windows Desktop builds are not supported on this platform.");
			}
			StringBuilder stringBuilder = new StringBuilder(SystemRequirements);
			// The scanned installations are sorted in descending order, with the user default put
			// in front. Nulls are then removed (for example, when no default is set) and
			// duplicates collapsed, so a qualifying user default wins.
			MsvcInstallation[] installations = MsvcInstallation.Locator.ScanForSystemInstalledSdks(true).OrderByDescending((MsvcInstallation s) => s).Prepend(MsvcInstallation.Locator.UserDefault)
				.Where((MsvcInstallation s) => s != null)
				.Distinct()
				.ToArray();
			// Picks the first installation that supports the architecture and meets the minimum
			// version, or null if none does.
			MsvcInstallation msvcInstallation = installations.FirstOrDefault((MsvcInstallation s) => s.IsArchitectureSupported(architecture) && s.Version >= MsvcMinVersion);
			if (msvcInstallation == null)
			{
				stringBuilder.AppendLine("Unable to detect any compatible Visual Studio installation!");
				// Each candidate gets at most one reason, checked in this order: version, missing
				// Visual Studio directory, then architecture. A candidate that fails none of these
				// checks is not listed.
				foreach (MsvcInstallation candidate in installations)
				{
					if (candidate.Version < MsvcMinVersion)
					{
						stringBuilder.AppendLine(" * Found " + candidate.HumanDescription + " installation which doesn't match the minimum requirement of " + MsvcInstallation.HumanDescriptionFromVersion(MsvcMinVersion));
					}
					else if (!candidate.VisualStudioDirectory.DirectoryExists())
					{
						stringBuilder.AppendLine(" * Found " + candidate.HumanDescription + " installation without C++ tool components");
					}
					else if (!candidate.IsArchitectureSupported(architecture))
					{
						stringBuilder.AppendLine(" * Found " + candidate.HumanDescription + " installation without support for architecture " + architecture.DisplayName);
					}
				}
				stringBuilder.AppendLine();
			}
			// The SDK is checked even when MSVC was not found, so a single exception can report
			// both problems.
			Windows10Sdk windows10Sdk = Windows10Sdk.Locator.UserDefaultOrLatest;
			if (windows10Sdk == null)
			{
				stringBuilder.AppendLine("Windows 10 SDK is not installed. You can install from here: https://developer.microsoft.com/en-us/windows/downloads/windows-10-sdk/");
				stringBuilder.AppendLine();
			}
			if (msvcInstallation == null || windows10Sdk == null)
			{
				throw new ToolchainNotFoundException(stringBuilder.ToString());
			}
			// An older but accepted version only prints a warning, and the toolchain is still
			// returned.
			if (msvcInstallation.Version < MsvcRecommendedVersion)
			{
				Console.WriteLine("warning: You are currently using " + msvcInstallation.HumanDescription + " to compile and link C++ code. It is recommended that you upgrade to " + MsvcInstallation.HumanDescriptionFromVersion(MsvcRecommendedVersion) + " for better performance.");
			}
			return new WindowsToolchain(new WindowsSdk(msvcInstallation, windows10Sdk, architecture, false));
		}

		protected override PrecompiledLibrary[] GetBaseLibLibrariesForBaselibDirPath(NPath baseLibDir, NativeProgramConfiguration config)
		{
			// Ignores config and returns the baselib DLL together with its import library for
			// linking.
			return new PrecompiledLibrary[]
			{
				new MsvcDynamicLibrary(baseLibDir + "/baselib.dll"),
				new StaticLibrary(baseLibDir + "/baselib.dll.lib")
			};
		}
	}
}
