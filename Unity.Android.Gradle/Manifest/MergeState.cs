/*
 * Holds a merge's running log, its conflict list and the current element path, which is a
 * colon-joined list of unique names pushed and popped as the merge descends. Merges work on
 * clones, which copy the lists but share the entry objects, and fold them back with MergeLogs.
 * Setting Resolved or Conflict on an entry is therefore seen by every copy that holds it. Clash
 * checks search the log by path: a change is a conflict when an entry already exists for the same
 * attribute or child path or, in the wider check, for an enclosing element.
 */
using System.Linq;
using System;
using System.Collections.Generic;

namespace Unity.Android.Gradle.Manifest
{
    class MergeState
    {
        const string k_PathSeparator = ":";

        /// <summary>
        /// Cached join of m_PathList, rebuilt on every enter and exit.
        /// </summary>
        string m_Path = string.Empty;
        List<string> m_PathList = new List<string>();

        List<MergeStateInfo> m_Log = new List<MergeStateInfo>();
        List<MergeStateInfo> m_Conflicts = new List<MergeStateInfo>();
        List<string> m_UserResolvedConflicts = new List<string>();

        internal IReadOnlyList<MergeStateInfo> Log => m_Log;
        /// <summary>
        /// Only unresolved conflicts are exposed; resolved ones stay in m_Conflicts.
        /// </summary>
        internal IReadOnlyList<MergeStateInfo> Conflicts => m_Conflicts.Where(c => !c.Resolved).ToList();

        internal string GetPath() => string.Join(k_PathSeparator, m_PathList);
        /// <summary>
        /// Appends a child name to the cached path. At the root, where the path is empty,
        /// GetPath("manifest") gives ":manifest" with a leading separator, while GetPath() joins
        /// the list afresh without one.
        /// </summary>
        internal string GetPath(string name) => m_Path + k_PathSeparator + name;

        internal void EnterElement(BaseElement element)
        {
            m_PathList.Add(element.GetUniqueName());
            m_Path = string.Join(k_PathSeparator, m_PathList);
        }

        internal void ExitElement()
        {
            // Popping an empty path leaves it empty instead of throwing.
            if (m_PathList.Count > 0)
                m_PathList.RemoveAt(m_PathList.Count - 1);

            m_Path = string.Join(k_PathSeparator, m_PathList);
        }

        /// <summary>
        /// Searches wider than ElementWasChanged by also treating a logged change on any enclosing
        /// element as a change to this name.
        /// </summary>
        internal bool ElementOrParentWasChanged(string name)
        {
            // First go though all the elements in the log and check if this element was changed.
            if (ElementWasChanged(name))
                return true;

            // If we didn't find the exact path in the log, check if any of the parent elements were changed
            for (int i = m_PathList.Count - 1; i >= 0; i--)
            {
                // This is a plain suffix test on the path string, skipping attribute entries. For
                // example, while inside application, an element entry whose path ends with
                // "application" matches.
                if (Log.Any(l => l.GetType() != typeof(AttributeMergeInfo) && l.Path.EndsWith(m_PathList[i])))
                    return true;
            }

            return false;
        }

        internal bool ElementWasChanged(string name)
        {
            // First test: an attribute entry at the current path with this attribute name. Second
            // test: any entry whose path is the child path for this name. An empty or null name
            // skips the second test.
            if (Log.Any(l => l.Path.Equals(GetPath()) && l is AttributeMergeInfo attribute && attribute.AttributeName == name))
                return true;

            if (Log.Any(l => !string.IsNullOrEmpty(name) && l.Path.Equals(GetPath(name))))
                return true;

            return false;
        }

        internal void MergeLogs(MergeState mergeState)
        {
            // Entries already present are skipped, so folding back a clone that started from this
            // state's lists adds only the clone's new entries.
            m_Log.AddRange(mergeState.Log.Where(l => !m_Log.Contains(l)));
            m_Conflicts.AddRange(mergeState.m_Conflicts.Where(l => !m_Conflicts.Contains(l)));
            mergeState.m_Conflicts.ForEach(c => m_Conflicts.First(cc => cc == c).Conflict = c.Conflict);
        }

        internal void Add(MergeStateInfo info, string elementName, bool resolveConflicts, bool checkElementOnly)
        {
            var isConflict = checkElementOnly ? ElementWasChanged(elementName) : ElementOrParentWasChanged(elementName);
            // With resolveConflicts true, a clash is still only logged and never raised as a
            // conflict.
            if (!resolveConflicts & isConflict)
            {
                AddConflict(info);
            }
            else
                AddLog(info);
        }

        internal void AddLog(MergeStateInfo info)
        {
            m_Log.Add(info);
        }

        internal void AddConflict(MergeStateInfo info)
        {
            // A conflict is also written to the log, so later clash checks see it like any other
            // change.
            info.Conflict = true;
            m_Conflicts.Add(info);
            AddLog(info);
        }

        internal void ResolveConflict(uint elementId)
        {
            // Matching conflicts are flagged rather than removed, which hides them from Conflicts
            // while keeping them shared with clones.
            m_Conflicts.ForEach(c =>
            {
                if (c.ElementId == elementId)
                    c.Resolved = true;
            });
        }

        internal void ResolveConflict(uint elementId, MergeStateInfoEvent infoEvent)
        {
            m_Conflicts.ForEach(c =>
            {
                if (c.ElementId == elementId && c.Event == infoEvent)
                    c.Resolved = true;
            });
        }

        internal void ResolveConflict(string content)
        {
            // Custom-element conflicts are removed outright, matched by their content text.
            m_Conflicts.RemoveAll(c => c is CustomElementMergeInfo && ((CustomElementMergeInfo)c).Content.Equals(content));
        }

        public MergeState Clone()
        {
            return new MergeState()
            {
                m_Conflicts = new List<MergeStateInfo>(m_Conflicts),
                m_Log = new List<MergeStateInfo>(m_Log),
                m_PathList = new List<string>(m_PathList),
                m_Path = m_Path
            };
        }

        /// <summary>
        /// First throws if any requested ID is in m_UserResolvedConflicts. It then marks the first
        /// unresolved conflict matching each ID as resolved. An ID with no unresolved match throws,
        /// and IDs handled earlier in the same call stay marked.
        /// </summary>
        internal void ResolveConflicts(string fileName, IReadOnlyList<string> resolveIDs)
        {
            var alreadyResolved = m_UserResolvedConflicts.Where(r => resolveIDs.Any(nr => nr.Equals(r))).ToList();
            if (alreadyResolved.Count > 0)
            {
                string resolvedIds = String.Join(", ", alreadyResolved);
                throw new Exception($"{fileName}: Trying to resolve a conflict that was already resolved by another AndroidProjectFilesModifier. " +
                                    $"Element IDs that were already resolved: {resolvedIds}");
            }

            foreach (var resolveElementId in resolveIDs)
            {
                // IDs use MatchesID: the element ID's decimal text, or "elementId:attributeName"
                // for attribute entries.
                var conflict = Conflicts.FirstOrDefault(c => c.MatchesID(resolveElementId));
                if (conflict == null)
                    throw new Exception($"{fileName}: Trying to resolve a conflict on an element that does not have a conflict. Element ID: {resolveElementId}");

                conflict.Resolved = true;
                m_UserResolvedConflicts.Add(resolveElementId);
            }
        }
    }
}
