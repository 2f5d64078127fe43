// Stand-in for the BitFactory.Logging library, which no package registry here serves: only the
// members that src/ZALDANO/Logger.cs calls, each writing a dated line to a file.
namespace BitFactory.Logging
{
    using System;
    using System.IO;

    public enum LogSeverity
    {
        Debug,
        Info,
        Status,
        Warning,
        Error,
        Critical,
        Fatal
    }

    public abstract class Logger
    {
        public void Log(LogSeverity severity, object item)
        {
            DoLog(severity, item);
        }

        public void LogError(object item)
        {
            DoLog(LogSeverity.Error, item);
        }

        protected abstract void DoLog(LogSeverity severity, object item);
    }

    /// <summary>
    /// Appends one line per call: "[date] [severity] item".
    /// </summary>
    public class FileLogger : Logger
    {
        private static readonly object _lock = new object();
        private string _fileName;

        public FileLogger(string fileName)
        {
            _fileName = fileName;
        }

        protected override void DoLog(LogSeverity severity, object item)
        {
            lock (_lock)
            {
                File.AppendAllText(_fileName, string.Format("[{0:yyyy-MM-dd HH:mm:ss}] [{1}] {2}{3}",
                    DateTime.Now, severity, item, Environment.NewLine));
            }
        }
    }
}
