/*
 * Declares empty internal classes in UnityEngine and its nested namespaces; with no members beyond
 * the implicit constructor, they only give code in this assembly type names to reference.
 */
namespace UnityEngine
{
    internal class GUIText
    {
    }

    internal class GUIElement
    {
    }

    internal class GUILayer
    {
    }

    internal class GUITexture
    {
    }

    internal class ProceduralMaterial
    {
    }

    internal class ProceduralPropertyDescription
    {
    }

    internal class ProceduralTexture
    {
    }

    namespace Networking
    {
        internal class DownloadHandlerMovieTexture
        {
        }
    }

    namespace SearchService
    {
        internal class ObjectSelectorHandlerWithLabelsAttribute
        {
        }

        internal class ObjectSelectorHandlerWithTagsAttribute
        {
        }
    }
}

namespace UnityEngine
{
    namespace Bindings
    {
        /// <summary>
        /// The second UnityEngine block merges with the first, so this type's full name is
        /// UnityEngine.Bindings.ManagedSpanWrapper.
        /// </summary>
        internal class ManagedSpanWrapper
        {
        }
    }
}
