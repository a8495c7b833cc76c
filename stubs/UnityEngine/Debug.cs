// Stand-in for the engine's Debug (UnityEngine): log lines to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // The game runs here as a development build, with its debug tools.
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object _message) { Console.WriteLine(_message); }
        public static void LogWarning(object _message) { Console.WriteLine("Warning: " + _message); }
        public static void LogError(object _message) { Console.Error.WriteLine("Error: " + _message); }
        public static void LogException(Exception _exception) { Console.Error.WriteLine("Exception: " + _exception); }
    }
}
