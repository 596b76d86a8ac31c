/*
 * Base for gradle merge log entries. It holds the element ID, the event, the path, the dependency
 * IDs of both elements when the entry was made, and the Conflict and Resolved flags that MergeState
 * sets.
 */
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    internal abstract class MergeStateInfo
    {
        internal uint ElementId { get; }
        internal MergeStateInfoEvent Event { get; }
        internal string Path { get; }
        internal bool Conflict { get; set; }
        internal bool Resolved { get; set; }

        protected readonly List<uint> m_OldDependencies;
        protected readonly List<uint> m_NewDependencies;

        /// <param name="element">The element in the merge result.</param>
        /// <param name="newElement">The element merged into it, null when there is none.</param>
        internal MergeStateInfo(string path, MergeStateInfoEvent infoEvent, BaseElement element, BaseElement newElement)
        {
            ElementId = element.GetID();
            Event = infoEvent;
            Path = path;
            m_OldDependencies = element.GetElementDependenciesIDs().ToList();
            m_NewDependencies = newElement?.GetElementDependenciesIDs().ToList() ?? new List<uint>();
        }

        internal abstract string GenerateLogMessage();
    }
}
