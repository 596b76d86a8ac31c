/*
 * Checks the IL2CPP build program against a temporary folder tree of empty files and toolchain
 * folders, with the BEE_* environment variables pointing into it. Tests call SetupBuild, SetupLink
 * and the toolchain lookups and inspect the actions, arguments, targets, inputs and dependencies
 * registered on Backend.Current. Because actions pile up on the current backend, a new Backend is
 * installed before each setup that must be read alone; ArgumentsOf does this and picks one action
 * by its annotation. Dispose clears every environment variable a test may set and deletes the
 * tree.
 */
using System;
using System.IO;
using System.Linq;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.Toolchain.MacOS;
using Bee.Toolchain.VisualStudio;
using Bee.Toolchain.Windows;
using NiceIO;
using Unity.IL2CPP.Api;
using Unity.IL2CPP.Bee.BuildLogic;
using Unity.IL2CPP.Bee.BuildLogic.MacOSX;
using Unity.IL2CPP.Bee.BuildLogic.WindowsDesktop;
using Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.Data;
using Unity.Linker.Api;
using Xunit;
using static Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.IL2CPPExeCompileCppBuildProgram;

namespace Tests
{
    /// <summary>
    /// The backend and the toolchain settings are process-wide, so these tests share one class and run one at a time.
    /// </summary>
    public class IL2CPPBuildProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own temporary folder,
        /// and the constructor and Dispose run around each one.
        /// </summary>
        readonly string m_Work = Directory.CreateTempSubdirectory("IL2CPPBuildProgramTests").FullName;
        /// <summary>
        /// Every environment variable any test sets, cleared in Dispose so that no later test
        /// inherits a value.
        /// </summary>
        static readonly string[] Settings = { "BEE_MSVC_DIR", "BEE_WINDOWS10SDK_DIR", "BEE_XCODE_DIR", "IL2CPP_ADDITIONAL_ARGS", "UNITYLINKER_ADDITIONAL_ARGS" };

        /// <summary>
        /// A distribution with one runtime source each, generated C++ with its metadata, Visual Studio 16.0 for x64 with
        /// Windows 10 SDK 10.0.19041.0, and Xcode 12.4 with the macOS 11.1 SDK.
        /// </summary>
        public IL2CPPBuildProgramTests()
        {
            // The expected library paths such as artifacts/il2cpp/il2cpp.lib start with this
            // backend's artifacts folder.
            Backend.Current = new Backend("artifacts");
            // Empty files are enough because the tests check only paths, names and argument lists,
            // never file contents.
            foreach (var file in new[] { "il2cpp/libil2cpp/os/Thread.cpp", "il2cpp/libil2cpptiny/Tiny.cpp", "il2cpp/build/il2cpp", "cpp/Bulk.cpp", "cpp/metadata/global-metadata.dat" })
                Touch(file);
            // The folder names carry the versions the toolchain tests expect: 16.0 with an x64 bin
            // folder, SDK 10.0.19041.0, and Xcode12.4 holding MacOSX11.1.sdk.
            Mkdir("msvc/16.0/VC/bin/x64");
            Mkdir("winsdk/10.0.19041.0");
            Mkdir("xcode/Xcode12.4.app/SDKs/MacOSX11.1.sdk");
            Environment.SetEnvironmentVariable("BEE_MSVC_DIR", $"{m_Work}/msvc");
            Environment.SetEnvironmentVariable("BEE_WINDOWS10SDK_DIR", $"{m_Work}/winsdk");
            Environment.SetEnvironmentVariable("BEE_XCODE_DIR", $"{m_Work}/xcode");
        }

        public void Dispose()
        {
            foreach (var setting in Settings)
                Environment.SetEnvironmentVariable(setting, null);
            // Recursive delete, since the tree holds nested folders and files.
            Directory.Delete(m_Work, true);
        }

        void Touch(string file)
        {
            // Creates the parent folders first, because File.WriteAllText throws when the
            // directory does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName($"{m_Work}/{file}"));
            File.WriteAllText($"{m_Work}/{file}", "");
        }

