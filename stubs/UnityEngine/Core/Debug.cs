// Stand-in for Unity's engine (UnityEngine.Debug), written from this game's calls.
using System;

namespace UnityEngine
{
    /// <summary>Logs to the console: messages to standard output, errors to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Text(message));

        public static void Log(object message, Object context) => Log(message);

        public static void LogError(object message) => Console.Error.WriteLine(Text(message));

        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
