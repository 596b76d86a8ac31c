/*
 * Configures how native programs are built for Mac: it adds system frameworks, libraries and
 * platform sources to the shared runtime programs, applies optimization, warning and sanitizer
 * settings to every program, attaches per-file precompiled headers to generated code, and picks a
 * toolchain. Each setting is registered under the ForMyPlatform condition, so it takes effect only
 * for this platform's builds. UserAvailableToolchainFor first searches for an Xcode that meets a
 * per-architecture minimum version, then for a Mac SDK that meets its own minimum. When either
 * search fails, it throws ToolchainNotFoundException with a requirements message that lists what
 * was found.
 */
using NiceIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.Toolchain.GNU;
using Bee.Toolchain.LLVM;
using Bee.Toolchain.MacOS;
using Bee.Toolchain.Xcode;
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.BuildLogic.MacOSX
{
    public class MacOSXBuildLogic : PlatformBuildLogic
    {
        public override Platform Platform => global::Bee.Core.Platform.Mac;

        /// <summary>
        /// Warnings listed here get the Explicit policy and are merged with SilentWarnings into
        /// WarningPolicies below.
        /// </summary>
        static readonly string[] ExplicitWarnings = new[]
        {
            "switch"
        };

        /// <summary>
        /// Warning identifiers given the Silent policy; they are applied only when warnings are
        /// treated as errors.
        /// </summary>
        static readonly string[] SilentWarnings = new[]
        {
            "trigraphs",
            "tautological-compare",
            "invalid-offsetof",
            "unused-value",
            "null-conversion",
            "missing-declarations",
            "pragma-once-outside-header"
        };

        /// <summary>
        /// Built once at type initialization with the Silent entries first and the Explicit ones
        /// after them, giving eight entries.
        /// </summary>
        static WarningAndPolicy[] WarningPolicies { get; } = SilentWarnings.Select(id => new WarningAndPolicy(id, WarningPolicy.Silent)).Concat(
            ExplicitWarnings.Select(id => new WarningAndPolicy(id, WarningPolicy.Explicit))).ToArray();

        /// <summary>
        /// Adds Mac-specific dependencies to the shared runtime programs; every addition is
        /// conditioned on ForMyPlatform, so other platforms' builds are unaffected.
        /// </summary>
        public override void ConfigureReusableNativePrograms(ReusableNativePrograms reusableNativePrograms)
        {
            // Both runtime variants receive the same three frameworks and the time zone source.
            var nativePrograms = new[]
            {
                reusableNativePrograms.BigLibIL2CPP,
                reusableNativePrograms.TinyLibIL2CPP,
            };

            foreach (var nativeProgram in nativePrograms)
            {
                nativeProgram.Libraries.Add(ForMyPlatform, new[]
                {
                    new SystemFramework("Foundation"),
                    new SystemFramework("Security"),
                    new SystemFramework("CoreFoundation")
                });

                nativeProgram.Sources.Add(ForMyPlatform, $"{Il2CppDistributionDirectory}/libil2cpp/os/OSX/TimeZoneInfo.mm");
            }

            // The amd64 mach support source is added only when the toolchain architecture is x64,
            // so Arm64 builds of the debugger leave it out.
            reusableNativePrograms.MonoRuntimeDebugger.Sources.Add(ForMyPlatform, c => c.ToolChain.Architecture.IsX64,  $"{MonoSourcesDirectory}/utils/mach-support-amd64.c");
            // On this platform the eglib debugger program links the system iconv library.
            reusableNativePrograms.MonoEgLibRuntimeDebugger.Libraries.Add(ForMyPlatform, new[]
            {
                new SystemLibrary("iconv")
            });
        }

        public MacOSXBuildLogic(EnvironmentData data)
            : base(data)
        {
            
        }

        /// <summary>
        /// Condition for the clang sanitizer settings: it is true only for the Asan, Ubsan and Tsan
        /// configurations, so other builds such as plain Debug get no sanitizer flags.
        /// </summary>
        public System.Func<CompilationRequestConfiguration, bool> IsSanitizerEnabled => settings =>
                settings.CompilationSettings.Configuration == BuildConfiguration.Asan ||
                settings.CompilationSettings.Configuration == BuildConfiguration.Ubsan ||
                settings.CompilationSettings.Configuration == BuildConfiguration.Tsan;
               

        public override void ApplySettingsValidForAllPrograms(NativeProgram program)
        {
            
           // Strict overflow and strict aliasing optimizations are switched off for every gcc-like
           // compile on this platform.
           program.CompilerSettingsForGccLike().Add(ForMyPlatform, compiler => compiler
              .WithOptimization(StrictOverflowOptimization.Disabled)
              .WithOptimization(StrictAliasingOptimization.Disabled));

           // Only when TreatWarningsAsErrors is set, this class's policies are appended after the
           // compiler's existing ones rather than replacing them.
           program.CompilerSettings().Add(ForMyPlatform, config => config.CompilationSettings.TreatWarningsAsErrors, compiler => compiler
              .WithWarningPolicies(compiler.WarningPolicies.Concat(WarningPolicies).ToArray()));
            
            // all the gcc flags for clang still apply
            program.CompilerSettingsForClang().Add(ForMyPlatform, IsSanitizerEnabled, (config, compiler)  =>
            {
                // Abort-on-first-error is set before the switch, so every branch returns a
                // compiler that carries it.
                compiler = compiler.WithSanitizerAbortOnFirstError(true);
                // if a normal Debug build then we don't set any sanitizers
                switch (config.CompilationSettings.Configuration)
                {
                    case BuildConfiguration.Tsan:
                        return compiler.WithSanitizers(Sanitizer.Thread);

                    // let the native code know that the address sanitizer is active
                    case BuildConfiguration.Asan:
                        return compiler.WithSanitizers(Sanitizer.Address)
                            .WithDefines("IL2CPP_SANITIZE_ADDRESS=1");

                    // undefined sanitizer has lots of default functionality disabled
                    // relying on flags instead to determine what is checked.
                    // we don't consider floating point overflow undefined behaviour
                    // and don't care about vptr type checks
                    case BuildConfiguration.Ubsan:
                        return compiler.WithSanitizers(Sanitizer.UndefinedSanitizer)
                            .WithCustomFlags(
                                "-fno-sanitize=function",
                                "-fno-sanitize=vptr",
                                "-fno-sanitize=float-cast-overflow",
                                "-fno-sanitize=null",
                                "-fno-sanitize=alignment");
                    // Reached only if the predicate admits a configuration not handled above; the
                    // compiler then has abort-on-first-error and no sanitizer.
                    default:
                        return compiler;
                }
            });
        }

        /// <summary>
        /// Attaches per-file precompiled headers to the generated code, choosing the header
        /// directory by whether the big or the tiny runtime is in use.
        /// </summary>
        public override void ConfigureGeneratedCodeProgram(NativeProgram generatedCodeProgram)
        {
            // The sources are copied into a fresh collection so they can be flattened with ForAny
            // without touching the program's own list.
            var generatedCodeProgramSources = new CollectionWithConditions<NPath, NativeProgramConfiguration>();
            generatedCodeProgram.Sources.CopyTo(generatedCodeProgramSources);
            var allGeneratedCppFiles = generatedCodeProgramSources.ForAny();
            // Only .cpp files are in this subset, so the C++ header is attached to them and not to
            // .c files.
            var allGeneratedCppFiles_Cpp = allGeneratedCppFiles.Where(f => f.HasExtension(".cpp"));
            // The rest take the C header, so each file gets one precompiled header.
            var allGeneratedCppFiles_C = allGeneratedCppFiles.Where(f => !f.HasExtension(".cpp"));

            // Big lib il2cpp
            // C++ files use C++ precompiled headers
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfBigLibIl2Cpp, $"{BigLibIl2CppDir}/pch/pch-c.h", allGeneratedCppFiles_C);
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfBigLibIl2Cpp, $"{BigLibIl2CppDir}/pch/pch-cpp.hpp", allGeneratedCppFiles_Cpp);

            // Tiny lib il2cpp
            // C++ files use C++ precompiled headers
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfTinyLibIl2Cpp, $"{TinyLibIl2CppDir}/pch/pch-c.h", allGeneratedCppFiles_C);
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfTinyLibIl2Cpp, $"{TinyLibIl2CppDir}/pch/pch-cpp.hpp", allGeneratedCppFiles_Cpp);
        }

        /// <summary>
        /// Builds the opening of the failure message; the caller appends the installations it
        /// detected before throwing. Arm64 is shown as Apple Silicon, and other architectures by
        /// their DisplayName.
        /// </summary>
        private static string SystemRequirementsFor(
            Version xcodeMinVersion,
            Version platformSdkMinVersion,
            Architecture architecture)
        {
            return
                $"IL2CPP C++ code builder is unable to build C++ code. In order to build C++ code for Mac, you must have Xcode installed.\n" +
                $"Building for {(architecture.IsArm64 ? "Apple Silicon" : architecture.DisplayName)} requires Xcode {xcodeMinVersion} and Mac {platformSdkMinVersion} SDK." +
                "\n\n" +
                "Xcode needs to be installed in the /Applications directory and have a name matching Xcode*.app. Or be selected using xcode-select.\n" +
                "It's also possible to use /Library/Developer/CommandLineTools if those match the listed requirements.\n" +
                "\n" +
                "More information and installation instructions can be found here:\n" +
                "https://developer.apple.com/support/xcode/\n" +
                "\n" +
                "Specific Xcode versions can be downloaded here:\n" +
                "https://developer.apple.com/download/more/\n" +
                "\n";
        }

        /// <summary>
        /// Returns a Mac toolchain for the architecture, or throws ToolchainNotFoundException
        /// explaining what is missing.
        /// </summary>
        public override ToolChain UserAvailableToolchainFor(Architecture architecture)
        {
            // Fails fast when the host cannot build Mac code at all, before any search for Xcode.
            if (!MacSdk.LocatorFor(architecture).Dummy.SupportedOnHostPlatform)
                throw new ToolchainNotFoundException("C++ code builder is unable to build C++ code. Mac builds are not supported on this platform.");

            // Minimums depend on architecture: Arm64 needs Xcode 12.2 and SDK 11.0, and other
            // architectures need Xcode 9.4 and SDK 10.12.
            var xcodeMinVersion = architecture.IsArm64 ? new Version(12,2) : new Version(9, 4);
            var platformSdkMinVersion = architecture.IsArm64 ? new Version(11,0) : new Version(10, 12);
            // The requirements text is started here, so the failure branches only append their
            // findings.
            var builder = new StringBuilder(SystemRequirementsFor(xcodeMinVersion, platformSdkMinVersion, architecture));

            // The user default installation is placed first, nulls are dropped and duplicates
            // removed, so the default wins whenever it meets the minimum.
            var installedXcodes = XcodeInstallation.Locator.SystemInstalledSdks
                .Prepend(XcodeInstallation.Locator.UserDefault)
                .Where(s => s != null).Distinct().ToArray();
            // For example, with versions 11.0 and 12.4 installed on Arm64, 11.0 fails the 12.2
            // minimum and 12.4 is chosen.
            var xcodeInstallation = installedXcodes.FirstOrDefault(s => s.Version >= xcodeMinVersion);

            // Each rejected installation is listed to show why none qualified; if nothing was
            // found at all, the message holds only the requirements text.
            if (xcodeInstallation == null)
            {
                builder.AppendLine("Unable to detect any compatible Xcode installation!");
                foreach (var installation in installedXcodes)
                {
                    builder.AppendLine($" * Found Xcode {installation.Version} installation which doesn't match the minimum requirement of {xcodeMinVersion}");
                }

                builder.AppendLine();
                throw new ToolchainNotFoundException(builder.ToString());
            }

            var sdkId = XcodePlatformSdk.Identifier.MacOSX;
            var macLocator = XcodePlatformSdk.LocatorFor(sdkId);
            // The SDKs inside the chosen Xcode are searched first.
            var macSdk = macLocator.ScanForSystemInstalledSdks(xcodeInstallation).FirstOrDefault(s => s.Version >= platformSdkMinVersion);

            if (macSdk == null)
            {
                // Falls back to SDKs found anywhere on the system, again with the user default
                // first and duplicates removed.
                var sdkInstallations = macLocator.SystemInstalledSdks.Prepend(macLocator.UserDefault)
                    .Where(s => s != null).Distinct().ToArray();
                macSdk = sdkInstallations.FirstOrDefault(s => s.Version >= platformSdkMinVersion);

                if (macSdk == null)
                {
                    // The failure message lists every SDK that was found along with its version.
                    builder.AppendLine($"Unable to detect any compatible {sdkId} SDK!");
                    foreach (var installation in sdkInstallations)
                    {
                        builder.AppendLine($" * Found {sdkId} {installation.Version} SDK which doesn't match the minimum requirement of {platformSdkMinVersion}");
                    }

                    builder.AppendLine();
                    throw new ToolchainNotFoundException(builder.ToString());
                }
            }
            
            // Combines the chosen Xcode and SDK; the SDK may come from outside that Xcode when the
            // fallback search was used.
            var sdk = new MacSdk(xcodeInstallation, macSdk, architecture);
            // The SDK minimum is formatted with two components, for example 10.12, and passed with
            // libc++ as the standard library.
            return new MacToolchain(sdk, platformSdkMinVersion.ToString(2), StdLib.Cpp_libcpp);
        }
    }
}
