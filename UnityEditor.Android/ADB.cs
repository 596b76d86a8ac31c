/*
 * Runs the Android Debug Bridge (platform-tools/adb in the SDK folder) and reads its output:
 * the serials of attached devices in the "device" state, one device's system properties, and
 * reverse port forwarding. A run that exits with an error throws with adb's own message.
 * CleanupADB stops the adb server when the editor quits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEditor.Android
{
    class ADB
    {
        readonly string m_AdbPath;

        ADB(string adbPath)
        {
            m_AdbPath = adbPath;
        }

        /// <summary>
        /// Returns null when the SDK folder is not valid or holds no adb.
        /// </summary>
        public static ADB GetInstance()
        {
            var sdkRoot = AndroidSDKRoot.GetInstance();
            var root = sdkRoot.RootPath;
            var adbPath = Path.Combine(root ?? "", "platform-tools", Utils.IsWindows ? "adb.exe" : "adb");
            return sdkRoot.Validate(root) && File.Exists(adbPath) ? new ADB(adbPath) : null;
        }

        public string Run(params string[] args)
        {
            var startInfo = new ProcessStartInfo(m_AdbPath, args)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            using (var process = Process.Start(startInfo))
            {
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception($"adb {String.Join(" ", args)} failed: {(error + output).Trim()}");
                return output;
            }
        }

        /// <summary>
        /// Parses "adb devices": a header line, then "serial\tstate" per device.
        /// </summary>
        public List<string> Devices()
        {
            return Run("devices").Split('\n').Skip(1)
                .Select(line => line.Trim().Split('\t'))
                .Where(parts => parts.Length == 2 && parts[1] == "device")
                .Select(parts => parts[0]).ToList();
        }

        public static void CleanupADB()
        {
            GetInstance()?.Run("kill-server");
        }
    }

    /// <summary>
    /// One device attached through adb.
    /// </summary>
    class AndroidDevice
    {
        readonly ADB m_ADB;

        public string Id { get; }

        public AndroidDevice(ADB adb, string id)
        {
            m_ADB = adb;
            Id = id;
        }

        public string GetProperty(string name)
        {
            return m_ADB.Run("-s", Id, "shell", "getprop", name).Trim();
        }

        /// <summary>
        /// Connections to the local socket on the device reach the remote socket on this machine.
        /// </summary>
        public void Reverse(string local, string remote)
        {
            m_ADB.Run("-s", Id, "reverse", local, remote);
        }
    }
}
