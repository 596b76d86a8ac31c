/*
 * Models a module's build.gradle (launcher, unityLibrary or another library). Its content is kept as custom elements, read with Parse and written back with
 * ToString.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a module's build.gradle (launcher, unityLibrary or another library) file used in the build.
    /// </summary>
    public sealed class ModuleBuildGradleFile : BaseGradleFile
    {
        public ModuleBuildGradleFile() {}

        private ModuleBuildGradleFile(ModuleBuildGradleFile file) : base(file) {}

        internal override BaseElement Clone()
        {
            var clone = new ModuleBuildGradleFile(this);
            GradleUtils.SetCopiedDependencies(clone);
            return clone;
        }
    }
}
