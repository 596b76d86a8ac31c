/*
 * Inputs are kept as plain public fields with no checks, so a caller can leave any request null
 * whatever Mode is set to.
 */
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.Data
{
    public class IL2CPPExeBuildProgramData
    {
        public Mode Mode;
        public EnvironmentData EnvironmentData;
        public CompilationRequest CompilationRequest;
        public ConversionRequest ConversionRequest;
        public SettingsForConversionAndCompilation SettingsForConversionAndCompilation;
        public bool ProfilerReport;
    }

    /// <summary>
    /// The listed order fixes the underlying values, so OnlyConvert is 0 and is the Mode of a new
    /// instance.
    /// </summary>
    public enum Mode
    {
        OnlyConvert,
        ConvertAndCompileThroughOldBuildcode,
        ConvertAndCompileThroughNativeProgram,
        OnlyCompileThroughNativeProgram
    }
}
