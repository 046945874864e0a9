// Stand-in for the Unity engine: the Debug log, one line per message on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        /// <summary>
        /// The context is ignored here; in Unity it ties the Console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("WARNING: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Out.WriteLine("ERROR: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e)
        {
            var lines = new System.Text.StringBuilder("ERROR: " + e.GetType().Name + ": " + e.Message);
            foreach (string line in (e.StackTrace ?? "").Split('\n'))
                if (line.Trim().Length > 0 && !line.Contains(" System.Reflection.")) lines.Append(Environment.NewLine).Append(line.TrimEnd('\r'));
            Console.Out.WriteLine(lines.ToString());
        }
    }
}
