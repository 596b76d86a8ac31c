/*
 * Keeps the old Android-specific symlinkSources property as an obsolete pass-through that reads
 * and writes EditorUserBuildSettings.symlinkSources.
 */
using UnityEditor.Android;
using System;

namespace UnityEditor.Android
{
    public static class UserBuildSettings
    {
        [Obsolete("UserBuildSettings.symlinkSources is obsolete. Use EditorUserBuildSettings.symlinkSources instead (UnityUpgradable) -> [UnityEditor] EditorUserBuildSettings.symlinkSources", false)]
        public static bool symlinkSources
        {
            get
            {
                return EditorUserBuildSettings.symlinkSources;
            }
            set
            {
                EditorUserBuildSettings.symlinkSources = value;
            }
        }
    }
}
