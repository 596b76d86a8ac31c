/*
 * Holds a gradle merge's running log, its conflict list and the stack of blocks the merge is in.
 * Merges work on clones, which copy the lists but share the entry objects, and fold them back with
 * MergeLogs. An element was changed when the log holds an entry for its ID; the wider check also
 * looks at the blocks on the stack.
 */
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    internal class MergeState
    {
        const string k_PathSeparator = ":";

        List<BaseElement> m_PathList = new List<BaseElement>();
        List<MergeStateInfo> m_Log = new List<MergeStateInfo>();
        List<MergeStateInfo> m_Conflicts = new List<MergeStateInfo>();

        internal IReadOnlyList<MergeStateInfo> Log => m_Log;

        /// <summary>
        /// Only unresolved conflicts are exposed.
        /// </summary>
        internal IReadOnlyList<MergeStateInfo> Conflicts => m_Conflicts.Where(c => !c.Resolved).ToList();

        internal string GetPath() => string.Join(k_PathSeparator, m_PathList.Select(e => e.GetUniqueName()));

        internal string GetPath(BaseElement element) => GetPath() + k_PathSeparator + element.GetUniqueName();

        internal void EnterElement(BaseElement element) => m_PathList.Add(element);

        internal void ExitElement()
        {
            if (m_PathList.Count > 0)
                m_PathList.RemoveAt(m_PathList.Count - 1);
        }

        internal bool ElementWasChanged() => m_PathList.Count > 0 && ElementWasChanged(m_PathList[m_PathList.Count - 1]);

        internal bool ElementWasChanged(BaseElement element) => m_Log.Any(l => l.ElementId == element.GetID());

        internal bool ElementOrParentWasChanged() => m_PathList.Any(ElementWasChanged);

        internal bool ElementOrParentWasChanged(BaseElement element) => ElementWasChanged(element) || ElementOrParentWasChanged();

        internal void MergeLogs(MergeState mergeState)
        {
            m_Log.AddRange(mergeState.m_Log.Where(l => !m_Log.Contains(l)));
            m_Conflicts.AddRange(mergeState.m_Conflicts.Where(c => !m_Conflicts.Contains(c)));
        }

        internal void AddLog(MergeStateInfo info) => m_Log.Add(info);

        internal void AddConflict(MergeStateInfo info)
        {
            info.Conflict = true;
            m_Conflicts.Add(info);
            AddLog(info);
        }

        internal void ResolveConflict(uint elementId) => m_Conflicts.ForEach(c => c.Resolved |= c.ElementId == elementId);

        internal MergeState Clone()
        {
            return new MergeState
            {
                m_PathList = new List<BaseElement>(m_PathList),
                m_Log = new List<MergeStateInfo>(m_Log),
                m_Conflicts = new List<MergeStateInfo>(m_Conflicts)
            };
        }
    }
}
