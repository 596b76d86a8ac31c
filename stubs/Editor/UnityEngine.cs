/*
 * Stand-in for the engine API (UnityEngine) that the editor's Android module calls; the engine
 * is a host program that is not rebuilt. Log calls write to the console, Application holds the
 * paths set on it.
 */
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(String.Format(format, args));
    }

    public static class Application
    {
        /// <summary>The project's Assets folder.</summary>
        public static string dataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "Assets");
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }
}

namespace UnityEngine.Internal
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class DefaultValueAttribute : Attribute
    {
        public DefaultValueAttribute(string value) { }
    }
}