        void Mkdir(string folder) => Directory.CreateDirectory($"{m_Work}/{folder}");

        /// <summary>
        /// Built anew on each read. The trailing underscore keeps the name apart from
        /// System.Environment, which the tests call directly.
        /// </summary>
        EnvironmentData Environment_ => new EnvironmentData
        {
            Il2cppDistributionDirectory = $"{m_Work}/il2cpp",
            DirectoryHoldingLinkerAndIL2CPP = $"{m_Work}/il2cpp/build",
            Il2cppInvocationString = "il2cpp",
            LinkerInvocationString = "UnityLinker"
        };

        /// <summary>
        /// Defaults to a Windows x64 Release request for an executable (IsNotWindowsDll is true).
        /// Among the assemblies, the .rsp entry is expected in AdditionalHashingFiles rather than
        /// Inputs.
        /// </summary>
        IL2CPPExeBuildProgramData Data(Mode mode, string platform = "Windows", string architecture = "x64") => new IL2CPPExeBuildProgramData
        {
            Mode = mode,
            EnvironmentData = Environment_,
            ConversionRequest = new ConversionRequest { Assembly = new[] { "Game.dll", "extra.rsp" }, Generatedcppdir = $"{m_Work}/cpp" },
            CompilationRequest = new CompilationRequest
            {
                Platform = platform, Architecture = architecture, Configuration = BuildConfiguration.Release,
                RelativeDataPath = "Data", IsNotWindowsDll = true, Outputpath = $"{m_Work}/player/Game.exe"
            },
            SettingsForConversionAndCompilation = new SettingsForConversionAndCompilation { Dotnetprofile = "unityaot" }
        };

        /// <summary>Sets the data up in a fresh backend and returns the arguments of each action whose annotation starts with the given text.</summary>
        static string[] ArgumentsOf(IL2CPPExeBuildProgramData data, string annotation)
        {
            // A new backend is installed first, so Single sees only the actions of this setup and
            // not ones left by an earlier call.
            Backend.Current = new Backend("artifacts");
            SetupBuild(data);
            return Backend.Current.Actions.Single(a => a.Annotation.StartsWith(annotation)).Arguments;
        }

        [Fact]
        public void OnlyConvert_AddsOneConverterActionWithTheOptionObjectsCommandLineAndAHashedTraceFile()
        {
            // The whole variable value arrives as one argument, "--extra one", placed after all
            // option-derived arguments.
            Environment.SetEnvironmentVariable("IL2CPP_ADDITIONAL_ARGS", "--extra one");
            var data = Data(Mode.OnlyConvert);
            data.ProfilerReport = true;

            // OnlyConvert returns no command line; its work is the single action it registers.
            Assert.Null(SetupBuild(data));

            var action = Assert.Single(Backend.Current.Actions);
            Assert.Equal(Constants.IL2CPPCodeGenAnnotation, action.Annotation);
            Assert.Equal("il2cpp", action.Executable);
            // DataFolder is unset here, and --data-folder comes out as the metadata folder under
            // generatedcppdir, which is also the second target.
            Assert.Equal(new[]
            {
                "--convert-to-cpp", "--assembly=Game.dll", "--assembly=extra.rsp", $"--generatedcppdir={m_Work}/cpp",
                $"--data-folder={m_Work}/cpp/metadata", "--dotnetprofile=unityaot", "--profiler-report",
                $"--profiler-output-file={action.OutputsAreCaptured}", "--extra one"
            }, action.Arguments);
            Assert.Equal(new NPath[] { $"{m_Work}/cpp", $"{m_Work}/cpp/metadata" }, action.Targets);
            Assert.Equal(new NPath[] { $"{m_Work}/il2cpp/build/il2cpp", "Game.dll" }, action.Inputs);
            Assert.Equal(new NPath[] { "extra.rsp" }, action.AdditionalHashingFiles);
            // The trace file sits in the artifacts folder, named il2cpp_conv_ plus four hex
            // digits.
            Assert.Matches("^artifacts/il2cpp_conv_[0-9a-f]{4}.traceevents$", action.OutputsAreCaptured.ToString());

            // The trace file is named after the generated C++ folder alone.
            SetupBuild(data);
            // The backend is not replaced here, so the second setup's action is at index 1 and the
            // third's at index 2. The same folder gives the same trace name, a different folder a
            // different one.
            Assert.Equal(action.OutputsAreCaptured, Backend.Current.Actions[1].OutputsAreCaptured);
            data.ConversionRequest.Generatedcppdir = $"{m_Work}/othercpp";
            SetupBuild(data);
            Assert.NotEqual(action.OutputsAreCaptured, Backend.Current.Actions[2].OutputsAreCaptured);
        }

