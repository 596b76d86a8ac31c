/*
 * Rescans the deployment targets in the background and publishes them as the platform's device
 * list with their proxies, as device discovery does. One scan runs at a time; a request while one
 * runs is dropped, and Dispose waits for the running scan.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEditor.DeploymentTargets;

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
            // Without ADB there are no targets, so the devices and proxies are cleared as discovery clears them.
            var targets = context == null ? new List<DeploymentTargetIdAndStatus>() : m_Extension.GetKnownTargets(context);
            TargetExtension.PublishDevices(m_TargetName, (AndroidDeploymentTargetsExtension.AndroidDeploymentTargetsMainThreadContext)context, targets);
        }

        public void Dispose()
        {
            m_Scan.Wait();
        }
    }
}
