// Stand-in for LogProvider.Logger: writes debug lines and exceptions to LogProvider.log in the program's
// log folder (Midafen\SonicExplorer\Devices\Global\Configuration\Logs under the common application data,
// beside the program's own daily log); StartForms opens that file.
using System;
using System.Diagnostics;
using System.IO;

namespace LogProvider
{
    public static class Logger
    {
        private static readonly object LogLock = new object();

        private static string LogFolder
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
            Write("Debug", message);
        }

        public static void WriteException(Exception ex)
        {
            if (ex != null)
                Write("Exception", ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
        }

        /// <summary>Opens the log file (LogProvider.log) in the viewer that the system has for it.</summary>
        public static void StartForms()
        {
            Write("Debug", "Log opened");
            Process.Start(Path.Combine(LogFolder, "LogProvider.log"));
        }

        private static void Write(string level, string message)
        {
            lock (LogLock)
            {
                try
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(Path.Combine(LogFolder, "LogProvider.log"),
                                       string.Format("[{0:yyyy-MM-dd HH:mm:ss.fff}] {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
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
