/*
 * Builds a build graph for converting managed assemblies to C++ and compiling the result into
 * native programs. The constructor first creates the shared native libraries: the Boehm collector,
 * zlib, xxHash, the debugger runtime and the big and tiny runtime libraries. It wires their
 * defines and lets every platform object adjust them. The public setup methods then each add one
 * backend action that runs the linker or the converter with a command line built from option
 * objects. NativeProgramsForConversionResults wraps the generated C++ in a native program that
 * links the matching runtime statically. DeployMetadataFor then copies the metadata files next to
 * the built binary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NiceIO;
using Unity.Api.Attributes;
using Unity.IL2CPP.Api;
using Unity.Linker.Api;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.Tools;

namespace Unity.IL2CPP.Bee.BuildLogic
{
    /// <summary>
    /// Holds the shared runtime programs and the platform hooks, so the same library objects are
    /// linked into every generated-code program built through one instance.
    /// </summary>
    public sealed class
        BuildLogic
    {
        /// <summary>
        /// Pairs the native program built from generated C++ with the metadata bundle that
        /// DeployMetadataFor later copies beside the built binary.
        /// </summary>
        public class ConversionResultNativeProgram
        {
            public NativeProgram GeneratedCode { get; internal set; }
            public FilesBundle MetadataFiles { get; internal set; }
        }
        
        /// <summary>
        /// Root of the distributed sources; the runtime, collector, baselib, zlib and xxHash paths
        /// below are all resolved under it.
        /// </summary>
        private NPath Il2CppDistributionDirectory =>
            EnvironmentData.Il2cppDistributionDirectory;

        private EnvironmentData EnvironmentData { get; }
        
        /// <summary>
        /// Every method that configures a program hands it to each of these in array order, so
        /// platform changes are applied after the common settings.
        /// </summary>
        private PlatformBuildLogic[] PlatformBuildLogics { get; }
        /// <summary>
        /// Filled once in the constructor and read again by NativeProgramsForConversionResults to
        /// pick the big or tiny runtime library.
        /// </summary>
        private ReusableNativePrograms ReusableNativePrograms{ get; }

        public BuildLogic(EnvironmentData environmentData, PlatformBuildLogic[] platformBuildLogics)
        {
            EnvironmentData = environmentData;
            PlatformBuildLogics = platformBuildLogics;
            // The debugger libraries must exist before the big runtime is created, because that
            // runtime takes the debugger program as a library argument.
            var monoBuildLogic = new MonoBuildLogic(Il2CppDistributionDirectory);

            // Collector, zlib, xxHash and eglib have no dependencies, so they are created
            // together; the programs built from them are assigned in the steps below.
            ReusableNativePrograms = new ReusableNativePrograms
            {
                BoehmGC = CreateBoehmNativeProgram(),
                ZLib = new NativeProgram("zlib")
                {
                    Sources = { Il2CppDistributionDirectory.Combine("external/zlib") },
                    NonLumpableFiles = {Il2CppDistributionDirectory.Combine("external/zlib")}
                },
                XXHash = new NativeProgram("xxhash") { 
                    Sources = {Il2CppDistributionDirectory.Combine("external/xxHash")},
                    PublicIncludeDirectories = {Il2CppDistributionDirectory.Combine("external/xxHash")}
                },
                MonoEgLibRuntimeDebugger = monoBuildLogic.CreateEgLibProgram()
            };
            // Created after the initializer because it needs the finished BoehmGC and eglib
            // programs as static libraries.
            ReusableNativePrograms.MonoRuntimeDebugger = monoBuildLogic.CreateRuntimeDebuggerProgram(
                new NativeProgramAsLibrary(ReusableNativePrograms.BoehmGC){BuildMode=NativeProgramLibraryBuildMode.Static},
                new NativeProgramAsLibrary(ReusableNativePrograms.MonoEgLibRuntimeDebugger){BuildMode=NativeProgramLibraryBuildMode.Static}
                );              
            //we need these programs much earlier than when we 'configure' the programs, so we just create them all here. toolchain settings are still being set of course.
            ReusableNativePrograms.TinyLibIL2CPP = CreateTinyIl2CppNativeProgram(

 
                new NativeProgramAsLibrary(ReusableNativePrograms.BoehmGC)
                    { BuildMode = NativeProgramLibraryBuildMode.Static },
                new NativeProgramAsLibrary(ReusableNativePrograms.XXHash)
                    { BuildMode = NativeProgramLibraryBuildMode.Static }
                );

            // Created last, since it links the collector, xxHash, zlib and the debugger runtime
            // built above.
            ReusableNativePrograms.BigLibIL2CPP = CreateBigIl2CppNativeProgram(
                new NativeProgramAsLibrary(ReusableNativePrograms.BoehmGC)
                    { BuildMode = NativeProgramLibraryBuildMode.Static },
                new NativeProgramAsLibrary(ReusableNativePrograms.XXHash)
                    { BuildMode = NativeProgramLibraryBuildMode.Static },
                new NativeProgramAsLibrary(ReusableNativePrograms.ZLib)
                    { BuildMode = NativeProgramLibraryBuildMode.Static },
                new NativeProgramAsLibrary(ReusableNativePrograms.MonoRuntimeDebugger)
                    { BuildMode = NativeProgramLibraryBuildMode.Static }
                );                        

            // Only the collector and the two runtime libraries get these write-barrier and
            // time-slice defines; as public defines they also reach programs that link these
            // libraries.
            foreach (var program in new[]
            {
                ReusableNativePrograms.BoehmGC,
                ReusableNativePrograms.BigLibIL2CPP,
                ReusableNativePrograms.TinyLibIL2CPP
            })
            {
                program.PublicDefines.Add(compilationRequest =>
                        compilationRequest.SettingsForConversionAndCompilation.WriteBarrierValidation,
                    "IL2CPP_ENABLE_STRICT_WRITE_BARRIERS=1", "IL2CPP_ENABLE_WRITE_BARRIER_VALIDATION=1");

                program.PublicDefines.Add(npc => npc.SettingsForConversionAndCompilation.WriteBarrierValidation || npc.CompilationSettings.IncrementalGCTimeSlice != 0,
                    "IL2CPP_ENABLE_WRITE_BARRIERS=1");

                // The define appears only when the time slice is nonzero; a slice of 5 gives
                // IL2CPP_INCREMENTAL_TIME_SLICE=5, and 0 adds nothing.
                program.PublicDefines.Add(config => config.CompilationSettings.IncrementalGCTimeSlice != 0,
                    compilationRequest => new[]
                        {$"IL2CPP_INCREMENTAL_TIME_SLICE={compilationRequest.CompilationSettings.IncrementalGCTimeSlice}"});
            }

            // Generated-code programs are not in this set; NativeProgramsForConversionResults
            // applies the same settings to them itself.
            foreach (var program in ReusableNativePrograms.All)
                ApplySettingsValidForAllPrograms(program);

            // Platforms run after the common setup, so their changes to the reusable programs are
            // added on top of the defines above.
            foreach (var platformBuildLogic in PlatformBuildLogics)
            {
                platformBuildLogic.ConfigureReusableNativePrograms(ReusableNativePrograms);
                platformBuildLogic.SetupBaseLib?.Invoke(ReusableNativePrograms.BigLibIL2CPP);
                platformBuildLogic.SetupBaseLib?.Invoke(ReusableNativePrograms.TinyLibIL2CPP);
            }
        }


        /// <summary>
        /// Sets the optimization level from each build configuration, then lets every platform add
        /// its own settings to the same program.
        /// </summary>
        void ApplySettingsValidForAllPrograms(NativeProgram program)
        {
            program.CompilerSettings().Add((config,compiler) => compiler.WithOptimizationLevel(OptimizationLevelFor(config.CompilationSettings)));
            foreach (var platformBuildLogic in PlatformBuildLogics)
                platformBuildLogic.ApplySettingsValidForAllPrograms(program);
        }

        /// <summary>
        /// Maps Debug to None, Release and ReleasePlus to Speed, and ReleaseSize to Size; any other
        /// configuration value falls back to None.
        /// </summary>
        internal static OptimizationLevel OptimizationLevelFor(CompilationSettings settings)
        {
            switch (settings.Configuration)
            {
                case BuildConfiguration.Debug:
                    return OptimizationLevel.None;
                case BuildConfiguration.Release:
                case BuildConfiguration.ReleasePlus:
                    return OptimizationLevel.Speed;
                case BuildConfiguration.ReleaseSize:
                    return OptimizationLevel.Size;
                default:
                    return OptimizationLevel.None;
            }
        }

        NPath BigLibIl2CppDir => $"{Il2CppDistributionDirectory}/libil2cpp";
        NPath TinyLibIl2CppDir => $"{Il2CppDistributionDirectory}/libil2cpptiny";
        NPath BdwgcDirectory => $"{Il2CppDistributionDirectory}/external/bdwgc";
        NPath DirectoryHoldingLinkerAndIL2CPP => EnvironmentData.DirectoryHoldingLinkerAndIL2CPP;
        /// <summary>
        /// Extension lists for the recursive source globs; the Objective-C list is used only when
        /// the toolchain platform is MacOSXPlatform.
        /// </summary>
        private static readonly string[] C_CPP = {"c", "cpp"};
        private static readonly string[] M_MM = {"m", "mm"};

        /// <summary>
        /// True only when the debugger is enabled and not also switched off, so DebuggerOff
        /// overrides EnableDebugger for the debugger define.
        /// </summary>
        static Func<CompilationRequestConfiguration, bool>
            IfEnableDebugger { get; } = (compilationRequest => compilationRequest.SettingsForConversionAndCompilation.EnableDebugger && !compilationRequest.SettingsForConversionAndCompilation.DebuggerOff);

        static Func<CompilationRequestConfiguration, bool> IfTinyProfile { get; } =
            npc => npc.SettingsForConversionAndCompilation.Dotnetprofile == "UnityTiny";

        /// <summary>
        /// The tiny runtime is chosen only for the UnityTiny profile with no active debugger; a
        /// UnityTiny request with the debugger enabled falls back to the big runtime.
        /// </summary>
        public static Func<CompilationRequestConfiguration, bool> IfTinyLibIl2Cpp { get; } =
            (compilationRequest =>
                IfTinyProfile(compilationRequest) && !IfEnableDebugger(compilationRequest));

        /// <summary>
        /// The exact complement of IfTinyLibIl2Cpp, so every request links exactly one of the two
        /// runtimes.
        /// </summary>
        public static Func<CompilationRequestConfiguration, bool> IfBigLibIl2Cpp { get; } = (compilationRequest => !IfTinyLibIl2Cpp(compilationRequest));

        /// <summary>
        /// Unlike IfEnableDebugger this ignores DebuggerOff: with EnableDebugger and DebuggerOff
        /// both true, the debugger library is still linked, but neither IL2CPP_MONO_DEBUGGER nor
        /// IL2CPP_MONO_DEBUGGER_DISABLED is defined.
        /// </summary>
        static Func<CompilationRequestConfiguration, bool> IfNotCompileDebugger { get; } =
            npc => !IfCompileDebugger(npc);

        static Func<CompilationRequestConfiguration, bool> IfCompileDebugger { get; } =
            (npc => npc.SettingsForConversionAndCompilation.EnableDebugger);

        static Func<CompilationRequestConfiguration, bool> IfDevelopmentMode { get; } = (config => config.SettingsForConversionAndCompilation.DevelopmentMode);

        /// <summary>
        /// Compiles only two collector source files with a fixed set of collector defines; extra
        /// defines are added per request for the tiny runtime and development mode.
        /// </summary>
        NativeProgram CreateBoehmNativeProgram()
        {
            var program = new NativeProgram("bdwgc")
            {
                Sources =
                {
                    BdwgcDirectory.Combine("extra/gc.c"),
                    BdwgcDirectory.Combine("extra/krait_signal_handler.c")
                },
                IncludeDirectories =
                {
                    $"{BdwgcDirectory}/libatomic_ops/src"
                },
                PublicIncludeDirectories =
                {
                    $"{BdwgcDirectory}/include"
                },

                Defines =
                {
                    "HAVE_BOEHM_GC",
                    "DEFAULT_GC_NAME=\"BDWGC\"",
                    "ALL_INTERIOR_POINTERS=1",
                    "GC_GCJ_SUPPORT=1",
                    "JAVA_FINALIZATION=1",
                    "NO_EXECUTE_PERMISSION=1",
                    "GC_NO_THREADS_DISCOVERY=1",
                    "IGNORE_DYNAMIC_LOADING=1",
                    "GC_DONT_REGISTER_MAIN_STATIC_DATA=1",
                    "GC_VERSION_MAJOR=7",
                    "GC_VERSION_MINOR=7",
                    "GC_VERSION_MICRO=0",
                    "GC_THREADS=1",
                    "USE_MMAP=1",
                    "USE_MUNMAP=1",
                    
                    {IfTinyLibIl2Cpp, new[] { "DONT_USE_ATEXIT=1", "NO_GETENV=1"}},
                    {IfDevelopmentMode, "IL2CPP_DEVELOPMENT=1" }
                },
                PublicDefines =
                {
                    "GC_NOT_DLL"
                }
            };

            // Exceptions and RTTI follow the big runtime's choice, so a tiny build compiles the
            // collector with exceptions off like the tiny runtime itself.
            program.Exceptions.Add(IfBigLibIl2Cpp);
            program.RTTI.Add(npc =>
                IfBigLibIl2Cpp(npc) && npc.ToolChain.EnablingExceptionsRequiresRTTI);

            // Warnings become errors only when the request's compilation settings ask for it; the
            // same rule is repeated for every program below.
            program.CompilerSettings().Add(s => s.CompilationSettings.TreatWarningsAsErrors,
                c => c.WithWarningsAsErrors());

            return program;
        }

        /// <summary>
        /// Adds one action that only converts to C++, without compiling. The returned result
        /// describes the request's output folders.
        /// </summary>
        public ConversionResult SetupConversion(ConversionRequest conversionRequest, SettingsForConversionAndCompilation settingsForConversionAndCompilation, bool outputProfilerData, string[] additionalArgs = null)
        {            
            // Mutates the caller's request: an empty data folder defaults to a metadata subfolder,
            // e.g. Generatedcppdir "out/cpp" becomes "out/cpp/metadata".
            if (string.IsNullOrEmpty(conversionRequest.DataFolder))
                conversionRequest.DataFolder = conversionRequest.Generatedcppdir + "/metadata";
            
            var commandLineArguments = new Il2CppCommandLineArguments
            {
                ConversionRequest = conversionRequest,
                CompileCpp = false,
                ConvertToCpp = true,
                ProfilerReport = outputProfilerData,
                ProfilerOutputFile = outputProfilerData ? ProfilerOutputFileFor(conversionRequest) : null,
                SettingsForConversionAndCompilation = settingsForConversionAndCompilation
            };

            // Argument order is the option-object arguments, then the IL2CPP_ADDITIONAL_ARGS value
            // as one element, then the caller's extra arguments.
            var commandLine = ToCommandLine(commandLineArguments).Concat(additionalArgs ?? System.Array.Empty<string>());

            var inputs = InputFilesFrom(commandLineArguments.ConversionRequest, commandLineArguments.SettingsForConversionAndCompilation).ToArray();

            // Outputs and extra hashed files both come from attributes on the request and settings
            // objects, so only those attributes decide what the action declares.
            var (targets,additionalFilesAPIInvocationReads) = ObjectsAsAPI.ExtractTargetsFromAttributesIn(commandLineArguments.ConversionRequest, commandLineArguments.SettingsForConversionAndCompilation);


            // Unwritten outputs are allowed, so the action may declare more targets than a given
            // run writes; the profiler trace is passed as captured output only when profiling.
            Backend.Current.AddAction(
                Constants.IL2CPPCodeGenAnnotation,
                targets,
                inputs,
                EnvironmentData.Il2cppInvocationString,
                commandLine.ToArray(),
                useresponsefile: true,
                additionalHashingFiles: additionalFilesAPIInvocationReads,
                allowUnwrittenOutputFiles: true,
                outputsAreCaptured:outputProfilerData ? commandLineArguments.ProfilerOutputFile : null);

            return ConversionResult.ConversionResultReadFromDisk(conversionRequest);
        }

        /// <summary>
        /// Names the trace file after a hash of the generated C++ directory, so repeated runs into
        /// the same directory reuse one name and different directories normally get different
        /// names.
        /// </summary>
        static string ProfilerOutputFileFor(ConversionRequest conversionRequest)
        {
            var conversionInputHash = new KnuthHash();
            conversionInputHash.Add(conversionRequest.Generatedcppdir);

            return $"{Backend.Current.ArtifactsPath}/il2cpp_conv_{conversionInputHash.GetStringValue(4)}.traceevents";
        }

        /// <summary>
        /// Builds a compile-only command line with no conversion request, for callers that run the
        /// converter's compile step on their own.
        /// </summary>
        public string[] IL2CPPCompileCppCommandLineFor(CompilationRequest compilationRequest, SettingsForConversionAndCompilation sharedSettings) =>
            ToCommandLine(new Il2CppCommandLineArguments
            {
                ConvertToCpp = false,
                CompileCpp = true,
                CompilationRequest = compilationRequest,
                SettingsForConversionAndCompilation = sharedSettings
            }).ToArray();
        
        /// <summary>
        /// Converts and compiles in a single action; the compilation request adds its own attribute
        /// inputs and targets to the conversion ones.
        /// </summary>
        public NPath SetupConversionAndOldCompilation(ConversionRequest conversionRequest, CompilationRequest compilationRequest, SettingsForConversionAndCompilation settingsForConversionAndCompilation, bool outputProfilerData)
        {
            if (string.IsNullOrEmpty(conversionRequest.DataFolder))
                conversionRequest.DataFolder = conversionRequest.Generatedcppdir + "/metadata";

            var commandLineArguments = new Il2CppCommandLineArguments
            {
                ConversionRequest = conversionRequest,
                CompilationRequest = compilationRequest,
                CompileCpp = true,
                ConvertToCpp = true,
                ProfilerReport = outputProfilerData,
                ProfilerOutputFile = outputProfilerData? ProfilerOutputFileFor(conversionRequest) : null,
                SettingsForConversionAndCompilation = settingsForConversionAndCompilation
            };

            var commandLine = ToCommandLine(commandLineArguments);

            var inputs = InputFilesFrom(commandLineArguments.ConversionRequest, commandLineArguments.SettingsForConversionAndCompilation, commandLineArguments.CompilationRequest)
                .ToArray();

            var (targets,additionalFilesAPIInvocationReads) = ObjectsAsAPI.ExtractTargetsFromAttributesIn(
                conversionRequest,
                settingsForConversionAndCompilation,
                compilationRequest);

            // The compile output's parent directory joins the hashed files; for Outputpath
            // "build/game.exe" that adds "build".
            var additionalTargets = additionalFilesAPIInvocationReads.Concat(new[] { new NPath(compilationRequest.Outputpath).Parent });

            Backend.Current.AddAction(
                Constants.IL2CPPCodeGenAndCompileAnnotation,
                targets,
                inputs,
                EnvironmentData.Il2cppInvocationString,
                commandLine.ToArray(),
                useresponsefile: true,                
                additionalHashingFiles: additionalTargets.ToArray(),
                allowUnwrittenOutputFiles: true,
                outputsAreCaptured:outputProfilerData ? commandLineArguments.ProfilerOutputFile : null
            );            

            // Returns the first declared target; with no targets it falls back to the first
            // attribute-read file, or else to the output's parent directory.
            return targets.FirstOrDefault() ?? additionalTargets.First();
        }

        /// <summary>
        /// Extra linker arguments from UNITYLINKER_ADDITIONAL_ARGS are appended as one element,
        /// before any arguments passed in by the caller.
        /// </summary>
        IEnumerable<string> LinkerArgsFor(LinkRequest linker, string[] additionalArgsCmdLine = null)
        {
            var additionalArgs = Environment.GetEnvironmentVariable("UNITYLINKER_ADDITIONAL_ARGS");
            var commandLine = OptionObjectsGraph.ToCommandLine(linker);
            if (!string.IsNullOrWhiteSpace(additionalArgs))
                commandLine = commandLine.Append(additionalArgs);
            return commandLine.Concat(additionalArgsCmdLine ?? System.Array.Empty<string>());
        }
        /// <summary>
        /// Every file in the tool directory counts as an input, so any change to the linker or
        /// converter binaries reruns the action.
        /// </summary>
        IEnumerable<NPath> LinkerInputFilesFor(LinkRequest linker)
        {
            foreach (var file in DirectoryHoldingLinkerAndIL2CPP.Files())
                yield return file;
            foreach (var file in ObjectsAsAPI.ExtractInputFilesFromAttributesIn(linker))
                yield return file;
        }

        /// <summary>
        /// Adds the linker action and returns a bundle of the dll, exe, winmd and pdb files found
        /// in the linker's output folder.
        /// </summary>
        public FilesBundle SetupLink(LinkRequest linkRequest, string[] additionalArgs = null)
        {
            var commandLine = LinkerArgsFor(linkRequest, additionalArgs);
            var linkerInputFiles = LinkerInputFilesFor(linkRequest);
            var targets = ObjectsAsAPI.ExtractTargetsFromAttributesIn(linkRequest);

            Backend.Current.AddAction(
                "UnityLinker",
                targets.Item1,
                linkerInputFiles.ToArray(),
                EnvironmentData.LinkerInvocationString,
                commandLine.ToArray(),
                useresponsefile: true,
                additionalHashingFiles: targets.Item2,
                allowUnwrittenOutputFiles: true
            );

            // The bundle is read at the link request's Out path, so the linker must write its
            // assemblies there for later steps to see them.
            return FilesBundle.ReadFromDisk(linkRequest.Out, new[] { "dll", "exe", "winmd", "pdb" });
        }

        /// <summary>
        /// Environment arguments are appended as a single element after the option-object
        /// arguments, and only when the variable is not blank.
        /// </summary>
        IEnumerable<string> ToCommandLine(Il2CppCommandLineArguments commandLineArguments)
        {
            var additionalArgs = Environment.GetEnvironmentVariable("IL2CPP_ADDITIONAL_ARGS");
            var commandLine = OptionObjectsGraph.ToCommandLine(commandLineArguments).ToArray();
            return string.IsNullOrWhiteSpace(additionalArgs)? commandLine : commandLine.Append(additionalArgs);
        }

        /// <summary>
        /// Response files are filtered out of the attribute-derived inputs, while the whole tool
        /// directory is always included.
        /// </summary>
        IEnumerable<NPath> InputFilesFrom(ConversionRequest conversionRequest,
            SettingsForConversionAndCompilation settingsForConversionAndCompilation, CompilationRequest compilationRequest = null)
        {
            foreach (var file in DirectoryHoldingLinkerAndIL2CPP.Files())  
                yield return file;

            foreach (var file in
                ObjectsAsAPI
                    .ExtractInputFilesFromAttributesIn(conversionRequest, settingsForConversionAndCompilation, compilationRequest)
                    .Where(f => !f.HasExtension(".rsp")))
                yield return file;
        }
        
        /// <summary>
        /// Builds the full runtime with exceptions always on and RTTI only where the toolchain
        /// requires it for exceptions; the collector, zlib and, when the debugger is compiled, the
        /// debugger runtime link privately.
        /// </summary>
        NativeProgram CreateBigIl2CppNativeProgram(ILibrary boehmGc, ILibrary xxHash, ILibrary zLib, ILibrary monoRuntimeDebugger)
        {
            var program = new NativeProgram("il2cpp");

            program.Exceptions.Add(true);
            program.RTTI.Add(configuration => configuration.ToolChain.EnablingExceptionsRequiresRTTI);

            // xxHash is re-exported to dependents only for the UnityTiny profile.
            program.PublicLibraries.Add(IfTinyProfile, xxHash);

            program.Libraries.Add(boehmGc);
            program.Libraries.Add(zLib);
            program.Libraries.Add(IfCompileDebugger, monoRuntimeDebugger);

            // All C and C++ files under the runtime directory are compiled recursively;
            // Objective-C sources are added only for macOS toolchains.
            program.Sources.Add(BigLibIl2CppDir.Files(C_CPP, true));
            program.Sources.Add(configuration => configuration.ToolChain.Platform is MacOSXPlatform, BigLibIl2CppDir.Files(M_MM, true));

            program.PublicIncludeDirectories.Add($"{BigLibIl2CppDir}/pch");
            program.PublicIncludeDirectories.Add($"{BigLibIl2CppDir}");
            program.PublicIncludeDirectories.Add($"{Il2CppDistributionDirectory}/external/baselib/Include");
            // Baselib's platform headers come from a folder named after the toolchain platform, so
            // each platform needs a matching Include folder there.
            program.PublicIncludeDirectories.Add(config =>
                $"{Il2CppDistributionDirectory}/external/baselib/Platforms/{config.ToolChain.Platform.Name}/Include");
            program.PublicDefines.Add("BASELIB_INLINE_NAMESPACE=il2cpp_baselib");

            program.PublicDefines.Add(IfEnableDebugger, "IL2CPP_MONO_DEBUGGER=1");
            program.PublicDefines.Add(IfNotCompileDebugger, "IL2CPP_MONO_DEBUGGER_DISABLED");

            program.PublicDefines.Add("RUNTIME_IL2CPP");

            program.PublicDefines.Add(IfTinyProfile, "IL2CPP_TINY", "IL2CPP_TINY_FROM_IL2CPP_BUILDER");

            program.PublicDefines.Add(config => config.SettingsForConversionAndCompilation.EnableTinyDiagnostics,
                "IL2CPP_TINY_DIAGNOSTICS");

            program.PublicDefines.Add(config => config.SettingsForConversionAndCompilation.GoogleBenchmark,
                "IL2CPP_GOOGLE_BENCHMARK");

            program.PublicDefines.Add(config => config.SettingsForConversionAndCompilation.EnableReload,
                "IL2CPP_ENABLE_RELOAD");

            // The data path define is computed per request, so each configuration builds with its
            // own RelativeDataPath.
            program.Defines.Add(compilationRequest =>
                "IL2CPP_DEFAULT_DATA_DIR_PATH=" + compilationRequest.CompilationSettings.RelativeDataPath);

            program.Defines.Add(IfDevelopmentMode, "IL2CPP_DEVELOPMENT=1");

            program.Defines.Add(configuration => configuration.CodeGen == CodeGen.Debug, "IL2CPP_DEBUG=1");

            program.CompilerSettings().Add(s => s.CompilationSettings.TreatWarningsAsErrors,
                c => c.WithWarningsAsErrors());

            return program;
        } 
        
        /// <summary>
        /// Builds the tiny runtime without exceptions or RTTI; it always defines the tiny and
        /// debugger-disabled macros, unlike the big runtime, which decides them per request.
        /// </summary>
        NativeProgram CreateTinyIl2CppNativeProgram(ILibrary boehmGc, ILibrary xxHash)
        {
            var program = new NativeProgram("tiny");

            program.PublicLibraries.Add(xxHash);

            program.Libraries.Add(boehmGc);
                        
            program.Exceptions.Add(false);
            program.RTTI.Add(false);

            program.Sources.Add(TinyLibIl2CppDir.Files(C_CPP, true));
            // Only the os, utils, vm-utils, gc and codegen folders of the big runtime are shared
            // with the tiny build, again searched recursively.
            program.Sources.Add(new[] {"os", "utils", "vm-utils", "gc", "codegen"}
                .SelectMany(dir => BigLibIl2CppDir.Combine(dir).Files(C_CPP, true))
                .ToArray());
            program.Sources.Add(configuration => configuration.ToolChain.Platform is MacOSXPlatform, TinyLibIl2CppDir.Files(M_MM, true));

            program.PublicIncludeDirectories.Add($"{TinyLibIl2CppDir}/pch");
            program.PublicIncludeDirectories.Add($"{TinyLibIl2CppDir}");
            // The big runtime directory is also searched for headers, since the tiny build
            // compiles some of its sources.
            program.PublicIncludeDirectories.Add($"{BigLibIl2CppDir}");
            program.PublicIncludeDirectories.Add($"{Il2CppDistributionDirectory}/external/baselib/Include");
            program.PublicIncludeDirectories.Add(config =>
                $"{Il2CppDistributionDirectory}/external/baselib/Platforms/{config.ToolChain.Platform.Name}/Include");
            program.PublicDefines.Add("BASELIB_INLINE_NAMESPACE=il2cpp_baselib");

            program.PublicDefines.Add("IL2CPP_MONO_DEBUGGER_DISABLED");
            program.PublicDefines.Add("RUNTIME_IL2CPP");

            program.PublicDefines.Add("IL2CPP_TINY");
            program.PublicDefines.Add("IL2CPP_TINY_FROM_IL2CPP_BUILDER");
            program.PublicDefines.Add(IfDevelopmentMode, "IL2CPP_TINY_DEBUG_METADATA");

            program.PublicDefines.Add(config => config.SettingsForConversionAndCompilation.GoogleBenchmark,
                "IL2CPP_GOOGLE_BENCHMARK");

            program.PublicDefines.Add(config => config.SettingsForConversionAndCompilation.EnableReload,
                "IL2CPP_ENABLE_RELOAD");

            program.Defines.Add(config =>
                "IL2CPP_DEFAULT_DATA_DIR_PATH=" + config.CompilationSettings.RelativeDataPath);

            program.Defines.Add(IfDevelopmentMode, "IL2CPP_DEVELOPMENT=1");

            program.Defines.Add(configuration => configuration.CodeGen == CodeGen.Debug, "IL2CPP_DEBUG=1");

            program.CompilerSettings().Add(s => s.CompilationSettings.TreatWarningsAsErrors,
                c => c.WithWarningsAsErrors());

            return program;
        }

        /// <summary>
        /// Chains SetupConversion and NativeProgramsForConversionResults for callers that want the
        /// conversion action and the program for its output in one call.
        /// </summary>
        public ConversionResultNativeProgram SetupConversionAndReturnNativePrograms(ConversionRequest conversionRequest, SettingsForConversionAndCompilation settingsForConversionAndCompilation, string programname, bool outputProfilerData, string[] additionalArgs = null)
        {
            var result = SetupConversion(conversionRequest, settingsForConversionAndCompilation, outputProfilerData, additionalArgs);
            return NativeProgramsForConversionResults(result, programname);
        }

        /// <summary>
        /// Wraps generated C++ in a native program linked statically against the runtime chosen for
        /// the request, and carries the metadata bundle along.
        /// </summary>
        public ConversionResultNativeProgram NativeProgramsForConversionResults(ConversionResult conversionResult, string programname)
        {
            var program = new NativeProgram(programname);
            program.Sources.Add(conversionResult.GeneratedCpp.Files);
            // Generated files are also non-lumpable, so each is compiled as its own unit rather
            // than merged with others.
            program.NonLumpableFiles.Add(conversionResult.GeneratedCpp.Files);
            program.IncludeDirectories.Add(conversionResult.GeneratedCpp.Location);

            // The two predicates are complementary, so each configuration links exactly one
            // runtime library.
            program.Libraries.Add(IfBigLibIl2Cpp,
                new NativeProgramAsLibrary(ReusableNativePrograms.BigLibIL2CPP)
                    { BuildMode = NativeProgramLibraryBuildMode.Static });
            program.Libraries.Add(IfTinyLibIl2Cpp,
                new NativeProgramAsLibrary(ReusableNativePrograms.TinyLibIL2CPP)
                    { BuildMode = NativeProgramLibraryBuildMode.Static });
            
            // Exception and RTTI settings mirror the collector's rules so generated code matches
            // the runtime it links against.
            program.Exceptions.Add(IfBigLibIl2Cpp);
            program.RTTI.Add(npc =>
                IfBigLibIl2Cpp(npc) && npc.ToolChain.EnablingExceptionsRequiresRTTI);

            program.Defines.Add(configuration => configuration.CodeGen == CodeGen.Debug, "IL2CPP_DEBUG=1");
            // The debugger port define follows IfCompileDebugger, so it is set whenever the
            // debugger is compiled, even if DebuggerOff is true.
            program.Defines.Add(IfCompileDebugger,
                compilationRequest =>
                    new[] { $"IL2CPP_DEBUGGER_PORT={compilationRequest.CompilationSettings.DebuggerPort}" });

            program.Defines.Add("HAVE_BDWGC_GC");
            program.Defines.Add("BASELIB_INLINE_NAMESPACE=il2cpp_baselib");

            program.CompilerSettings().Add(s => s.CompilationSettings.TreatWarningsAsErrors,
                c => c.WithWarningsAsErrors());

            // Common and platform settings come last, after the generated-code defaults are in
            // place.
            ApplySettingsValidForAllPrograms(program);

            foreach (var platformBuildLogic in PlatformBuildLogics)
            {
                platformBuildLogic.ConfigureGeneratedCodeProgram(program);
            }

            return new ConversionResultNativeProgram
            {
                GeneratedCode = program,
                MetadataFiles = conversionResult.MetadataFiles
            };
        }

        /// <summary>
        /// Copies the metadata into the data folder beside the built binary, e.g. "build/game.exe"
        /// with RelativeDataPath "Data" deploys to "build/Data".
        /// </summary>
        public void DeployMetadataFor(BuiltNativeProgram deployed, ConversionResultNativeProgram conversionResultNativeProgram, CompilationRequestConfiguration config)
        {
            var dataFolder = new NPath(
                $"{deployed.Path.Parent}/{config.CompilationSettings.RelativeDataPath}");
            var bundle = conversionResultNativeProgram.MetadataFiles;
            // Nothing is deployed when there is no metadata bundle or it already lives in the
            // target folder; otherwise the binary depends on the copied files, so building it also
            // deploys them.
            if (bundle != null && bundle.Location != dataFolder)
                Backend.Current.AddDependency(deployed.Path,
                    bundle.DeployTo(dataFolder).AsEnumerable() ?? System.Array.Empty<NPath>());
        }
    }
}
