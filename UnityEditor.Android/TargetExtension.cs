/*
 * Plugs the Android platform into the editor by overriding the platform support module hooks.
 * OnLoad registers the icon provider, quit-time cleanup for Gradle and ADB, and handlers for SDK
 * root and USB changes, then builds a target scanner around the cached deployment targets
 * extension, which rescans after each build window target fetch; OnUnload removes the same
 * handlers. USB or SDK changes flow through OnUsbDevicesChanged in the discovery part of this
 * class (TargetExtension.DeviceDiscovery.cs). CreateDevice
 * then looks up a proxy from AndroidExtensionData.Proxies by id. Most Create methods hand out one
 * lazily created extension per module, and the build window is shared through a static field.
 */
using UnityEditor;
using UnityEditor.DeploymentTargets;
using UnityEditor.Build;
using UnityEditor.Modules;
using UnityEditor.Hardware;
using System.IO;
using UnityEngine;

namespace UnityEditor.Android
{
    /// <summary>
    /// Redefine DefaultPlatformSupportModule class as we want to hook up its OnLoad()/OnUnload() functions.
    /// This allows us to register our Gradle and ADB cleanup code into cleanup of Android Module upon Editor closure.
    /// </summary>
    internal partial class TargetExtension : DefaultPlatformSupportModule
    {
        private AndroidPluginImporterExtension m_PluginImporterExtension;
        private AndroidDeploymentTargetsExtension m_DeploymentTargetsExtension;
        private AndroidEditorAnalyticsExtension m_EditorAnalyticsExtension;
        /// <summary>
        /// Built from the static m_PlayerPackage, which the runtime initializes before any instance
        /// field initializer runs, so both paths point into the Android playback engine directory.
        /// </summary>
        private string[] m_AdditionalAssemblies = new string[]
        {
            Path.Combine(m_PlayerPackage, "Unity.Android.Types.dll"),
            Path.Combine(m_PlayerPackage, "Unity.Android.Gradle.dll")
        };
        private static readonly string m_PlayerPackage = BuildPipeline.GetPlaybackEngineDirectory(BuildTarget.Android, BuildOptions.None);
        private TargetScanWorker m_TargetScanner;

        /// <summary>
        /// SessionState survives script reloads but not an editor restart, so the default of true
        /// marks the first OnLoad of an editor session.
        /// </summary>
        private const string k_ExtensionEditorStartupKey = "AndroidExtensionModuleStartupUsbScan";
        private static AndroidBuildWindowExtension s_BuildWindow;

        /// <summary>
        /// Passing null counts as zero USB devices, so a changed SDK root goes through the same
        /// refresh check as a device change.
        /// </summary>
        private void OnRootPathChanged(AndroidRoot root)
        {
            OnUsbDevicesChanged(null);
        }

        public override string[] AssemblyReferencesForUserScripts
        {
            get
            {
                return m_AdditionalAssemblies;
            }
        }

        public override string[] AssemblyReferencesForEditorCsharpProject
        {
            get
            {
                // Editor C# projects get the same two Android assemblies as user scripts.
                return AssemblyReferencesForUserScripts;
            }
        }

        public override void OnLoad()
        {
            PlayerSettings.RegisterPlatformIconProvider(ref NamedBuildTarget.Android, new AndroidPlatformIconProvider());
            EditorApplication.editorApplicationQuit += GradleWrapper.CleanupGradle;
            EditorApplication.editorApplicationQuit += ADB.CleanupADB;
            AndroidSDKRoot.GetInstance().OnRootPathChanged += OnRootPathChanged;
            Usb.DevicesChanged += OnUsbDevicesChanged;

            // Uses the cached deployment targets extension, so the scanner and OnUsbDevicesChanged
            // share one instance.
            m_TargetScanner = new TargetScanWorker(this.TargetName, CreateDeploymentTargetsExtension());

            // Only the first load in a session scans straight away; the flag is cleared first, so
            // later reloads skip this scan.
            if (SessionState.GetBool(k_ExtensionEditorStartupKey, true))
            {
                SessionState.SetBool(k_ExtensionEditorStartupKey, false);
                OnUsbDevicesChanged(null);
            }

            // Every target fetch in the build window also starts an async scan.
            AndroidBuildWindowExtension.AfterFetchTargets += m_TargetScanner.ScanAsync;
        }

