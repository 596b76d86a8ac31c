/*
 * Holds the native programs that builds can share, set by code in this assembly through internal
 * setters.
 */
using Bee.NativeProgramSupport;

namespace Unity.IL2CPP.Bee.BuildLogic
{
    public class ReusableNativePrograms
    {
        /// <summary>
        /// A new array is built on each access, listing the seven programs in a fixed order; any
        /// program not yet set appears as null.
        /// </summary>
        public NativeProgram[] All => new NativeProgram[]
        {
            BigLibIL2CPP,
            TinyLibIL2CPP,
            BoehmGC,
            ZLib,
            XXHash,
            MonoEgLibRuntimeDebugger,
            MonoRuntimeDebugger
        };

        public NativeProgram BigLibIL2CPP { get; internal set; }
        public NativeProgram TinyLibIL2CPP { get; internal set; }
        public NativeProgram BoehmGC { get; internal set; }
        public NativeProgram ZLib { get; internal set; }
        public NativeProgram XXHash { get; internal set; }
        public NativeProgram MonoRuntimeDebugger { get; internal set; }
        public NativeProgram MonoEgLibRuntimeDebugger { get; internal set; }
    }
}
