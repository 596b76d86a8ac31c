/*
 * Base for merge log entries. It holds the element ID, the event, the path, and the Conflict and
 * Resolved flags that MergeState sets. By default an entry is matched by its element ID's decimal
 * text.
 */
namespace Unity.Android.Gradle.Manifest
{
    abstract class MergeStateInfo
    {
        internal uint ElementId { get; }
        internal MergeStateInfoEvent Event { get; }
        internal abstract string GenerateLogMessage();
        internal string Path { get; }
        internal bool Conflict { get; set; } = false;
        internal bool Resolved {get; set;} = false;

        internal MergeStateInfo(uint elementId, string path, MergeStateInfoEvent infoEvent)
        {
            ElementId = elementId;
            Event = infoEvent;
            Path = path;
        }

        internal virtual bool MatchesID(string elementID)
        {
            return ElementId.ToString().Equals(elementID);
        }
    }
}
