/*
 * Exception type with only a message constructor, no inner exception or extra data.
 */
using Bee.NativeProgramSupport.Building;

namespace Unity.IL2CPP.Bee.BuildLogic
{
    public class ToolchainNotFoundException : System.Exception
    {
        public ToolchainNotFoundException(string message) : base(message)
        {
        }
    }
}
