/*
 * Log entry for one attribute change on an element. It carries the attribute name and its old and
 * new values so the message can show both.
 */
namespace Unity.Android.Gradle.Manifest
{
    class AttributeMergeInfo : MergeStateInfo
    {
        string NewValue { get; }
        string PreviousValue { get; }
        internal string AttributeName { get; }

        internal AttributeMergeInfo(uint elementId, string path, MergeStateInfoEvent infoEvent, string attribute, string oldValue, string newValue) :
            base(elementId, path, infoEvent)
        {
            AttributeName = attribute;
            PreviousValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Known events get a "Conflict: " prefix when the entry is flagged. Any other event value
        /// yields a fallback message without the prefix.
        /// </summary>
        internal override string GenerateLogMessage()
        {
            var conflictString = Conflict ? "Conflict: " : "";
            switch (Event)
            {
                case MergeStateInfoEvent.Adding:
                {
                    return $"{conflictString}Adding attribute: {AttributeName} with value: {NewValue} to: {Path}";
                }
                case MergeStateInfoEvent.Removing:
                {
                    return $"{conflictString}Removing attribute: {AttributeName} with value: {PreviousValue} from: {Path}";
                }
                case MergeStateInfoEvent.Modifying:
                {
                    return $"{conflictString}Modifying attribute: {AttributeName} with previous value: {PreviousValue} to new value: {NewValue} in: {Path}";
                }
                default:
                    return $"Unable to generate log while working with Attribute: {AttributeName} in Element: {Path}";
            }
        }

        /// <summary>
        /// An attribute conflict is addressed as the element ID and attribute name joined by a
        /// colon; for example, element 12 and attribute label give "12:label".
        /// </summary>
        internal override bool MatchesID(string elementID)
        {
            return $"{ElementId}:{AttributeName}".Equals(elementID);
        }
    }
}
