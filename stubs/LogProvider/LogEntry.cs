// Stand-in for LogProvider.Core: one line of the log.
using System;

namespace LogProvider.Core
{
    public enum LogLevel
    {
        Debug,
        Exception
    }

    public class LogEntry
    {
        public LogEntry(LogLevel level, string message)
        {
            Time = DateTime.Now;
            Level = level;
            Message = message;
        }

        public DateTime Time { get; private set; }
        public LogLevel Level { get; private set; }
        public string Message { get; private set; }

        public override string ToString()
        {
            return string.Format("[{0:yyyy-MM-dd HH:mm:ss.fff}] {1} {2}", Time, Level, Message);
        }
    }
}
