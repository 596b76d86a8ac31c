/*
 * Records one property change for the merge log. The constructor snapshots the property name and
 * the raw values of the old and new property, and GenerateLogMessage turns that snapshot into
 * text. The snapshot matters because the merger copies the new value into the old property after
 * creating the entry.
 */
namespace Unity.Android.Gradle
{
    internal class PropertyMergeInfo : MergeStateInfo
    {
        /// <summary>
        /// Gets value of previously added/removed property.
        /// </summary>
        string m_NewValue { get; }
        /// <summary>
        /// Gets value of property before being previously changed.
        /// </summary>
        string m_PreviousValue { get; }
        /// <summary>
        /// Gets name of property.
        /// </summary>
        string m_PropertyName { get; }

        /// <summary>
        /// A constructor used to generate Property merge change information.
        /// </summary>
        /// <param name="path">Element path in the merge result. This is required for easier change understanding.</param>
        /// <param name="infoEvent">Description to which event element was changed by merger.</param>
        /// <param name="property">A property that is modified by the event.</param>
        /// <param name="newProperty">A property with new values (<paramref name="infoEvent"/> is Add), nulled (<paramref name="infoEvent"/> is Remove) or with changed value (<paramref name="infoEvent"/> is Modify).</param>
        internal PropertyMergeInfo(string path, MergeStateInfoEvent infoEvent, BaseProperty property, BaseElement newProperty)
            : base(path, infoEvent, property, newProperty)
        {
            m_PropertyName = property.GetName();
            m_PreviousValue = property.GetRaw();
            m_NewValue = newProperty.GetRaw();
        }

        /// <summary>
        /// Generates a message transforming this log component into readable information or warning about merge progress.
        /// </summary>
        /// <returns></returns>
        internal override string GenerateLogMessage()
        {
            // Dependency lists become comma-joined text, or <None> when empty. These strings are
            // also compared below, so [3, 5] and [5, 3] count as different.
            var oldDependencies = m_OldDependencies.Count > 0 ? string.Join(", ", m_OldDependencies) : "<None>";
            var newDependencies = m_NewDependencies.Count > 0 ? string.Join(", ", m_NewDependencies) : "<None>";
            // The prefix appears only for conflicts that are not yet resolved.
            var conflictMessage = Conflict && !Resolved ? "Conflict: " : "";
            switch (Event)
            {
                case MergeStateInfoEvent.Adding:
                    return conflictMessage + $"Adding property: {m_PropertyName} with value: {m_NewValue} to: {Path}";

                case MergeStateInfoEvent.Removing:
                    return conflictMessage + $"Removing property: {m_PropertyName} with value: {m_PreviousValue} from: {Path}";

                case MergeStateInfoEvent.Modifying:
                    var logMessage = string.Empty;
                    // Each part is added only when it changed, so a Modifying entry with the same
                    // value and the same dependency text yields an empty string.
                    if (m_PreviousValue != m_NewValue)
                        logMessage += conflictMessage + $"Modifying property: {m_PropertyName} with previous value: {m_PreviousValue} to new value: {m_NewValue} in: {Path}";
                    if (oldDependencies != newDependencies)
                    {
                        if (!string.IsNullOrEmpty(logMessage))
                            logMessage += "\n";
                        logMessage += $"Changing element dependencies from elements with IDs: [{oldDependencies}] to: [{newDependencies}]";
                    }
                    return logMessage;

                default:
                    // Any other event gets a fixed message without the conflict prefix.
                    return $"Unable to generate log while working with Property: {m_PropertyName} in Element: {Path}";
            }
        }
    }
}
