/*
 * The Android part of the build window. Each time the window fetches its run targets, the
 * subscribers of AfterFetchTargets (the module's target scanner) rescan the devices.
 */
using System;
using UnityEditor.Modules;

namespace UnityEditor.Android
{
    class AndroidBuildWindowExtension : IBuildWindowExtension
    {
        public static event Action AfterFetchTargets;

        internal void FetchTargets()
        {
            AfterFetchTargets?.Invoke();
        }
    }
}
