// Stand-in for the NiceIO path library (not served by any registry). So far only the namespace,
// which files of the project import.
namespace NiceIO
{
}
