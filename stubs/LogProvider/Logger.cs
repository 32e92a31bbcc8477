// Stand-in for LogProvider.Logger: writes debug lines and exceptions to LogProvider.log in the program's
// log folder (Midafen\SonicExplorer\Devices\Global\Configuration\Logs under the common application data,
// beside the program's own daily log).
using System;
using System.IO;
using LogProvider.Core;

namespace LogProvider
{
    public static class Logger
    {
        private static readonly object LogLock = new object();

        /// <summary>Folder the log goes to.</summary>
        public static string LogFolder
        {
            get
            {
                string root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                foreach (string part in new[] { "Midafen", "SonicExplorer", "Devices", "Global", "Configuration", "Logs" })
                    root = Path.Combine(root, part);
                return root;
            }
        }

        public static void WriteDebug(string message)
        {
            Write(new LogEntry(LogLevel.Debug, message));
        }

        public static void WriteException(Exception ex)
        {
            if (ex == null)
                return;
            Write(new LogEntry(LogLevel.Exception, ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace));
        }

        /// <summary>Marks in the log that the forms (the program's windows) have started.</summary>
        public static void StartForms()
        {
            Write(new LogEntry(LogLevel.Debug, "Forms started"));
        }

        private static void Write(LogEntry entry)
        {
            lock (LogLock)
            {
                try
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(Path.Combine(LogFolder, "LogProvider.log"), entry + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
