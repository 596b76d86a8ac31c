/*
 * The include lines of a settings file, one custom element per included project.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing the include statements of settings.gradle.
    /// </summary>
    public sealed class IncludeList : BaseBlock
    {
        public IncludeList() {}

        private IncludeList(IncludeList includeList) : base(includeList) {}

        /// <summary>
        /// Adds an include statement for the project with the given name.
        /// </summary>
        /// <param name="name">Project name, such as <c>:unityLibrary</c>.</param>
        public void AddPluginByName(string name)
        {
            AddElement(new Element($"include '{name}'"));
        }

        internal override BaseElement Clone()
        {
            return new IncludeList(this);
        }
    }
}
