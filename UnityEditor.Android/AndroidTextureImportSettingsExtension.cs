/*
 * Adds Android-specific controls to the texture import platform settings, after the default
 * controls drawn by the base class. A warning is shown when the chosen format falls in the ASTC
 * HDR range. A popup then lets the user override the ETC2 fallback. The popup's labels are paired
 * by index with kAndroidETC2FallbackOverrideValues, and a changed choice is written through the
 * model's SetAndroidETC2FallbackOverrideForAll.
 */
using System;
using UnityEditor.Modules;
using UnityEngine;

namespace UnityEditor.Android
{
    internal class AndroidTextureImportSettingsExtension : DefaultTextureImportSettingsExtension
    {
        readonly GUIContent overrideETC2Fallback = EditorGUIUtility.TrTextContent("Override ETC2 fallback");
        /// <summary>
        /// IntPopup pairs these labels with kAndroidETC2FallbackOverrideValues by position, so
        /// their order and count have to match that array.
        /// </summary>
        readonly GUIContent[] overrideETC2FallbackOptions =
        {
            EditorGUIUtility.TrTextContent("Use build settings"),
            EditorGUIUtility.TrTextContent("32-bit"),
            EditorGUIUtility.TrTextContent("16-bit"),
            EditorGUIUtility.TrTextContent("32-bit (half resolution)")
        };

        readonly string astchdrWarning = L10n.Tr("ASTC HDR formats are supported only on GPUs with GL_KHR_texture_compression_astc_hdr.\nAt runtime on unsupported devices, depending on the presence of an alpha channel, Unity decompresses the texture to RGB9E5 or half precision floating-point RGBA.");

        public override void ShowImportSettings(BaseTextureImportPlatformSettings baseEditor)
        {
            base.ShowImportSettings(baseEditor);

            // Android: we support ASTC HDR textures - need to show warning that they're not supported by all GPUs
            int textureFormat = (int)baseEditor.model.platformTextureSettings.format;
            // Every format whose numeric value lies between ASTC_HDR_4x4 and ASTC_HDR_12x12
            // inclusive gets the warning.
            if (textureFormat >= (int)TextureImporterFormat.ASTC_HDR_4x4 && textureFormat <= (int)TextureImporterFormat.ASTC_HDR_12x12)
                EditorGUILayout.HelpBox(astchdrWarning, MessageType.Warning);

            EditorGUI.BeginChangeCheck();
            // This is a position in the value array, not the stored enum value, and it is -1 when
            // the stored value is not in the array.
            int prevSetting = Array.IndexOf(TextureImportPlatformSettings.kAndroidETC2FallbackOverrideValues, (int)baseEditor.model.platformTextureSettings.androidETC2FallbackOverride);
            int curSetting = prevSetting;

            // safety net in case we get saved value missing from array
            if (curSetting < 0) curSetting = 0;

            curSetting = EditorGUILayout.IntPopup(
                overrideETC2Fallback,
                curSetting, overrideETC2FallbackOptions, TextureImportPlatformSettings.kAndroidETC2FallbackOverrideValues);

            // Writing happens only when the GUI reports a change and the selection differs from
            // the previous one, so reselecting the same entry leaves the settings untouched.
            if (EditorGUI.EndChangeCheck() && curSetting != prevSetting)
            {
                baseEditor.model.SetAndroidETC2FallbackOverrideForAll((AndroidETC2FallbackOverride)TextureImportPlatformSettings.kAndroidETC2FallbackOverrideValues[curSetting]);
            }
        }
    }
}
