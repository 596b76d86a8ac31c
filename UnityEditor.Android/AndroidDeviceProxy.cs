/*
 * The editor's handle on an attached Android device, kept by id in AndroidExtensionData.Proxies.
 */
using System;
using UnityEditor.Modules;

namespace UnityEditor.Android
{
    [Serializable]
    class AndroidDeviceProxy : IDevice
    {
        public string Id { get; }

        public AndroidDeviceProxy(string id)
        {
            Id = id;
        }
    }
}
