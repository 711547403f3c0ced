using System.Diagnostics;
using System.Threading;

namespace SimViewerBrowser
{
    public static class ProcessManager
    {
        /// <summary>
        /// Ends the process if it still runs maxShutdownTime milliseconds from now.
        /// </summary>
        public static void EnsureShutdown(int maxShutdownTime)
        {
            new Thread(() =>
            {
                Thread.Sleep(maxShutdownTime);
                Process.GetCurrentProcess().Kill();
            }) { IsBackground = true }.Start();
        }
    }
}
