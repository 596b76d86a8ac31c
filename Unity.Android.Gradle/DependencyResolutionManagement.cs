/*
 * The dependencyResolutionManagement block of a settings file. Its content is kept as custom elements.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing the dependencyResolutionManagement block of settings.gradle.
    /// </summary>
    public sealed class DependencyResolutionManagement : BaseBlock
    {
        public DependencyResolutionManagement() : base("dependencyResolutionManagement") {}

        private DependencyResolutionManagement(DependencyResolutionManagement block) : base(block) {}

        internal override BaseElement Clone()
        {
            return new DependencyResolutionManagement(this);
        }
    }
}
