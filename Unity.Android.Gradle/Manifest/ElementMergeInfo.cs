/*
 * Log entry for an element-level change. The message shows the event's enum name and the element's
 * path.
 */
namespace Unity.Android.Gradle.Manifest
{
    class ElementMergeInfo : MergeStateInfo
    {
        internal ElementMergeInfo(uint elementId, string path, MergeStateInfoEvent infoEvent) : base(elementId, path, infoEvent) { }

        internal override string GenerateLogMessage()
        {
            var conflictString = Conflict ? "Conflict: " : "";
            return $"{conflictString}{Event} element {Path}";
        }
    }
}
