/*
 * Keeps an editor-wide singleton that holds known device proxies and the last polled device count,
 * so callers can tell when the device list changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor.Android
{
    class AndroidExtensionData : ScriptableSingleton<AndroidExtensionData>
    {
        /// <summary>
        /// Starting at -1 makes the first poll report a change for any count of zero or more.
        /// </summary>
        private const int k_InvalidCount = -1;
        [SerializeField] private int m_LastUsbDevicePollCount = k_InvalidCount;

        [SerializeField]
        private List<AndroidDeviceProxy> m_DeviceProxies = new List<AndroidDeviceProxy>();

        internal static List<AndroidDeviceProxy> Proxies => instance.m_DeviceProxies;

        /// <summary>
        /// Stores the count only when it differs. For example, a last count of 2 and a new count of
        /// 3 returns true, and a second 3 returns false.
        /// </summary>
        public static bool ShouldRefresh(int newDeviceCount)
        {
            if (instance.m_LastUsbDevicePollCount != newDeviceCount)
            {
                instance.m_LastUsbDevicePollCount = newDeviceCount;
                return true;
            }

            return false;
        }
    }
}
