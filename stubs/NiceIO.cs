/*
 * Stand-in for the NiceIO path library, which no registry serves: only what this code calls.
 */
namespace NiceIO
{
    public class NPath
    {
    }
}
