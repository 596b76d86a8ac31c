/*
 * The module's extensions of the editor's icon, player settings, preferences and plugin importer
 * windows. They add nothing to the editor's defaults.
 */
using UnityEditor.Modules;

namespace UnityEditor.Android
{
    class AndroidPlatformIconProvider : IPlatformIconProvider
    {
    }

    class PlayerSettingsEditorExtension : ISettingEditorExtension
    {
    }

    class AndroidPreferenceWindowExtension : IPreferenceWindowExtension
    {
    }

    class AndroidPluginImporterExtension : IPluginImporterExtension
    {
    }
}
