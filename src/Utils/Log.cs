/*
 * Appends time-stamped lines to a single log file under the user's local application data folder,
 * and creates the folder if needed on each write.
 */
using System;
using System.IO;

namespace SimViewerBrowser.Utils
{
    public static class Log
    {
        private static readonly object logLock = new object();

        public static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelbeTra", "SimViewer", "SimViewer.log");

        public static void writeLine(string line)
        {
            // The lock keeps lines from threads of this process from interleaving. It does nothing
            // about other processes.
            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // Each line is the local time to the millisecond, a space, then the text.
                File.AppendAllText(FilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + line + Environment.NewLine);
            }
        }
    }
}
