using System;

namespace Installer.InstallerUtil
{
    /// <summary>
    /// Formats log messages with their level and exception and writes them to the SetupLog file.
    /// </summary>
    public static class GlobalLog
    {
        /// <summary>
        /// How serious a logged message is.
        /// </summary>
        public enum LogLevel
        {
            ERROR,
            WARN,
            INFO
        }

        /// <summary>
        /// Logs a message; the arguments, when any are given, are formatted into it.
        /// </summary>
        public static void Log(LogLevel level, string format, params object[] args)
        {
            Log(level, null, format, args);
        }

        /// <summary>
        /// Logs a message followed by the exception; the arguments, when any are given, are
        /// formatted into it. Without arguments the message is written as it is, braces and all.
        /// </summary>
        public static void Log(LogLevel level, Exception ex, string format, params object[] args)
        {
            string message = (args != null && args.Length > 0) ? string.Format(format, args) : format;
            if (ex != null)
            {
                message = message + Environment.NewLine + ex;
            }

            SetupLog.Write(level + " " + message);
        }

        /// <summary>
        /// Logs a message on behalf of the given object, named by its type.
        /// </summary>
        public static void Log(object source, LogLevel level, string message)
        {
            Log(level, null, source.GetType().Name + ": " + message);
        }

        /// <summary>
        /// Logs an error message.
        /// </summary>
        public static void LogError(string format, params object[] args)
        {
            Log(LogLevel.ERROR, null, format, args);
        }

        /// <summary>
        /// Logs an error message followed by the exception.
        /// </summary>
        public static void LogError(Exception ex, string format, params object[] args)
        {
            Log(LogLevel.ERROR, ex, format, args);
        }
    }
}
