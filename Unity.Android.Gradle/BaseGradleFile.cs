/*
 * Root type of a file tree, where conflict resolutions forwarded from descendants end up. The
 * override below stores each resolved ID in a set instead of passing it on, and ResolvedElements
 * returns a copy of that set as a list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a generic gradle file.
    /// On initialization, the child class needs to add supported <see cref="Property"/> and <see cref="Element"/> to be part of the default elements.
    /// this is required since we need to retain the element order once written back to gradle file.
    /// </summary>
    public abstract class BaseGradleFile : BaseBlock
    {
        /// <summary>
        /// Gets the list of user resolve elements by using <see cref="BaseElement.ResolveConflict()"/> on tree of elements.
        /// </summary>
        internal IReadOnlyList<uint> ResolvedElements => m_ResolvedElements.ToList();

        /// <summary>
        /// Being a set, it stores an ID resolved twice only once, and the list order follows the
        /// set, so it is not guaranteed.
        /// </summary>
        private readonly HashSet<uint> m_ResolvedElements = new HashSet<uint>();

        /// <summary>
        /// Default constructor, used to create a new gradle file with unnamed property element.
        /// </summary>
        protected BaseGradleFile() {}

        /// <summary>
        /// A constructor which name is specified when object is created.
        /// </summary>
        /// <param name="blockName">see <see cref="BaseBlock(string)"/></param>
        protected BaseGradleFile(string blockName) : base(blockName) {}

        /// <summary>
        /// Copy constructor of BaseGradleFile.
        /// </summary>
        /// <param name="block"></param>
        protected BaseGradleFile(BaseGradleFile block) : base(block) {}

        /// <summary>
        /// A override of <see cref="BaseElement.ResolveConflict"/> for adding resolved elements to this tree.
        /// Used internaly by merger.
        /// </summary>
        /// <param name="elementId"></param>
        protected override void ResolveConflict(uint elementId)
        {
            // The base is not called, so resolution stops here instead of going on to a cached
            // parent.
            m_ResolvedElements.Add(elementId);
        }
    }
}
