/*
 * Each platform subclass supplies its Platform, toolchain and program setup. The constructor
 * builds two shared delegates: a predicate that matches configurations whose toolchain targets
 * this platform, and an action that adds baselib libraries to a program under that predicate. All
 * paths are derived from EnvironmentData. The tiny and big runtime predicates are mutually
 * exclusive, so every configuration selects exactly one runtime.
 */
using System;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using Bee.Core;
using Bee.Tools;
using NiceIO;
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.BuildLogic
{
    public abstract class PlatformBuildLogic
    {
        public abstract Platform Platform { get; }

        protected EnvironmentData EnvironmentData { get; }

        protected PlatformBuildLogic(EnvironmentData environmentData)
        {
            EnvironmentData = environmentData;
            // Platform is read each time the predicate runs, not here, so the abstract property is
            // evaluated only after the subclass constructor has finished.
            ForMyPlatform = npc => npc.ToolChain.Platform == Platform; 
            // Libraries are resolved per configuration when they are needed, and only for
            // configurations of this platform.
            SetupBaseLib = program => program.Libraries.Add(ForMyPlatform, config => GetBaseLibLibraries(config, environmentData));
        }

        private PrecompiledLibrary[] GetBaseLibLibraries(NativeProgramConfiguration config, EnvironmentData env)
        {
            // Without an explicit baselib directory, the legacy layout under the distribution's
            // build/baselib is used, with one folder per config and platform.
            if (string.IsNullOrEmpty(env.BaselibDirectory))
            {
                NPath legacyBaselibDir = $"{env.Il2cppDistributionDirectory}/build/baselib/{GetBaseLibLibraryFolderForConfig(config)}";
                return GetBaseLibLibrariesForBaselibDirPath(legacyBaselibDir, config);
            }

            return GetBaseLibLibrariesForBaselibDirPath(env.BaselibDirectory, config);
        }

        protected virtual NPath GetBaseLibLibraryFolderForConfig(NativeProgramConfiguration config)
        {
            // For example, a Debug config on a toolchain whose identifier is X gives the folder
            // name debug_X.
            return $"{BaseLibConfigForProgramConfig(config)}_{config.ToolChain.LegacyPlatformIdentifier}";
        }

        /// <summary>
        /// By default this returns one static library named baselib, with the toolchain's static
        /// library extension; overrides can return other or more libraries.
        /// </summary>
        protected virtual PrecompiledLibrary[] GetBaseLibLibrariesForBaselibDirPath(NPath baseLibDir, NativeProgramConfiguration configuration)
        {
            return new PrecompiledLibrary[]
            {
                new StaticLibrary(path: $"{baseLibDir}/baselib.{configuration.ToolChain.StaticLibraryFormat.Extension}")
            };
        }

        protected string BaseLibConfigForProgramConfig(NativeProgramConfiguration config)
        {
            // Any config other than Debug maps to release.
            if (config.Config == CodeGen.Debug)
                return "debug";
            return "release";
        }

        protected Func<CompilationRequestConfiguration, bool> ForMyPlatform { get; }

        protected NPath BigLibIl2CppDir => $"{Il2CppDistributionDirectory}/libil2cpp";
        protected NPath TinyLibIl2CppDir => $"{Il2CppDistributionDirectory}/libil2cpptiny";
        protected NPath Il2CppDistributionDirectory => EnvironmentData.Il2cppDistributionDirectory;
        protected NPath MonoSourcesDirectory => $"{Il2CppDistributionDirectory}/external/mono/mono";

        public virtual int DebuggerFixedPort => 56000;

        protected static Func<CompilationRequestConfiguration, bool> IfTinyLibIl2Cpp { get; } =
            npc =>
            {
                var settings = npc.SettingsForConversionAndCompilation;
                // The tiny runtime is used only for the UnityTiny profile with the debugger off,
                // so enabling the debugger forces the full runtime.
                return settings.Dotnetprofile == "UnityTiny" && !settings.EnableDebugger;
            };

        protected static Func<CompilationRequestConfiguration, bool> IfBigLibIl2Cpp { get; } =
            settings => { return !IfTinyLibIl2Cpp(settings); };

        public abstract void ApplySettingsValidForAllPrograms(NativeProgram program);
        public abstract void ConfigureGeneratedCodeProgram(NativeProgram generatedCodeProgram);
        public abstract void ConfigureReusableNativePrograms(ReusableNativePrograms  reusableNativePrograms);
        
        public abstract ToolChain UserAvailableToolchainFor(Architecture architecture);
        public Action<NativeProgram> SetupBaseLib { get; }
    }
}