        [Fact]
        public void ConvertAndCompileThroughOldBuildcode_AddsOneActionThatAlsoCompiles()
        {
            // In this mode one action carries both --convert-to-cpp and --compile-cpp. It targets
            // the player binary, hashes the player's folder, and captures no trace output.
            var arguments = ArgumentsOf(Data(Mode.ConvertAndCompileThroughOldBuildcode), Constants.IL2CPPCodeGenAndCompileAnnotation);

            Assert.Contains("--convert-to-cpp", arguments);
            Assert.Contains("--compile-cpp", arguments);
            Assert.Contains($"--outputpath={m_Work}/player/Game.exe", arguments);
            var single = Backend.Current.Actions.Single();
            Assert.Contains((NPath)$"{m_Work}/player/Game.exe", single.Targets);
            Assert.Contains((NPath)$"{m_Work}/player", single.AdditionalHashingFiles);
            Assert.Null(single.OutputsAreCaptured);
        }

        [Fact]
        public void OnlyCompileThroughNativeProgram_ReturnsTheCompileCommandLineAndAddsNoAction()
        {
            // Only the returned command line matters. It starts with --compile-cpp, carries
            // platform and configuration but nothing about conversion, and no action is
            // registered.
            var commandLine = SetupBuild(Data(Mode.OnlyCompileThroughNativeProgram));

            Assert.Equal("--compile-cpp", commandLine[0]);
            Assert.DoesNotContain("--convert-to-cpp", commandLine);
            Assert.DoesNotContain(commandLine, a => a.StartsWith("--generatedcppdir"));
            Assert.Contains("--platform=Windows", commandLine);
            Assert.Contains("--configuration=Release", commandLine);
            Assert.Empty(Backend.Current.Actions);
        }

        [Fact]
        public void SetupLink_AddsTheLinkerActionAndReturnsTheAssembliesInItsOutputFolder()
        {
            // The expected order puts the variable's --strip between --out and the call's own
            // --verbose.
            Environment.SetEnvironmentVariable("UNITYLINKER_ADDITIONAL_ARGS", "--strip");
            // Two files in the output folder, but only the .dll is expected in the returned
            // bundle.
            Touch("linked/Game.dll");
            Touch("linked/notes.txt");
            var buildLogic = new BuildLogic(Environment_, new PlatformBuildLogic[] { new WindowsDesktopBuildLogic(Environment_) });

            // SetupLink runs on the backend the constructor installed, which has no other actions,
            // so Assert.Single below sees only the linker action.
            var bundle = buildLogic.SetupLink(new LinkRequest { Out = $"{m_Work}/linked" }, new[] { "--verbose" });

            var action = Assert.Single(Backend.Current.Actions);
            Assert.Equal("UnityLinker", action.Annotation);
            Assert.Equal("UnityLinker", action.Executable);
            Assert.Equal(new[] { $"--out={m_Work}/linked", "--strip", "--verbose" }, action.Arguments);
            Assert.Equal(new NPath[] { $"{m_Work}/linked" }, action.Targets);
            Assert.Equal(new NPath[] { $"{m_Work}/il2cpp/build/il2cpp" }, action.Inputs);
            Assert.Equal(new NPath[] { $"{m_Work}/linked/Game.dll" }, bundle.Files);
        }

