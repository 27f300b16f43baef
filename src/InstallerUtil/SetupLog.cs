using System;
using System.IO;

namespace Installer.InstallerUtil
{
    /// <summary>
    /// The installer's log file: every line is appended with a time stamp.
    /// </summary>
    public static class SetupLog
    {
        private static readonly object _mLock = new object();
        private static string _mLogFilePath = Path.Combine(Path.GetTempPath(), "InstallTools.log");

        /// <summary>
        /// Full path of the log file; defaults to InstallTools.log in the temporary folder.
        /// </summary>
        public static string LogFilePath
        {
            get { return _mLogFilePath; }
            set { _mLogFilePath = value; }
        }

        /// <summary>
        /// Appends a time-stamped line to the log file.
        /// </summary>
        /// <param name="message">text of the line</param>
        public static void Write(string message)
        {
            Write(message, false);
        }

        /// <summary>
        /// Appends a time-stamped line to the log file, marked as an error when asked.
        /// </summary>
        /// <param name="message">text of the line</param>
        /// <param name="isError">true to mark the line as an error</param>
        public static void Write(string message, bool isError)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}", DateTime.Now, isError ? "ERROR " : string.Empty, message, Environment.NewLine);
            lock (_mLock)
            {
                File.AppendAllText(_mLogFilePath, line);
            }
        }
    }
}
