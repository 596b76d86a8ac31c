/*
 * Rescans the deployment targets in the background and publishes them as the platform's device
 * list. One scan runs at a time; a request while one runs is dropped, and Dispose waits for the
 * running scan.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEditor.DeploymentTargets;
using UnityEditor.Hardware;

namespace UnityEditor.Android
{
    class TargetScanWorker : IDisposable
    {
        readonly string m_TargetName;
        readonly IDeploymentTargetsExtension m_Extension;
        Task m_Scan = Task.CompletedTask;

        public TargetScanWorker(string targetName, IDeploymentTargetsExtension extension)
        {
            m_TargetName = targetName;
            m_Extension = extension;
        }

        public void ScanAsync()
        {
            if (!m_Scan.IsCompleted)
                return;
            // The context is made on the calling (main) thread; the scan itself runs in the background.
            var context = m_Extension.GetMainThreadContext(false);
            m_Scan = Task.Run(() => Scan(context));
        }

        void Scan(IDeploymentTargetsMainThreadContext context)
        {
            var targets = context == null ? new DevDevice[0] : m_Extension.GetKnownTargets(context)
                .Select(t => new DevDevice(t.id.id, t.id.id, m_TargetName, m_TargetName, DevDeviceState.Connected, DevDeviceFeatures.PlayerConnection))
                .ToArray();
            DevDeviceList.Update(m_TargetName, targets);
        }

        public void Dispose()
        {
            m_Scan.Wait();
        }
    }
}
