/*
 * Stand-in for the native build system (Bee.*), which no registry serves. It runs nothing: the
 * backend records each action it is given, a native program keeps what is added to it with the
 * conditions it was added under, and setting a program up for one configuration evaluates those
 * into one recorded action, so the graph can be read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using NiceIO;
using Unity.IL2CPP.Api;

namespace Bee.Core
{
    public class BackendAction
    {
        public string Annotation;
        public NPath[] Targets;
        public NPath[] Inputs;
        public string Executable;
        public string[] Arguments;
        public bool UseResponseFile;
        public NPath[] AdditionalHashingFiles;
        public bool AllowUnwrittenOutputFiles;
        public NPath OutputsAreCaptured;
    }

    public class Backend
    {
        public static Backend Current { get; set; } = new Backend("artifacts");

        public NPath ArtifactsPath { get; }
        public List<BackendAction> Actions { get; } = new List<BackendAction>();
        public List<(NPath Target, NPath[] DependsOn)> Dependencies { get; } = new List<(NPath, NPath[])>();

        public Backend(NPath artifactsPath)
        {
            ArtifactsPath = artifactsPath;
        }

        public void AddAction(string annotation, NPath[] targets, NPath[] inputs, string executable, string[] arguments,
            bool useresponsefile = false, NPath[] additionalHashingFiles = null, bool allowUnwrittenOutputFiles = false,
            NPath outputsAreCaptured = null)
        {
            Actions.Add(new BackendAction
            {
                Annotation = annotation, Targets = targets, Inputs = inputs, Executable = executable,
                Arguments = arguments, UseResponseFile = useresponsefile,
                AdditionalHashingFiles = additionalHashingFiles ?? Array.Empty<NPath>(),
                AllowUnwrittenOutputFiles = allowUnwrittenOutputFiles, OutputsAreCaptured = outputsAreCaptured
            });
        }

        public void AddDependency(NPath target, IEnumerable<NPath> dependencies) =>
            Dependencies.Add((target, dependencies.ToArray()));
    }

    public abstract class Platform
    {
        public static Platform Windows { get; } = new WindowsPlatform();
        public static Platform Mac { get; } = new MacOSXPlatform();
        public abstract string Name { get; }
    }

    public class WindowsPlatform : Platform
    {
        public override string Name => "Windows";
    }

    public class MacOSXPlatform : Platform
    {
        public override string Name => "OSX";
    }
}

namespace Bee.Tools
{
    /// <summary>Knuth's multiplicative string hash.</summary>
    public class KnuthHash
    {
        ulong _value = 3074457345618258791ul;

        public void Add(string text)
        {
            foreach (var c in text ?? "")
                _value = (_value + c) * 3074457345618258799ul;
        }

        public string GetStringValue(int length) => _value.ToString("x16").Substring(0, length);
    }
}

namespace Bee.NativeProgramSupport.Building
{
    public class NativeProgramFormat
    {
        public string Extension { get; }
        public string Tool { get; }

        public NativeProgramFormat(string extension, string tool)
        {
            Extension = extension;
            Tool = tool;
        }
    }

    public class StaticLibraryFormat : NativeProgramFormat
    {
        public StaticLibraryFormat(string extension, string tool) : base(extension, tool)
        {
        }
    }
}

namespace Bee.NativeProgramSupport
{
    public enum CodeGen
    {
        Debug,
        Release
    }

    public enum OptimizationLevel
    {
        None,
        Size,
        Speed
    }

    public class Architecture
    {
        public static Architecture x64 { get; } = new Architecture("x64", "x64");
        public static Architecture Arm64 { get; } = new Architecture("arm64", "ARM64");

        public string Name { get; }
        public string DisplayName { get; }
        public bool IsX64 => this == x64;
        public bool IsArm64 => this == Arm64;

        Architecture(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }
    }

    /// <summary>An installed SDK or tool, found in a folder; two are the same when their folders are.</summary>
    public abstract class Sdk
    {
        public Version Version { get; }
        public NPath Path { get; }

        protected Sdk(Version version, NPath path)
        {
            Version = version;
            Path = path;
        }

        public override bool Equals(object obj) => obj is Sdk other && other.GetType() == GetType() && other.Path == Path;
        public override int GetHashCode() => Path.GetHashCode();

        /// <summary>The version in a folder name after its prefix, e.g. 12.4 in Xcode12.4.app.</summary>
        public static Version VersionIn(NPath folder, string prefix, string suffix = "") =>
            folder.FileName.StartsWith(prefix) && folder.FileName.EndsWith(suffix)
            && Version.TryParse(folder.FileName[prefix.Length..^suffix.Length], out var version) ? version : null;
    }

    /// <summary>
    /// Finds installations in the folder named by an environment setting; it supports the host
    /// only when that setting is given, and there is no user default.
    /// </summary>
    public class SdkLocator<T> where T : Sdk
    {
        readonly string _setting;
        readonly string _subfolder;
        readonly Func<NPath, T> _sdkIn;

        public SdkLocator(string setting, Func<NPath, T> sdkIn, string subfolder = ".")
        {
            _setting = setting;
            _sdkIn = sdkIn;
            _subfolder = subfolder;
        }

        public SdkLocator<T> Dummy => this;
        public bool SupportedOnHostPlatform => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(_setting));
        public T UserDefault => null;
        public T UserDefaultOrLatest => UserDefault ?? SystemInstalledSdks.OrderByDescending(s => s.Version).FirstOrDefault();

        public T[] SystemInstalledSdks => SupportedOnHostPlatform ? SdksIn(new NPath(Environment.GetEnvironmentVariable(_setting)).Combine(_subfolder)) : Array.Empty<T>();
        public T[] ScanForSystemInstalledSdks(bool includePrereleases) => SystemInstalledSdks;

        protected T[] SdksIn(NPath folder) => !folder.DirectoryExists()
            ? Array.Empty<T>()
            : System.IO.Directory.GetDirectories(folder.ToString()).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => _sdkIn(d)).Where(s => s?.Version != null).ToArray();
    }

    public abstract class ToolChain
    {
        public abstract Platform Platform { get; }
        public Architecture Architecture { get; }
        public Sdk Sdk { get; }
        public abstract string LegacyPlatformIdentifier { get; }
        public abstract StaticLibraryFormat StaticLibraryFormat { get; }
        public abstract NativeProgramFormat ExecutableFormat { get; }
        public abstract bool EnablingExceptionsRequiresRTTI { get; }
        public abstract CompilerSettings CreateCompilerSettings();
        public abstract DynamicLinker CreateDynamicLinker();

        protected ToolChain(Sdk sdk, Architecture architecture)
        {
            Sdk = sdk;
            Architecture = architecture;
        }
    }

    public class NativeProgramConfiguration
    {
        public ToolChain ToolChain { get; }
        public CodeGen CodeGen { get; private set; }
        public CodeGen Config => CodeGen;

        public NativeProgramConfiguration(ToolChain toolChain, CodeGen codeGen)
        {
            ToolChain = toolChain;
            CodeGen = codeGen;
        }

        public NativeProgramConfiguration WithCodeGen(CodeGen codeGen)
        {
            var copy = (NativeProgramConfiguration)MemberwiseClone();
            copy.CodeGen = codeGen;
            return copy;
        }
    }

    /// <summary>Compiler or linker settings: each With... call returns a copy with one more flag.</summary>
    public abstract class ToolSettings
    {
        public string[] Flags { get; private set; } = Array.Empty<string>();

        public T With<T>(params string[] flags) where T : ToolSettings
        {
            var copy = (T)MemberwiseClone();
            copy.Flags = Flags.Concat(flags).ToArray();
            return copy;
        }
    }

    public class CompilerSettings : ToolSettings
    {
        public WarningAndPolicy[] WarningPolicies { get; internal set; } = Array.Empty<WarningAndPolicy>();
    }

    public class DynamicLinker : ToolSettings
    {
    }

    public static class CompilerSettingsExtensions
    {
        public static T WithOptimizationLevel<T>(this T s, OptimizationLevel level) where T : CompilerSettings =>
            s.With<T>($"OptimizationLevel={level}");

        public static T WithWarningsAsErrors<T>(this T s) where T : CompilerSettings => s.With<T>("WarningsAsErrors");

        public static T WithDefines<T>(this T s, params string[] defines) where T : CompilerSettings =>
            s.With<T>(defines.Select(d => "-D" + d).ToArray());

        public static T WithCustomFlags<T>(this T s, params string[] flags) where T : CompilerSettings => s.With<T>(flags);

        public static T WithWarningPolicies<T>(this T s, WarningAndPolicy[] policies) where T : CompilerSettings
        {
            var copy = s.With<T>();
            copy.WarningPolicies = policies;
            return copy;
        }
    }

    public interface ILibrary
    {
    }

    public abstract class PrecompiledLibrary : ILibrary
    {
        public NPath Path { get; }

        protected PrecompiledLibrary(NPath path)
        {
            Path = path;
        }

        public override string ToString() => Path.ToString();
    }

    public class StaticLibrary : PrecompiledLibrary
    {
        public StaticLibrary(NPath path) : base(path)
        {
        }
    }

    public class SystemLibrary : ILibrary
    {
        public string Name { get; }

        public SystemLibrary(string name)
        {
            Name = name;
        }

        public override string ToString() => Name;
    }

    public class SystemFramework : SystemLibrary
    {
        public SystemFramework(string name) : base(name)
        {
        }

        public override string ToString() => $"-framework {Name}";
    }

    public enum NativeProgramLibraryBuildMode
    {
        Static,
        PrecompiledLibrary
    }

    public class NativeProgramAsLibrary : ILibrary
    {
        public NativeProgram Program { get; }
        public NativeProgramLibraryBuildMode BuildMode { get; set; }
        public Func<NativeProgramConfiguration, NativeProgramConfiguration> ConfigurationCustomizationCallback { get; set; }

        public NativeProgramAsLibrary(NativeProgram program)
        {
            Program = program;
        }
    }

    public class BuiltNativeProgram
    {
        public NPath Path { get; }

        public BuiltNativeProgram(NPath path)
        {
            Path = path;
        }
    }

    /// <summary>
    /// Values added with the conditions they hold under; conditions and computed values are
    /// evaluated against the configuration a program is set up for.
    /// </summary>
    public class CollectionWithConditions<T, TConfig> : IEnumerable<T>
    {
        readonly List<(Func<CompilationRequestConfiguration, bool> Condition, T[] Values, Func<CompilationRequestConfiguration, IEnumerable<T>> Compute)> _entries = new();

        void AddEntry(Func<CompilationRequestConfiguration, bool> condition, T[] values, Func<CompilationRequestConfiguration, IEnumerable<T>> compute) =>
            _entries.Add((condition ?? (_ => true), values, compute));

        public void Add(params T[] values) => AddEntry(null, values, null);
        public void Add(Func<CompilationRequestConfiguration, bool> condition, params T[] values) => AddEntry(condition, values, null);
        public void Add(Func<CompilationRequestConfiguration, bool> condition1, Func<CompilationRequestConfiguration, bool> condition2, params T[] values) =>
            AddEntry(c => condition1(c) && condition2(c), values, null);
        public void Add(Func<CompilationRequestConfiguration, T> compute) => AddEntry(null, null, c => new[] { compute(c) });
        public void Add(Func<CompilationRequestConfiguration, bool> condition, Func<CompilationRequestConfiguration, IEnumerable<T>> compute) =>
            AddEntry(condition, null, compute);

        public void CopyTo(CollectionWithConditions<T, TConfig> other) => other._entries.AddRange(_entries);

        /// <summary>Every fixed value, whatever its condition; computed values need a configuration.</summary>
        public IEnumerable<T> ForAny() => _entries.Where(e => e.Values != null).SelectMany(e => e.Values);

        public IEnumerable<T> For(NativeProgramConfiguration config) =>
            _entries.Where(e => e.Condition((CompilationRequestConfiguration)config))
                .SelectMany(e => e.Values ?? e.Compute((CompilationRequestConfiguration)config));

        public IEnumerator<T> GetEnumerator() => ForAny().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A switch such as exceptions or RTTI: the last setting added decides.</summary>
    public class FeatureSwitch
    {
        readonly List<Func<CompilationRequestConfiguration, bool>> _settings = new();

        public void Add(bool enabled) => _settings.Add(_ => enabled);
        public void Add(Func<CompilationRequestConfiguration, bool> enabled) => _settings.Add(enabled);

        public bool For(NativeProgramConfiguration config) =>
            _settings.Count > 0 && _settings[^1]((CompilationRequestConfiguration)config);
    }

    public class PerFilePchCollection
    {
        readonly List<(Func<CompilationRequestConfiguration, bool> Condition, NPath Header, IEnumerable<NPath> Files)> _entries = new();

        public void Add(Func<CompilationRequestConfiguration, bool> condition1, Func<CompilationRequestConfiguration, bool> condition2, NPath header, IEnumerable<NPath> files) =>
            _entries.Add((c => condition1(c) && condition2(c), header, files));

        public IEnumerable<(NPath Header, NPath File)> For(NativeProgramConfiguration config) =>
            _entries.Where(e => e.Condition((CompilationRequestConfiguration)config)).SelectMany(e => e.Files.Select(f => (e.Header, f)));
    }

    public interface ICustomizationFor<TSettings>
    {
        void Add(Func<TSettings, TSettings> change);
        void Add(Func<CompilationRequestConfiguration, TSettings, TSettings> change);
        void Add(Func<CompilationRequestConfiguration, bool> condition, Func<TSettings, TSettings> change);
        void Add(Func<CompilationRequestConfiguration, bool> condition, Func<CompilationRequestConfiguration, TSettings, TSettings> change);
        void Add(Func<CompilationRequestConfiguration, bool> condition1, Func<CompilationRequestConfiguration, bool> condition2, Func<TSettings, TSettings> change);
        void Add(Func<CompilationRequestConfiguration, bool> condition1, Func<CompilationRequestConfiguration, bool> condition2, Func<CompilationRequestConfiguration, TSettings, TSettings> change);
    }

    /// <summary>Adds each change to the program's one ordered list of settings changes.</summary>
    class CustomizationFor<TSettings> : ICustomizationFor<TSettings> where TSettings : ToolSettings
    {
        readonly List<(Type Type, Func<CompilationRequestConfiguration, bool> Condition, Func<CompilationRequestConfiguration, ToolSettings, ToolSettings> Change)> _changes;

        public CustomizationFor(List<(Type, Func<CompilationRequestConfiguration, bool>, Func<CompilationRequestConfiguration, ToolSettings, ToolSettings>)> changes)
        {
            _changes = changes;
        }

        public void Add(Func<TSettings, TSettings> change) => Add(_ => true, change);
        public void Add(Func<CompilationRequestConfiguration, TSettings, TSettings> change) => Add(_ => true, change);
        public void Add(Func<CompilationRequestConfiguration, bool> condition, Func<TSettings, TSettings> change) => Add(condition, (_, s) => change(s));
        public void Add(Func<CompilationRequestConfiguration, bool> condition, Func<CompilationRequestConfiguration, TSettings, TSettings> change) =>
            _changes.Add((typeof(TSettings), condition, (c, s) => change(c, (TSettings)s)));
        public void Add(Func<CompilationRequestConfiguration, bool> condition1, Func<CompilationRequestConfiguration, bool> condition2, Func<TSettings, TSettings> change) =>
            Add(c => condition1(c) && condition2(c), change);
        public void Add(Func<CompilationRequestConfiguration, bool> condition1, Func<CompilationRequestConfiguration, bool> condition2, Func<CompilationRequestConfiguration, TSettings, TSettings> change) =>
            Add(c => condition1(c) && condition2(c), change);
    }

    public class NativeProgram
    {
        public string Name { get; }
        public CollectionWithConditions<NPath, NativeProgramConfiguration> Sources { get; } = new();
        public CollectionWithConditions<NPath, NativeProgramConfiguration> NonLumpableFiles { get; } = new();
        public CollectionWithConditions<NPath, NativeProgramConfiguration> IncludeDirectories { get; } = new();
        public CollectionWithConditions<NPath, NativeProgramConfiguration> PublicIncludeDirectories { get; } = new();
        public CollectionWithConditions<string, NativeProgramConfiguration> Defines { get; } = new();
        public CollectionWithConditions<string, NativeProgramConfiguration> PublicDefines { get; } = new();
        public CollectionWithConditions<ILibrary, NativeProgramConfiguration> Libraries { get; } = new();
        public CollectionWithConditions<ILibrary, NativeProgramConfiguration> PublicLibraries { get; } = new();
        public FeatureSwitch Exceptions { get; } = new();
        public FeatureSwitch RTTI { get; } = new();
        public PerFilePchCollection PerFilePchs { get; } = new();

        readonly List<(Type, Func<CompilationRequestConfiguration, bool>, Func<CompilationRequestConfiguration, ToolSettings, ToolSettings>)> _settingsChanges = new();

        public NativeProgram(string name)
        {
            Name = name;
        }

        public ICustomizationFor<T> CustomizationFor<T>() where T : ToolSettings => new CustomizationFor<T>(_settingsChanges);
        public ICustomizationFor<CompilerSettings> CompilerSettings() => CustomizationFor<CompilerSettings>();

        /// <summary>The toolchain's settings object with every change for its type applied in order.</summary>
        public T SettingsFor<T>(NativeProgramConfiguration config, T settings) where T : ToolSettings
        {
            var crc = (CompilationRequestConfiguration)config;
            foreach (var (type, condition, change) in _settingsChanges)
                if (type.IsInstanceOfType(settings) && condition(crc))
                    settings = (T)change(crc, settings);
            return settings;
        }

        /// <summary>
        /// Adds the action that builds this program for the configuration into the file, after the
        /// actions for the programs it links; their public defines and include folders carry over
        /// to it, and it links their libraries too. A program whose file already has an action is not set up again.
        /// </summary>
        public BuiltNativeProgram SetupSpecificConfiguration(NativeProgramConfiguration config, NativeProgramFormat format, NPath path)
        {
            if (Backend.Current.Actions.Any(a => a.Targets.Contains(path)))
                return new BuiltNativeProgram(path);
            var defines = Defines.For(config).Concat(PublicDefines.For(config)).ToList();
            var includes = IncludeDirectories.For(config).Concat(PublicIncludeDirectories.For(config)).ToList();
            var libraries = new List<string>();
            var inputs = new List<NPath>();
            var pending = new Queue<(ILibrary Library, bool LinkOnly)>(Libraries.For(config).Concat(PublicLibraries.For(config)).Select(l => (l, false)));
            var seen = new HashSet<object>();
            while (pending.Count > 0)
            {
                var (library, linkOnly) = pending.Dequeue();
                if (!seen.Add((library as NativeProgramAsLibrary)?.Program ?? (object)library.ToString()))
                    continue;
                if (library is NativeProgramAsLibrary asLibrary)
                {
                    var libraryConfig = asLibrary.ConfigurationCustomizationCallback?.Invoke(config) ?? config;
                    var dependency = asLibrary.Program;
                    var built = dependency.SetupSpecificConfiguration(libraryConfig, config.ToolChain.StaticLibraryFormat,
                        Backend.Current.ArtifactsPath.Combine($"{dependency.Name}/{dependency.Name}.{config.ToolChain.StaticLibraryFormat.Extension}"));
                    if (!linkOnly)
                    {
                        defines.AddRange(dependency.PublicDefines.For(libraryConfig));
                        includes.AddRange(dependency.PublicIncludeDirectories.For(libraryConfig));
                    }
                    // A static library resolves nothing by itself: whoever links it links its libraries too.
                    foreach (var publicLibrary in dependency.PublicLibraries.For(libraryConfig))
                        pending.Enqueue((publicLibrary, linkOnly));
                    foreach (var privateLibrary in dependency.Libraries.For(libraryConfig))
                        pending.Enqueue((privateLibrary, true));
                    inputs.Add(built.Path);
                    libraries.Add(built.Path.ToString());
                }
                else
                {
                    if (library is PrecompiledLibrary precompiled)
                        inputs.Add(precompiled.Path);
                    libraries.Add(library.ToString());
                }
            }

            // A folder stands for the C, C++ and Objective-C files under it.
            var sources = Sources.For(config).SelectMany(s => s.DirectoryExists() ? s.Files(new[] { "c", "cc", "cpp", "cxx", "m", "mm" }, true) : new[] { s }).ToArray();
            var compiler = SettingsFor(config, config.ToolChain.CreateCompilerSettings());
            var arguments = new List<string>();
            arguments.AddRange(sources.Select(s => s.ToString()));
            arguments.AddRange(defines.Distinct().Select(d => "-D" + d));
            arguments.AddRange(includes.Distinct().Select(i => "-I" + i));
            arguments.AddRange(compiler.Flags);
            arguments.AddRange(compiler.WarningPolicies.Select(w => $"Warning={w}"));
            if (Exceptions.For(config))
                arguments.Add("Exceptions");
            if (RTTI.For(config))
                arguments.Add("RTTI");
            arguments.AddRange(PerFilePchs.For(config).Select(p => $"Pch={p.Header}:{p.File}"));
            if (!(format is StaticLibraryFormat))
                arguments.AddRange(SettingsFor(config, config.ToolChain.CreateDynamicLinker()).Flags);
            arguments.AddRange(libraries);

            Backend.Current.AddAction($"Build {Name} ({config.CodeGen})", new[] { path }, sources.Concat(inputs).ToArray(),
                format.Tool, arguments.ToArray());
            return new BuiltNativeProgram(path);
        }
    }
}
