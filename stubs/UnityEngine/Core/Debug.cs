// Stand-in for Unity's UnityEngine.Debug: log messages go to Console.Out, Engine.Logged and Application.logMessageReceived.
using System;
using System.Globalization;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class Debug
    {
        private static string Text(object message)
        {
            if (message == null) return "Null";
            return message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
        }

        public static void Log(object message) { Engine.Log(Text(message), "", LogType.Log); }
        /// <summary>
        /// The context object is ignored here, whereas Unity uses it to tie the message to that
        /// object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.Log(Text(message), "", LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Log(Text(message), Environment.StackTrace, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Engine.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }
}