        [Fact]
        public void GeneratedCodeLinksExactlyOneRuntime_TheTinyOneOnlyForTheTinyProfileWithoutDebugger()
        {
            // One data object is changed between three setups: the default profile, then
            // UnityTiny, then UnityTiny with the debugger. Only the second links the tiny runtime;
            // the third goes back to the full runtime.
            var data = Data(Mode.ConvertAndCompileThroughNativeProgram);
            var big = ArgumentsOf(data, "Build Game");
            data.SettingsForConversionAndCompilation.Dotnetprofile = "UnityTiny";
            var tiny = ArgumentsOf(data, "Build Game");
            data.SettingsForConversionAndCompilation.EnableDebugger = true;
            var bigWithDebugger = ArgumentsOf(data, "Build Game");

            Assert.Contains("artifacts/il2cpp/il2cpp.lib", big);
            Assert.DoesNotContain("artifacts/tiny/tiny.lib", big);
            Assert.Contains("artifacts/tiny/tiny.lib", tiny);
            Assert.DoesNotContain("artifacts/il2cpp/il2cpp.lib", tiny);
            // The tiny build pairs Bulk.cpp with the precompiled header from libil2cpptiny instead
            // of libil2cpp.
            Assert.Contains($"Pch={m_Work}/il2cpp/libil2cpptiny/pch/pch-cpp.hpp:{m_Work}/cpp/Bulk.cpp", tiny);
            Assert.Contains("artifacts/il2cpp/il2cpp.lib", bigWithDebugger);
            // Backend.Current still holds the third setup, so this il2cpp build is the one with
            // the debugger enabled.
            Assert.Contains("artifacts/mono-debugger/mono-debugger.lib", Backend.Current.Actions.Single(a => a.Annotation.StartsWith("Build il2cpp")).Arguments);
            // The debugger setup also passes the port define with the value 0 to the player build.
            Assert.Contains("-DIL2CPP_DEBUGGER_PORT=0", bigWithDebugger);
        }

        [Fact]
        public void DeployMetadataFor_CopiesTheMetadataBesideTheBuiltBinaryUnlessItIsAlreadyThere()
        {
            // The metadata goes to Data, from RelativeDataPath, beside Game.exe. The player target
            // depends on exactly that copied file.
            SetupBuild(Data(Mode.ConvertAndCompileThroughNativeProgram));

            var copy = Backend.Current.Actions.Single(a => a.Annotation == "CopyFiles");
            Assert.Equal(new NPath[] { $"{m_Work}/player/Data/global-metadata.dat" }, copy.Targets);
            Assert.Equal(new NPath[] { $"{m_Work}/cpp/metadata/global-metadata.dat" }, copy.Inputs);
            var (target, dependsOn) = Assert.Single(Backend.Current.Dependencies);
            Assert.Equal((NPath)$"{m_Work}/player/Game.exe", target);
            Assert.Equal(copy.Targets, dependsOn);

            // A player in the current folder gets its data folder there too.
            var inCurrentFolder = Data(Mode.ConvertAndCompileThroughNativeProgram);
            inCurrentFolder.CompilationRequest.Outputpath = "Game.exe";
            Backend.Current = new Backend("artifacts");
            SetupBuild(inCurrentFolder);
            Assert.Equal(new NPath[] { "Data/global-metadata.dat" }, Backend.Current.Actions.Single(a => a.Annotation == "CopyFiles").Targets);

            // DataFolder already points at the player's data folder and the metadata file exists
            // there, so neither a copy action nor a dependency is expected.
            Backend.Current = new Backend("artifacts");
            var data = Data(Mode.ConvertAndCompileThroughNativeProgram);
            data.ConversionRequest.DataFolder = $"{m_Work}/player/Data";
            Touch("player/Data/global-metadata.dat");
            SetupBuild(data);
            Assert.DoesNotContain(Backend.Current.Actions, a => a.Annotation == "CopyFiles");
            Assert.Empty(Backend.Current.Dependencies);
        }

