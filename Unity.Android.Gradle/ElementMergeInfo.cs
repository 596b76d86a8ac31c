/*
 * Gradle log entry for an element-level change. The message shows the event's enum name and the
 * element's path.
 */
namespace Unity.Android.Gradle
{
    internal class ElementMergeInfo : MergeStateInfo
    {
        internal ElementMergeInfo(string path, MergeStateInfoEvent infoEvent, BaseElement element, BaseElement newElement)
            : base(path, infoEvent, element, newElement) {}

        internal override string GenerateLogMessage()
        {
            var conflictString = Conflict && !Resolved ? "Conflict: " : "";
            return $"{conflictString}{Event} element {Path}";
        }
    }
}
