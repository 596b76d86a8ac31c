/*
 * Information about an attached device, read through adb, and its brand and model as shown to
 * the user.
 */
namespace UnityEditor.Android
{
    class AndroidDeviceInfo
    {
        public AndroidDevice Device { get; }

        public AndroidDeviceInfo(ADB adb, string id)
        {
            Device = new AndroidDevice(adb, id);
        }
    }

    static class AndroidDeviceInfoHelper
    {
        public static string GetBrandDisplayName(AndroidDeviceInfo info) => info.Device.GetProperty("ro.product.brand");

        public static string GetModelDisplayName(AndroidDeviceInfo info) => info.Device.GetProperty("ro.product.model");
    }
}
