/*
 * Stand-in for the converter's API (Unity.IL2CPP.Api, Unity.Linker.Api, Unity.Api.Attributes),
 * which no registry serves: the option objects with the members this code reads, the attributes
 * that mark their input and output files, and the command line built from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bee.Core;
using Bee.NativeProgramSupport;
using NiceIO;
using Unity.Api.Attributes;

namespace Unity.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InputFileAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class OutputFileAttribute : Attribute
    {
    }

    public static class ObjectsAsAPI
    {
        static IEnumerable<NPath> FilesMarkedWith<TAttribute>(object[] objects) where TAttribute : Attribute =>
            from o in objects.Where(o => o != null)
            from field in o.GetType().GetFields()
            where field.GetCustomAttribute<TAttribute>() != null
            from value in ValuesOf(field.GetValue(o))
            select new NPath(value.ToString());

        public static IEnumerable<NPath> ExtractInputFilesFromAttributesIn(params object[] objects) =>
            FilesMarkedWith<InputFileAttribute>(objects);

        /// <summary>
        /// The output files, and the response files among the inputs, whose content the invocation
        /// reads and which therefore must be hashed.
        /// </summary>
        public static (NPath[], NPath[]) ExtractTargetsFromAttributesIn(params object[] objects) =>
            (FilesMarkedWith<OutputFileAttribute>(objects).ToArray(),
                FilesMarkedWith<InputFileAttribute>(objects).Where(f => f.HasExtension(".rsp")).ToArray());

        internal static IEnumerable<object> ValuesOf(object value) => value switch
        {
            null => Array.Empty<object>(),
            string s when s.Length == 0 => Array.Empty<object>(),
            string s => new object[] { s },
            IEnumerable e => e.Cast<object>(),
            _ => new[] { value }
        };
    }

    public static class OptionObjectsGraph
    {
        /// <summary>
        /// One argument per set public field, nested option objects included: true gives
        /// --field-name, other values --field-name=value, arrays one argument per element.
        /// </summary>
        public static IEnumerable<string> ToCommandLine(object options)
        {
            foreach (var field in options.GetType().GetFields())
            {
                var value = field.GetValue(options);
                var name = "--" + string.Concat(field.Name.Select((c, i) => i > 0 && char.IsUpper(c) ? "-" + char.ToLower(c) : char.ToLower(c).ToString()));
                if (value == null || value is false || (value is int i && i == 0))
                    continue;
                if (value is true)
                    yield return name;
                else if (value is string || value is IEnumerable || value.GetType().IsPrimitive || value.GetType().IsEnum)
                {
                    foreach (var element in ObjectsAsAPI.ValuesOf(value))
                        yield return $"{name}={element}";
                }
                else
                {
                    foreach (var argument in ToCommandLine(value))
                        yield return argument;
                }
            }
        }
    }
}

namespace Unity.Linker.Api
{
    public class LinkRequest
    {
        [OutputFile] public string Out;
    }
}

namespace Unity.IL2CPP.Api
{
    public class EnvironmentData
    {
        public string Il2cppDistributionDirectory;
        public string BaselibDirectory;
        public string DirectoryHoldingLinkerAndIL2CPP;
        public string Il2cppInvocationString;
        public string LinkerInvocationString;
    }

    public class ConversionRequest
    {
        [InputFile] public string[] Assembly;
        [OutputFile] public string Generatedcppdir;
        [OutputFile] public string DataFolder;
    }

    public enum BuildConfiguration
    {
        Debug,
        Release,
        ReleasePlus,
        ReleaseSize,
        Asan,
        Ubsan,
        Tsan
    }

    public class CompilationSettings
    {
        public BuildConfiguration Configuration;
        public bool TreatWarningsAsErrors;
        public int IncrementalGCTimeSlice;
        public string RelativeDataPath;
        public int DebuggerPort;
        public bool DontLinkCrt;
        public bool IsNotWindowsDll;
    }

    public class CompilationRequest : CompilationSettings
    {
        public string Platform;
        public string Architecture;
        [OutputFile] public string Outputpath;
    }

    public class SettingsForConversionAndCompilation
    {
        public string Dotnetprofile;
        public bool EnableDebugger;
        public bool DebuggerOff;
        public bool DevelopmentMode;
        public bool WriteBarrierValidation;
        public bool EnableTinyDiagnostics;
        public bool GoogleBenchmark;
        public bool EnableReload;
    }

    public class Il2CppCommandLineArguments
    {
        public bool ConvertToCpp;
        public bool CompileCpp;
        public ConversionRequest ConversionRequest;
        public CompilationRequest CompilationRequest;
        public SettingsForConversionAndCompilation SettingsForConversionAndCompilation;
        public bool ProfilerReport;
        public string ProfilerOutputFile;
    }

    /// <summary>
    /// The configuration a native program is built for: the toolchain and code generation, plus
    /// the request that asked for the build.
    /// </summary>
    public class CompilationRequestConfiguration : NativeProgramConfiguration
    {
        public CompilationSettings CompilationSettings { get; }
        public SettingsForConversionAndCompilation SettingsForConversionAndCompilation { get; }

        public CompilationRequestConfiguration(ToolChain toolChain, CompilationSettings compilationSettings, SettingsForConversionAndCompilation settings)
            : base(toolChain, compilationSettings.Configuration == BuildConfiguration.Debug ? CodeGen.Debug : CodeGen.Release)
        {
            CompilationSettings = compilationSettings;
            SettingsForConversionAndCompilation = settings;
        }
    }

    public class FilesBundle
    {
        public NPath Location { get; }
        public NPath[] Files { get; }

        FilesBundle(NPath location, NPath[] files)
        {
            Location = location;
            Files = files;
        }

        /// <summary>The files with these extensions under the folder, as they are now.</summary>
        public static FilesBundle ReadFromDisk(NPath location, string[] extensions) =>
            new FilesBundle(location, location.Files(extensions, true));

        /// <summary>Adds one copy action per file, keeping its place below the bundle's folder.</summary>
        public NPath[] DeployTo(NPath targetDirectory) => Files.Select(file =>
        {
            var target = targetDirectory.Combine(file.RelativeTo(Location).ToString());
            Backend.Current.AddAction("CopyFiles", new[] { target }, new[] { file }, "cp", new[] { file.ToString(), target.ToString() });
            return target;
        }).ToArray();
    }

    public class ConversionResult
    {
        public FilesBundle GeneratedCpp { get; private set; }
        public FilesBundle MetadataFiles { get; private set; }

        public static ConversionResult ConversionResultReadFromDisk(ConversionRequest request) => new ConversionResult
        {
            GeneratedCpp = FilesBundle.ReadFromDisk(request.Generatedcppdir, new[] { "c", "cpp" }),
            MetadataFiles = FilesBundle.ReadFromDisk(request.DataFolder, null)
        };
    }

    public enum WarningPolicy
    {
        DoNotPrintAndDoNotMakeError,
        Silent,
        Explicit
    }

    public class WarningAndPolicy
    {
        public string Warning { get; }
        public WarningPolicy Policy { get; }

        public WarningAndPolicy(string warning, WarningPolicy policy)
        {
            Warning = warning;
            Policy = policy;
        }

        public override string ToString() => $"{Warning}:{Policy}";
    }
}