        [Fact]
        public void WindowsDesktop_LinksTheDllMainHelperAndSetsTheEntryPointOnlyForExecutables()
        {
            // Two C files and a README go under zlib. Only the two .c files, sorted with contrib
            // first, are expected among the zlib build arguments.
            Touch("il2cpp/external/zlib/inflate.c");
            Touch("il2cpp/external/zlib/contrib/crc32.c");
            Touch("il2cpp/external/zlib/README");
            var data = Data(Mode.ConvertAndCompileThroughNativeProgram);
            var executable = ArgumentsOf(data, "Build Game");
            var runtime = Backend.Current.Actions.Single(a => a.Annotation.StartsWith("Build il2cpp")).Arguments;
            var zlib = Backend.Current.Actions.Single(a => a.Annotation.StartsWith("Build zlib")).Arguments;
            // Without the CRT, the entry point changes from wWinMainCRTStartup to wWinMain.
            data.CompilationRequest.DontLinkCrt = true;
            var withoutCrt = ArgumentsOf(data, "Build Game");
            // As a DLL, the runtime drops the Lackey library and the in-executable define, and the
            // player gains /SUBSYSTEM:Windows and loses every /ENTRY. A nonzero time slice adds
            // the write-barrier define and passes 5 through as the slice.
            data.CompilationRequest.IsNotWindowsDll = false;
            data.CompilationRequest.IncrementalGCTimeSlice = 5;
            var dll = ArgumentsOf(data, "Build Game");
            var dllRuntime = Backend.Current.Actions.Single(a => a.Annotation.StartsWith("Build il2cpp")).Arguments;

            Assert.Contains($"{m_Work}/il2cpp/libil2cpp/os/Thread.cpp", runtime);
            Assert.Contains("-DLIBIL2CPP_IS_IN_EXECUTABLE=1", runtime);
            // 19041 is the third part of the SDK folder name 10.0.19041.0 made by the constructor.
            Assert.Contains("-DWINDOWS_SDK_BUILD_VERSION=19041", runtime);
            Assert.Contains("kernel32.lib", runtime);
            Assert.Contains("Dbghelp.lib", runtime);
            Assert.Contains("artifacts/Libil2cppLackey/Libil2cppLackey.lib", runtime);
            Assert.Contains($"{m_Work}/il2cpp/build/baselib/release_windows_x64/baselib.dll.lib", runtime);
            // The player links the runtime's static library and, once each, what that library needs.
            foreach (var library in new[] { "artifacts/il2cpp/il2cpp.lib", "artifacts/bdwgc/bdwgc.lib", "artifacts/zlib/zlib.lib", "kernel32.lib",
                         $"{m_Work}/il2cpp/build/baselib/release_windows_x64/baselib.dll.lib" })
                Assert.Single(executable, library);
            Assert.Equal(new[] { $"{m_Work}/il2cpp/external/zlib/contrib/crc32.c", $"{m_Work}/il2cpp/external/zlib/inflate.c" }, zlib.Where(a => a.Contains("/external/")));
            Assert.Contains("/ENTRY:wWinMainCRTStartup", executable);
            Assert.DoesNotContain("/SUBSYSTEM:Windows", executable);
            Assert.Contains("/ENTRY:wWinMain", withoutCrt);
            Assert.DoesNotContain("artifacts/Libil2cppLackey/Libil2cppLackey.lib", dllRuntime);
            Assert.DoesNotContain("-DLIBIL2CPP_IS_IN_EXECUTABLE=1", dllRuntime);
            Assert.Contains("/SUBSYSTEM:Windows", dll);
            Assert.DoesNotContain(dll, a => a.StartsWith("/ENTRY"));
            // Mac framework flags and the overflow setting of the Mac sanitizer builds must not
            // reach the Windows runtime.
            Assert.DoesNotContain(runtime, a => a.Contains("framework") || a.StartsWith("StrictOverflow"));
            // Incremental collection needs write barriers.
            Assert.DoesNotContain("-DIL2CPP_ENABLE_WRITE_BARRIERS=1", runtime);
            Assert.Contains("-DIL2CPP_ENABLE_WRITE_BARRIERS=1", dllRuntime);
            Assert.Contains("-DIL2CPP_INCREMENTAL_TIME_SLICE=5", dll);
            // Only one generated C++ file exists here, so there is exactly one precompiled-header
            // pairing.
            Assert.Single(executable, a => a.StartsWith("Pch="));
        }