        public override void OnUnload()
        {
            // Unhooked before Dispose, so the build window cannot start a scan on a disposed
            // scanner.
            AndroidBuildWindowExtension.AfterFetchTargets -= m_TargetScanner.ScanAsync;
            m_TargetScanner.Dispose();

            EditorApplication.editorApplicationQuit -= GradleWrapper.CleanupGradle;
            EditorApplication.editorApplicationQuit -= ADB.CleanupADB;
            Usb.DevicesChanged -= OnUsbDevicesChanged;
            AndroidSDKRoot.GetInstance().OnRootPathChanged -= OnRootPathChanged;
        }


        /// <summary>
        /// Create the AndroidDeviceProxy that will act as the proxy for the android device (deviceId)
        /// </summary>
        /// <param name="deviceId">The id of the device to work with</param>
        /// <returns>AndroidDeviceProxy for the specified device</returns>
        public override IDevice CreateDevice(string deviceId)
        {
            // Returns the first proxy whose Id equals deviceId; proxies exist only for devices a
            // scan has already found.
            var androidDeviceProxy = AndroidExtensionData.Proxies.Find(x => x.Id == deviceId);
            if (androidDeviceProxy != null)
                return androidDeviceProxy;

            // The deviceId is passed as a format argument for the message placeholder.
            throw new AndroidDeviceNotFoundException("Requested Android Device ({0}) could not be found. Are you sure it is connected?", deviceId);
        }

        public override string TargetName
        {
            get { return "Android"; }
        }

        public override string JamTarget
        {
            get { return "AndroidEditorExtensions"; }
        }


        /// <summary>
        /// Mandatory CreateXXX functions for all platform modules in order to properly plug the functionality in Unity Editor.
        /// </summary>

        public override IBuildPostprocessor CreateBuildPostprocessor()
        {
            return new AndroidBuildPostprocessor();
        }

        public override ISettingEditorExtension CreateSettingsEditorExtension()
        {
            return new PlayerSettingsEditorExtension();
        }

        public override IPreferenceWindowExtension CreatePreferenceWindowExtension()
        {
            return new AndroidPreferenceWindowExtension();
        }

        public override IScriptingImplementations CreateScriptingImplementations()
        {
            // Mono/IL2CPP - every target platform has such option
            return new AndroidScriptingImplementations();
        }

        /// <summary>
        /// Plugin Importer Settings Dialog
        /// </summary>
        public override IPluginImporterExtension CreatePluginImporterExtension()
        {
            // Created on first request and reused after that, so every caller on this module gets
            // the same importer extension.
            return m_PluginImporterExtension ?? (m_PluginImporterExtension = new AndroidPluginImporterExtension());
        }

        /// <summary>
        /// BuildWindow GUI 
        /// </summary>
        public override IBuildWindowExtension CreateBuildWindowExtension()
        {
            // Static, so all module instances in the domain share one build window extension, as
            // does the static AfterFetchTargets event used in OnLoad.
            return s_BuildWindow ?? (s_BuildWindow = new AndroidBuildWindowExtension());
        }

        /// <summary>
        /// Run/Player Device Selection Dialog
        /// </summary>
        public override IDeploymentTargetsExtension CreateDeploymentTargetsExtension()
        {
            // Cached so OnLoad, OnUsbDevicesChanged and the editor all work with one deployment
            // targets extension and its state.
            return m_DeploymentTargetsExtension ?? (m_DeploymentTargetsExtension = new AndroidDeploymentTargetsExtension());
        }

        /// <summary>
        /// Additional* Import Settings GUI (the GUI added is texture compression settings per target platform)
        /// Unity editor shows an 'advanced' popup menu in the preview gui for texture import settings
        /// </summary>
        public override ITextureImportSettingsExtension CreateTextureImportSettingsExtension()
        {
            // Cached in the textureSettingsExtension field, so repeated calls return one instance.
            return textureSettingsExtension ?? (textureSettingsExtension = new AndroidTextureImportSettingsExtension());
        }

        public override IEditorAnalyticsExtension GetEditorAnalyticsExtension()
        {
            // Created on first request and reused on later calls.
            return m_EditorAnalyticsExtension ?? (m_EditorAnalyticsExtension = new AndroidEditorAnalyticsExtension());
        }
    }
}
