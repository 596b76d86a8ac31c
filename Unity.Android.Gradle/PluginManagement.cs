/*
 * The pluginManagement block of a settings file. Its content is kept as custom elements.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing the pluginManagement block of settings.gradle.
    /// </summary>
    public sealed class PluginManagement : BaseBlock
    {
        public PluginManagement() : base("pluginManagement") {}

        private PluginManagement(PluginManagement block) : base(block) {}

        internal override BaseElement Clone()
        {
            return new PluginManagement(this);
        }
    }
}
