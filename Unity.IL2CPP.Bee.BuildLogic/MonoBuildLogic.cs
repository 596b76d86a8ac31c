/*
 * Creates the native programs of the Mono debugger that the big runtime links when the debugger
 * is compiled: eglib, and the debugger runtime built on eglib and the collector. Sources come
 * from the Mono folder of the distribution; the platform-specific files (named -win32 or mach-)
 * are left out here and added by the platform logics under their own condition.
 */
using System.Linq;
using Bee.NativeProgramSupport;
using NiceIO;

namespace Unity.IL2CPP.Bee.BuildLogic
{
    internal class MonoBuildLogic
    {
        private static readonly string[] C = { "c" };

        private NPath MonoSourcesDirectory { get; }

        public MonoBuildLogic(NPath il2CppDistributionDirectory)
        {
            MonoSourcesDirectory = il2CppDistributionDirectory.Combine("external/mono/mono");
        }

        private static NPath[] CommonSourcesIn(NPath directory) =>
            directory.Files(C, false).Where(f => !f.FileName.Contains("-win32") && !f.FileName.StartsWith("mach-")).ToArray();

        public NativeProgram CreateEgLibProgram() => new NativeProgram("eglib")
        {
            Sources = { CommonSourcesIn(MonoSourcesDirectory.Combine("eglib")) },
            PublicIncludeDirectories = { MonoSourcesDirectory.Combine("eglib"), MonoSourcesDirectory.Parent }
        };

        public NativeProgram CreateRuntimeDebuggerProgram(ILibrary boehmGc, ILibrary eglib)
        {
            var program = new NativeProgram("mono-debugger")
            {
                Sources = { MonoSourcesDirectory.Combine("mini/debugger-agent.c"), CommonSourcesIn(MonoSourcesDirectory.Combine("utils")) },
                IncludeDirectories = { MonoSourcesDirectory, MonoSourcesDirectory.Combine("mini") },
                Defines = { "RUNTIME_IL2CPP", "IL2CPP_MONO_DEBUGGER=1" }
            };
            program.Libraries.Add(boehmGc, eglib);
            return program;
        }
    }
}
