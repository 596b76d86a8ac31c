/*
 * How a property is written between its name and its value.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Defines how a property assigns its value.
    /// </summary>
    public enum AssignType
    {
        /// <summary>
        /// The value follows the name after a space: <c>name value</c>.
        /// </summary>
        None,

        /// <summary>
        /// The value follows the name after an equals sign: <c>name=value</c>.
        /// </summary>
        Equals
    }
}
