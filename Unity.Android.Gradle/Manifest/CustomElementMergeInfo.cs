/*
 * Log entry for a change to a custom element. Its element ID is always 0, and the entry is
 * identified by its content text instead.
 */
namespace Unity.Android.Gradle.Manifest
{
    class CustomElementMergeInfo : MergeStateInfo
    {
        internal string Content { get; }

        internal CustomElementMergeInfo(string path, MergeStateInfoEvent infoEvent, string content) : base(0, path, infoEvent)
        {
            Content = content;
        }

        internal override string GenerateLogMessage()
        {
            var conflictString = Conflict ? "Conflict: " : "";
            return $"{conflictString}{Event} custom element: {Content} in: {Path}";
        }
    }
}
