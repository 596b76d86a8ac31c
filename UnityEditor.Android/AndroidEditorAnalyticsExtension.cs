/*
 * Adds the platform's build and player settings to a build analytics event as named parameters.
 * Each setting is read when the method is called and added as it is. The allowed autorotation
 * orientations are packed into a bitmask and added only when the default orientation is
 * autorotation.
 */
using UnityEditor.Build;
using UnityEditor.Analytics;
using UnityEngine;

namespace UnityEditor.Android
{
    class AndroidEditorAnalyticsExtension : EditorAnalyticsExtension
    {
        public override void AddExtraBuildAnalyticsFields(EditorAnalyticsEvent evt)
        {
            // The string keys become the event's field names, so renaming one changes what gets
            // reported.
            evt.AddParameter("build_mode", EditorUserBuildSettings.androidBuildType);
            evt.AddParameter("build_system", EditorUserBuildSettings.androidBuildSystem);
            evt.AddParameter("android_etc2_fallback", EditorUserBuildSettings.androidETC2Fallback);
            evt.AddParameter("android_min_sdk_ver", PlayerSettings.Android.minSdkVersion);
            evt.AddParameter("gamepad_supported_level", PlayerSettings.Android.androidGamepadSupportLevel);
            evt.AddParameter("android_tv_compatability", PlayerSettings.Android.androidTVCompatibility);
            evt.AddParameter("android_game", PlayerSettings.Android.androidIsGame);
            // Multi-threaded rendering is read through the per-target API using the Android named
            // build target, not through an Android-specific property.
            evt.AddParameter("multi_threaded_rendering", PlayerSettings.GetMobileMTRendering(NamedBuildTarget.Android));
            evt.AddParameter("build_app_bundle", EditorUserBuildSettings.buildAppBundle);
            evt.AddParameter("android_use_swappy", PlayerSettings.Android.optimizedFramePacing);
            evt.AddParameter("android_split_app_binary", PlayerSettings.Android.splitApplicationBinary);
            evt.AddParameter("android_target_architectures", PlayerSettings.Android.targetArchitectures);
            evt.AddParameter("android_target_devices", PlayerSettings.Android.androidTargetDevices);
            evt.AddParameter("android_fullscreen_mode", PlayerSettings.Android.fullscreenMode);
            evt.AddParameter("android_default_window_width", PlayerSettings.Android.defaultWindowWidth);
            evt.AddParameter("android_default_window_height", PlayerSettings.Android.defaultWindowHeight);
            evt.AddParameter("android_minimum_window_width", PlayerSettings.Android.minimumWindowWidth);
            evt.AddParameter("android_minimum_window_height", PlayerSettings.Android.minimumWindowHeight);
            evt.AddParameter("android_resizable_window", PlayerSettings.Android.resizableWindow);
            evt.AddParameter("android_play_dependency_reporting", PlayerSettings.Android.reportGooglePlayAppDependencies);
            evt.AddParameter("android_application_entry", PlayerSettings.Android.applicationEntry);
            evt.AddParameter("android_texture_compressions", PlayerSettings.Android.textureCompressionFormats);

            // The default orientation is always recorded. For any orientation other than
            // AutoRotation, no orientations_allowed field is sent.
            var defaultOrientation = PlayerSettings.defaultInterfaceOrientation;
            evt.AddParameter("default_orientation", defaultOrientation);
            if (defaultOrientation == UIOrientation.AutoRotation)
            {
                // Bit 0 is always set, so the mask is never zero even when no orientation is
                // allowed. Bits 1 to 4 mark portrait, upside-down portrait, landscape right and
                // landscape left.
                int allowedOrientations = 1;
                if (PlayerSettings.allowedAutorotateToPortrait)
                    allowedOrientations |= 1 << 1;
                if (PlayerSettings.allowedAutorotateToPortraitUpsideDown)
                    allowedOrientations |= 1 << 2;
                if (PlayerSettings.allowedAutorotateToLandscapeRight)
                    allowedOrientations |= 1 << 3;
                if (PlayerSettings.allowedAutorotateToLandscapeLeft)
                    allowedOrientations |= 1 << 4;

                // For example, allowing portrait and landscape left gives 1 | 2 | 16 = 19. With
                // nothing allowed, the value is 1.
                evt.AddParameter("orientations_allowed", allowedOrientations);
            }
        }
    }
}
