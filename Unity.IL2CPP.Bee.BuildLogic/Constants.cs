/*
 * Annotations of the converter's actions in the build graph.
 */
namespace Unity.IL2CPP.Bee.BuildLogic
{
    public static class Constants
    {
        public const string IL2CPPCodeGenAnnotation = "IL2CPP_CodeGen";
        public const string IL2CPPCodeGenAndCompileAnnotation = "IL2CPP_CodeGenAndCompile";
    }
}
