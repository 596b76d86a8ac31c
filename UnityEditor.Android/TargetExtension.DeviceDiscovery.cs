/*
 * Device discovery part of the Android platform module (load, unload and the factories are in
 * TargetExtension.cs). A USB change or SDK path change triggers device discovery. Discovery
 * asks the deployment targets extension for connected devices, retrying behind a progress bar,
 * then rebuilds the shared AndroidExtensionData.Proxies list. Cached proxies are reused by id, and
 * reverse port forwarding is set up for new devices. CreateDevice later hands out only proxies
 * from that list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEditor.Build;
using UnityEditor.DeploymentTargets;
using UnityEditor.Hardware;
using UnityEditor.Modules;
using UnityEditorInternal;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace UnityEditor.Android
{
    partial class TargetExtension : DefaultPlatformSupportModule
    {
        private const int k_MaxRetries = 6;
        /// <summary>
        /// Milliseconds slept before each attempt, so a scan that never settles sleeps 6 × 500 =
        /// 3000 ms in total.
        /// </summary>
        private const int k_RetryDelay = 500;
        private const string k_ScanBarTitle = "Android Extension";
        private const string k_ScanBarContent = "Scanning for USB devices";
        /// <summary>
        /// Each attempt advances the bar by 1/6 (about 0.167); the values shown are 0, 1/6, …, 5/6.
        /// </summary>
        private const float k_IterStep = 1f / k_MaxRetries;

        /// <summary>
        /// The loop stops as soon as the target count differs from the current proxy count, which
        /// still holds the previous scan's proxies at this point. For example, with 2 cached
        /// proxies and a third device that ADB lists only on the second attempt, the scan stops
        /// there; when the counts never differ, all six attempts run and the last result is
        /// returned.
        /// </summary>
        private System.Collections.Generic.List<DeploymentTargetIdAndStatus> GetTargetsWithRetries(IDeploymentTargetsExtension ex)
        {
            float curProgress = 0;
            var ctx = ex.GetMainThreadContext(true);
            System.Collections.Generic.List<DeploymentTargetIdAndStatus> targets = null;
            var sw = Stopwatch.StartNew();

            // Android Debug Bridge is flaky. Multiple scan attempts might be needed.
            for (var i = k_MaxRetries; i > 0; i--)
            {
                EditorUtility.DisplayProgressBar(k_ScanBarTitle, k_ScanBarContent, curProgress);
                curProgress += k_IterStep;
                // Wait, adb devices command is expensive
                Thread.Sleep(k_RetryDelay);
                targets = ex.GetKnownTargets(ctx);
                if (targets.Count != AndroidExtensionData.Proxies.Count)
                    break;
            }

            EditorUtility.ClearProgressBar();
            sw.Stop();
            Console.WriteLine($"Android Extension - Scanning For ADB Devices {sw.ElapsedMilliseconds} ms");
            return targets;
        }

        public void OnUsbDevicesChanged(UsbDevice[] usbDevices)
        {
            IDeploymentTargetsExtension ex = CreateDeploymentTargetsExtension();
            var ctx = (AndroidDeploymentTargetsExtension.AndroidDeploymentTargetsMainThreadContext)ex.GetMainThreadContext(true);
            if (ctx == null) // ADB not available.
            {
                // Clearing the proxies and publishing an empty device list removes stale devices
                // when ADB cannot be reached.
                AndroidExtensionData.Proxies.Clear();
                DevDeviceList.Update(TargetName, new DevDevice[] { });
                return;
            }

            // This event is fired a bunch of times at startup and when it does, only the number of devices is passed in the usbDevices array.
            // We can check that count before rescanning EditorDevices (a very costly operation) to ensure this is even worth doing.
            var deviceCount = usbDevices == null ? 0 : usbDevices.Length;
            // The costly scan is skipped whenever ShouldRefresh returns false for this device
            // count.
            if(!AndroidExtensionData.ShouldRefresh(deviceCount))
                return;
            
            PublishDevices(TargetName, ctx, GetTargetsWithRetries(ex));
        }

        /// <summary>
        /// Lists the targets as the platform's devices and rebuilds the proxies for them; the
        /// build window's target scanner publishes its scans through here too.
        /// </summary>
        internal static void PublishDevices(string targetName, AndroidDeploymentTargetsExtension.AndroidDeploymentTargetsMainThreadContext ctx, System.Collections.Generic.List<DeploymentTargetIdAndStatus> targets)
        {
            // Snapshotting before clearing lets proxies of devices that are still present be kept;
            // proxies of devices that have gone are dropped.
            var cachedProxies = AndroidExtensionData.Proxies.ToArray();
            AndroidExtensionData.Proxies.Clear();
            var devices = new System.Collections.Generic.List<DevDevice>();
            foreach (var target in targets)
            {
                var deviceInfo = new AndroidDeviceInfo(ctx.ADB, target.id.id);
                var brand = AndroidDeviceInfoHelper.GetBrandDisplayName(deviceInfo);
                var model = AndroidDeviceInfoHelper.GetModelDisplayName(deviceInfo);
                // For example, this produces "AndroidPlayer(Brand_Model@ADB:serial)" from the
                // display names and the ADB device id.
                var connectionString = "AndroidPlayer(" + brand + "_" + model + "@ADB:" + deviceInfo.Device.Id + ")";

                var device = new DevDevice(
                        target.id.id,
                        connectionString,
                        targetName, targetName,
                        DevDeviceState.Connected,
                        DevDeviceFeatures.PlayerConnection);

                var cached = cachedProxies.Where(p => p.Id == device.id).FirstOrDefault();
                if(cached != null)
                {
                    // Add the cached proxies, they are valid.
                    AndroidExtensionData.Proxies.Add(cached);
                }
                else
                {
                    // Port forwarding
                    try
                    {
                        // With a direct connection port of 34999, the reverse mapping pairs
                        // tcp:34998 with tcp:34999; a parse error or a failure in Reverse lands in
                        // the catch.
                        uint playerPort = uint.Parse(ProfilerDriver.directConnectionPort);
                        string p_local = "tcp:" + (playerPort - 1);
                        string p_remote = "tcp:" + playerPort;
                        deviceInfo.Device.Reverse(p_local, p_remote);
                        AndroidExtensionData.Proxies.Add(new AndroidDeviceProxy(device.id));
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarningFormat("Connection to Android device failed: {0}", ex.Message);
                    } // We won't add the proxy, so this device will be non-responsive to this Editor.
                }
                // The device is listed even when forwarding failed; CreateDevice then throws for
                // it because it has no proxy.
                devices.Add(device);
            }
            DevDeviceList.Update(targetName, devices.ToArray());
        }
    }
}
