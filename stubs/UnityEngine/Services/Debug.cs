// Stand-in for UnityEngine's Debug (engine not available): messages go to the console, errors to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // A shipped (release) build.
        public static bool isDebugBuild => false;

        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
