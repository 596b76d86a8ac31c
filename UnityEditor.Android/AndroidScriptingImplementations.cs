/*
 * Declares Mono and IL2CPP as the scripting backends this platform supports, and enables every
 * supported backend.
 */
using UnityEditor.Modules;

namespace UnityEditor.Android
{
    class AndroidScriptingImplementations : DefaultScriptingImplementations
    {
        public override ScriptingImplementation[] Supported()
        {
            return new[] {
                ScriptingImplementation.Mono2x,
                ScriptingImplementation.IL2CPP
            };
        }

        /// <summary>
        /// Supported builds a new array on each call, so the enabled list always matches the
        /// supported list.
        /// </summary>
        public override ScriptingImplementation[] Enabled()
        {
            return Supported();
        }
    }
}