        [Fact]
        public void MacOSX_AddsFrameworksAndTheSanitizerAndWarningSettingsOfTheConfiguration()
        {
            // Adding Icalls.c gives the player one generated C file and one C++ file.
            Touch("cpp/Icalls.c");
            // OSX with arm64 selects the Mac logic. The three setups on one data object vary only
            // the configuration and the warnings-as-errors flag.
            var data = Data(Mode.ConvertAndCompileThroughNativeProgram, "OSX", "arm64");
            data.CompilationRequest.Configuration = BuildConfiguration.Asan;
            data.CompilationRequest.TreatWarningsAsErrors = true;
            var asan = ArgumentsOf(data, "Build il2cpp");
            data.CompilationRequest.Configuration = BuildConfiguration.Ubsan;
            data.CompilationRequest.TreatWarningsAsErrors = false;
            // Ubsan with warnings not treated as errors is expected to produce no Warning=
            // entries, while Asan with the flag set gives per-warning levels.
            var ubsan = ArgumentsOf(data, "Build il2cpp");
            data.CompilationRequest.Configuration = BuildConfiguration.Debug;
            var debug = ArgumentsOf(data, "Build il2cpp");
            // Backend.Current holds the Debug setup, so the player arguments come from that build.
            var player = Backend.Current.Actions.Single(a => a.Annotation.StartsWith("Build Game")).Arguments;

            Assert.Contains("-framework Foundation", asan);
            Assert.Contains("-framework Foundation", player);
            // The sysroot is the SDK folder inside the Xcode app made by the constructor.
            Assert.Contains($"-isysroot {m_Work}/xcode/Xcode12.4.app/SDKs/MacOSX11.1.sdk", player);
            // Each generated file gets one precompiled header, the C one for C files.
            Assert.Equal(new[] { $"Pch={m_Work}/il2cpp/libil2cpp/pch/pch-c.h:{m_Work}/cpp/Icalls.c", $"Pch={m_Work}/il2cpp/libil2cpp/pch/pch-cpp.hpp:{m_Work}/cpp/Bulk.cpp" },
                player.Where(a => a.StartsWith("Pch=")).OrderBy(a => a));
            Assert.Contains($"{m_Work}/il2cpp/libil2cpp/os/OSX/TimeZoneInfo.mm", asan);
            Assert.Contains("StrictOverflow=Disabled", asan);
            Assert.Contains("StrictAliasing=Disabled", asan);
            Assert.Contains("Sanitizer=Address", asan);
            Assert.Contains("-DIL2CPP_SANITIZE_ADDRESS=1", asan);
            Assert.Contains("SanitizerAbortOnFirstError=True", asan);
            Assert.Contains("Warning=trigraphs:Silent", asan);
            Assert.Contains("Warning=switch:Explicit", asan);
            Assert.Contains("Sanitizer=UndefinedSanitizer", ubsan);
            Assert.Contains("-fno-sanitize=vptr", ubsan);
            Assert.DoesNotContain(ubsan, a => a.StartsWith("Warning="));
            Assert.DoesNotContain(debug, a => a.StartsWith("Sanitizer"));
            // Windows library names and the Unicode define must not reach the Mac runtime.
            Assert.DoesNotContain(asan, a => a.EndsWith(".lib") || a == "Unicode");
        }

