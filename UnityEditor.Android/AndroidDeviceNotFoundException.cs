/*
 * Exception for a missing connected device, with its message built by String.Format.
 */
using System;

namespace UnityEditor.Android
{
    class AndroidDeviceNotFoundException : Exception
    {
        public AndroidDeviceNotFoundException(string message, params object[] args) : base(String.Format(message, args))
        {}
    }
}
