/*
 * The IL2CPP build program: reads the IL2CPPExeBuildProgramData JSON file named on its command
 * line, sets up with the Windows desktop and macOS platform logics what its Mode asks for, and
 * prints the actions and command lines that the build graph then holds. It runs none of them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Bee.Core;
using Bee.NativeProgramSupport;
using NiceIO;
using Unity.IL2CPP.Api;
using Unity.IL2CPP.Bee.BuildLogic;
using Unity.IL2CPP.Bee.BuildLogic.MacOSX;
using Unity.IL2CPP.Bee.BuildLogic.WindowsDesktop;
using Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.Data;

namespace Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram
{
    public static class IL2CPPExeCompileCppBuildProgram
    {
        /// <summary>
        /// Exit codes: 2 when the argument count is not exactly one, 1 when setup throws
        /// ToolchainNotFoundException, and 0 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: IL2CPPExeCompileCppBuildProgram <build program data .json>");
                return 2;
            }

            // IncludeFields makes the serializer read public fields as well as properties, and
            // JsonStringEnumConverter lets enum values such as Mode be given by name; reading and
            // parsing happen before the try, so exceptions they throw are not turned into exit
            // code 1.
            var data = JsonSerializer.Deserialize<IL2CPPExeBuildProgramData>(File.ReadAllText(args[0]),
                new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
            try
            {
                var compileCommandLine = SetupBuild(data);
                // Only the default Mode branch returns a command line; with an invocation string
                // "il2cpp" and arguments ["--a", "--b"] the printed line is "il2cpp --a --b".
                if (compileCommandLine != null)
                    Console.WriteLine(string.Join(" ", compileCommandLine.Prepend(data.EnvironmentData.Il2cppInvocationString)));
            }
            catch (ToolchainNotFoundException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            foreach (var action in Backend.Current.Actions)
            {
                Console.WriteLine($"{action.Annotation} -> {string.Join(", ", action.Targets.Select(t => t.ToString()))}");
                Console.WriteLine($"    {action.Executable} {string.Join(" ", action.Arguments)}");
            }
            foreach (var (target, dependsOn) in Backend.Current.Dependencies)
                Console.WriteLine($"{target} depends on {string.Join(", ", dependsOn.Select(d => d.ToString()))}");
            return 0;
        }

        /// <summary>
        /// Adds to the current backend what the data's Mode asks for; the compile-only mode adds
        /// nothing and returns the converter's compile command line instead.
        /// </summary>
        public static string[] SetupBuild(IL2CPPExeBuildProgramData data)
        {
            // This array is handed to BuildLogic and is also searched by platform name in the
            // native-program branch, so both see the same platform logic objects.
            var platformBuildLogics = new PlatformBuildLogic[]
            {
                new WindowsDesktopBuildLogic(data.EnvironmentData),
                new MacOSXBuildLogic(data.EnvironmentData)
            };
            var buildLogic = new BuildLogic.BuildLogic(data.EnvironmentData, platformBuildLogics);
            switch (data.Mode)
            {
                case Mode.OnlyConvert:
                    buildLogic.SetupConversion(data.ConversionRequest, data.SettingsForConversionAndCompilation, data.ProfilerReport);
                    return null;
                case Mode.ConvertAndCompileThroughOldBuildcode:
                    buildLogic.SetupConversionAndOldCompilation(data.ConversionRequest, data.CompilationRequest,
                        data.SettingsForConversionAndCompilation, data.ProfilerReport);
                    return null;
                case Mode.ConvertAndCompileThroughNativeProgram:
                    // The output's file name without its extension names the native programs; for
                    // "out/Game.exe" that is "Game".
                    var output = new NPath(data.CompilationRequest.Outputpath);
                    var result = buildLogic.SetupConversionAndReturnNativePrograms(data.ConversionRequest,
                        data.SettingsForConversionAndCompilation, Path.GetFileNameWithoutExtension(output.FileName), data.ProfilerReport);
                    // First throws InvalidOperationException when no platform logic has the
                    // requested platform name, or when the architecture name is neither x64 nor
                    // Arm64; Main does not catch that exception.
                    var platformBuildLogic = platformBuildLogics.First(p => p.Platform.Name == data.CompilationRequest.Platform);
                    var toolChain = platformBuildLogic.UserAvailableToolchainFor(
                        new[] { Architecture.x64, Architecture.Arm64 }.First(a => a.Name == data.CompilationRequest.Architecture));
                    var config = new CompilationRequestConfiguration(toolChain, data.CompilationRequest, data.SettingsForConversionAndCompilation);
                    // The generated code is configured with the toolchain's executable format and
                    // written to the requested output path.
                    var built = result.GeneratedCode.SetupSpecificConfiguration(config, toolChain.ExecutableFormat, output);
                    // Metadata deployment takes both the configured program and the conversion
                    // result, so it has to run after SetupSpecificConfiguration.
                    buildLogic.DeployMetadataFor(built, result, config);
                    return null;
                default:
                    // Any Mode value not matched above ends up here.
                    return buildLogic.IL2CPPCompileCppCommandLineFor(data.CompilationRequest, data.SettingsForConversionAndCompilation);
            }
        }
    }
}