        [Fact]
        public void WindowsToolchain_IsFoundForAGoodVisualStudioAndSdk_ElseTheMessageListsWhatWasFound()
        {
            var logic = new WindowsDesktopBuildLogic(Environment_);
            // A 17.0 folder without VC/bin does not stop 16.0 from being chosen for x64. Its SDK
            // build number is read from the Windows SDK folder name.
            Mkdir("msvc/17.0");
            var toolChain = Assert.IsType<WindowsToolchain>(logic.UserAvailableToolchainFor(Architecture.x64));
            Assert.Equal(new Version(16, 0), toolChain.Sdk.Version);
            Assert.Equal(19041, ((VisualStudioSdk)toolChain.Sdk).SdkBuildVersion);

            // A 12.0 install is added, the Windows SDK folder removed, and ARM64 requested. The
            // message must list each install with its reason: 17.0 lacks C++ tools, 16.0 lacks
            // ARM64, 12.0 is below 2015. It also reports the missing SDK.
            Mkdir("msvc/12.0/VC/bin/x64");
            Directory.Delete($"{m_Work}/winsdk/10.0.19041.0");
            var message = Assert.Throws<ToolchainNotFoundException>(() => logic.UserAvailableToolchainFor(Architecture.Arm64)).Message;
            Assert.Contains("Unable to detect any compatible Visual Studio installation!", message);
            Assert.Contains(" * Found Visual Studio 2022 (17.0) installation without C++ tool components", message);
            Assert.Contains(" * Found Visual Studio 2019 (16.0) installation without support for architecture ARM64", message);
            Assert.Contains(" * Found Visual Studio 12.0 (12.0) installation which doesn't match the minimum requirement of Visual Studio 2015", message);
            Assert.Contains("Windows 10 SDK is not installed.", message);

            // With BEE_MSVC_DIR cleared, even x64 fails, with a message saying the toolchain is
            // not supported on this platform.
            Environment.SetEnvironmentVariable("BEE_MSVC_DIR", null);
            Assert.Contains("not supported on this platform", Assert.Throws<ToolchainNotFoundException>(() => logic.UserAvailableToolchainFor(Architecture.x64)).Message);
        }

        [Fact]
        public void MacToolchain_IsFoundForAGoodXcodeAndSdk_ElseTheMessageListsWhatWasFound()
        {
            var logic = new MacOSXBuildLogic(Environment_);
            // The constructor's Xcode12.4 with MacOSX11.1.sdk yields an arm64 toolchain using SDK
            // 11.1.
            var toolChain = Assert.IsType<MacToolchain>(logic.UserAvailableToolchainFor(Architecture.Arm64));
            Assert.Equal(new Version(11, 1), toolChain.Sdk.Version);

            // An SDK outside Xcode is used when the one inside is too old.
            Directory.Move($"{m_Work}/xcode/Xcode12.4.app/SDKs/MacOSX11.1.sdk", $"{m_Work}/xcode/Xcode12.4.app/SDKs/MacOSX10.15.sdk");
            // After the rename, the 11.3 folder under xcode/SDKs, outside the app, is the SDK
            // chosen for arm64.
            Mkdir("xcode/SDKs/MacOSX11.3.sdk");
            Assert.Equal(new Version(11, 3), logic.UserAvailableToolchainFor(Architecture.Arm64).Sdk.Version);

            Directory.Delete($"{m_Work}/xcode/SDKs/MacOSX11.3.sdk");
            // With only the 10.15 SDK left, arm64 fails with the Apple Silicon requirements and
            // the missing-SDK line.
            var sdkMessage = Assert.Throws<ToolchainNotFoundException>(() => logic.UserAvailableToolchainFor(Architecture.Arm64)).Message;
            Assert.StartsWith("IL2CPP C++ code builder is unable to build C++ code. In order to build C++ code for Mac", sdkMessage);
            Assert.Contains("Building for Apple Silicon requires Xcode 12.2 and Mac 11.0 SDK.", sdkMessage);
            Assert.Contains("Unable to detect any compatible MacOSX SDK!", sdkMessage);

            // Renaming the app to Xcode11.0 puts it below the 12.2 minimum for arm64, yet x64
            // still gets a Mac toolchain.
            Directory.Move($"{m_Work}/xcode/Xcode12.4.app", $"{m_Work}/xcode/Xcode11.0.app");
            var xcodeMessage = Assert.Throws<ToolchainNotFoundException>(() => logic.UserAvailableToolchainFor(Architecture.Arm64)).Message;
            Assert.Contains(" * Found Xcode 11.0 installation which doesn't match the minimum requirement of 12.2", xcodeMessage);
            Assert.IsType<MacToolchain>(logic.UserAvailableToolchainFor(Architecture.x64));
        }
    }
}
