/*
 * Lists the Android devices that can be run on. The main thread context carries the adb of the
 * current SDK folder; there is none when adb cannot be reached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor.DeploymentTargets;

namespace UnityEditor.Android
{
    class AndroidDeploymentTargetsExtension : IDeploymentTargetsExtension
    {
        internal class AndroidDeploymentTargetsMainThreadContext : IDeploymentTargetsMainThreadContext
        {
            public ADB ADB { get; }

            public AndroidDeploymentTargetsMainThreadContext(ADB adb)
            {
                ADB = adb;
            }
        }

        public IDeploymentTargetsMainThreadContext GetMainThreadContext(bool waitForReady)
        {
            var adb = ADB.GetInstance();
            return adb == null ? null : new AndroidDeploymentTargetsMainThreadContext(adb);
        }

        public List<DeploymentTargetIdAndStatus> GetKnownTargets(IDeploymentTargetsMainThreadContext context)
        {
            var adb = ((AndroidDeploymentTargetsMainThreadContext)context).ADB;
            return adb.Devices().Select(id => new DeploymentTargetIdAndStatus { id = new DeploymentTargetId(id) }).ToList();
        }
    }
}
