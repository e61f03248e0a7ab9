// Stand-in for BelvaTra.Log, the maker's log library, which is not to be had: a small working
// replacement that appends one line a call to a log file in the application's folder.
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace BelvaTra.Log
{
    /// <summary>
    /// The shared logger.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// One logger for the whole process.
        /// </summary>
        public static Logger Impl { get; } = new Logger(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelvaTra.Log.txt"));
    }

    /// <summary>
    /// Appends time, level, calling member and message to a file, safe across threads.
    /// </summary>
    public class Logger
    {
        #region Private Members

        private readonly object _lock = new object();

        private readonly string _filePath;

        #endregion

        #region Interface

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="filePath">Log file.</param>
        public Logger(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Log an information line.
        /// </summary>
        public void Info(string message, [CallerMemberName] string member = "")
        {
            Write("Info", member, message);
        }

        /// <summary>
        /// Log an exception line.
        /// </summary>
        public void Exception(string message, [CallerMemberName] string member = "")
        {
            Write("Exception", member, message);
        }

        #endregion

        private void Write(string level, string member, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {member}: {message}{Environment.NewLine}";
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(_filePath, line);
                }
                catch { }
            }
        }
    }
}
