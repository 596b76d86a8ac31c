/*
 * Models the project level build.gradle. Its content is kept as custom elements, read with Parse and written back with
 * ToString.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing the project level build.gradle file used in the build.
    /// </summary>
    public sealed class ProjectLevelBuildGradleFile : BaseGradleFile
    {
        public ProjectLevelBuildGradleFile() {}

        private ProjectLevelBuildGradleFile(ProjectLevelBuildGradleFile file) : base(file) {}

        internal override BaseElement Clone()
        {
            var clone = new ProjectLevelBuildGradleFile(this);
            GradleUtils.SetCopiedDependencies(clone);
            return clone;
        }
    }
}
