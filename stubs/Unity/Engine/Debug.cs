// Stand-in for the Unity engine's logging (UnityEngine.Debug, ILogger, ILogHandler, LogType): messages go to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        /// <summary>
        /// Unlike Unity's ILogger, there is no logEnabled or filterLogType, so no message is ever
        /// filtered.
        /// </summary>
        ILogHandler logHandler { get; set; }
    }

    sealed class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public ILogHandler logHandler { get; set; }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { logHandler.LogFormat(logType, context, format, args); }
        public void LogException(Exception exception, Object context) { logHandler.LogException(exception, context); }
    }

    sealed class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            // Log goes to standard output and other types go to standard error with the type
            // bracketed, unlike Unity, which writes all of them to its own log.
            var writer = logType == LogType.Log ? Console.Out : Console.Error;
            writer.WriteLine(logType == LogType.Log ? text : "[" + logType + "] " + text);
        }
        public void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine("[Exception] " + exception);
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger(new ConsoleLogHandler());

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { unityLogger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { unityLogger.LogException(exception, context); }
        static void Write(LogType type, object message)
        {
            unityLogger.LogFormat(type, null, "{0}", message == null ? "Null" : message.ToString());
        }
    }
}
