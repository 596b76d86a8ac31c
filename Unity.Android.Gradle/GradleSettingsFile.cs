/*
 * Models the settings file as a root block with three default blocks: an include list, plugin
 * management and dependency resolution management. Public access goes through
 * GetElementWithValidation, the copy constructor clones the same three blocks, and
 * SetCustomElementIfSupported lets parsing route include lines into the include list.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Represents settings.gradle.kt and settings.gradle file used in the build.
    /// </summary>
    public sealed class GradleSettingsFile : BaseGradleFile
    {
        private IncludeList m_IncludeList;
        private readonly PluginManagement m_PluginManagement;
        private readonly DependencyResolutionManagement m_DependencyResolutionManagement;

        /// <summary>
        /// Gets the include block .
        /// Used to define all project that exist in Gradle build. IncludeList will always contain unityLibrary and may contain other Android libraries.
        /// </summary>
        public IncludeList IncludeList => GetElementWithValidation<IncludeList>(m_IncludeList);

        /// <summary>
        /// Gets the pluginManagement block.
        /// </summary>
        public PluginManagement PluginManagement => GetElementWithValidation<PluginManagement>(m_PluginManagement);

        /// <summary>
        /// Gets the dependencyResolutionManagement block.
        /// </summary>
        public DependencyResolutionManagement DependencyResolutionManagement => GetElementWithValidation<DependencyResolutionManagement>(m_DependencyResolutionManagement);

        /// <summary>
        /// A constructor for exported settings.gradle.kts or settings.gradle.
        /// </summary>
        public GradleSettingsFile()
        {
            m_IncludeList = InitDefaultElement(new IncludeList());
            m_PluginManagement = InitDefaultElement(new PluginManagement());
            m_DependencyResolutionManagement = InitDefaultElement(new DependencyResolutionManagement());
        }

        // A constructor used to clone an existing one
        private GradleSettingsFile(GradleSettingsFile gradleSettingsFile) : base(gradleSettingsFile)
        {
            // Mirrors the public constructor; a default block missing here would stay null on
            // clones.
            m_IncludeList = CloneDefaultElement(gradleSettingsFile.m_IncludeList);
            m_PluginManagement = CloneDefaultElement(gradleSettingsFile.m_PluginManagement);
            m_DependencyResolutionManagement = CloneDefaultElement(gradleSettingsFile.m_DependencyResolutionManagement);
        }

        /// <summary>
        /// Creates a deep copy of this element.
        /// All elements <see cref="BaseElement.m_UserModified"/> variable is copied to th clone to differentiate if copy will be used for written unmodified template or for export into full gradle build.
        /// </summary>
        /// <returns>A clone element</returns>
        internal override BaseElement Clone()
        {
            var clone = new GradleSettingsFile(this);
            GradleUtils.SetCopiedDependencies(clone);
            return clone;
        }

        /// <summary>
        /// A metod used in <see cref="BaseBlock.Parse"/> to handle Custom element. If <paramref name="content"/> begins with word include followed by a quoted name,
        /// that name is added to <see cref="IncludeList"/>. If <paramref name="content"/> contains the includes placeholder, it is added to <see cref="IncludeList"/> as a custom element.
        /// </summary>
        /// <param name="content">Content to be parsed.</param>
        /// <returns>The include list if content is supported, null otherwise.</returns>
        internal override BaseElement SetCustomElementIfSupported(string content)
        {
            // KtsPattern matches an include statement and GroovyPattern a placeholder line, and
            // they are tested in that order.
            string KtsPattern = "include ";
            string GroovyPattern = "**INCLUDES**";

            if (content.StartsWith(KtsPattern))
            {
                // Example: "include 'unityLibrary'" leaves "'unityLibrary'", which the quote test
                // below trims to unityLibrary.
                var includedName = content.Substring(KtsPattern.Length, content.Length - KtsPattern.Length);

                if (includedName.StartsWith('\'') && includedName.EndsWith('\''))
                {
                    // Trim removes every leading and trailing quote character, not just one pair.
                    includedName = includedName.Trim('\'');
                    m_IncludeList.AddPluginByName(includedName);
                    return m_IncludeList;
                }

                if (includedName.StartsWith('\"') && includedName.EndsWith('\"'))
                {
                    includedName = includedName.Trim('\"');
                    m_IncludeList.AddPluginByName(includedName);
                    return m_IncludeList;
                }
            }
            else if (content.Contains(GroovyPattern))
            {
                // The whole line is kept as one custom element inside the include list.
                m_IncludeList.AddElement(new Element(content));
                return m_IncludeList;
            }

            // Also reached for an include line with an unquoted name, such as "include foo", since
            // the placeholder test sits in the else branch.
            return null;
        }
    }
}
