/*
 * Test helper that starts the viewer under mono and reads back what it writes. Log and Registry
 * read fixed paths under the private home. Eventually polls a condition, and WaitForPage uses it
 * to fetch the root page. Dispose kills the process if it still runs and deletes the home folder.
 * Tests in the assembly run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimViewerBrowser.Tests
{
    /// <summary>The built SimViewer.exe, run as a user runs it, with a home folder of its own for its log, registry and settings.</summary>
    sealed class ViewerProcess : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "simviewer-" + Guid.NewGuid());
        public readonly Process Process;

        public ViewerProcess(params string[] args)
        {
            // SimViewer.exe is named relative to the test assembly's folder, so it must sit there.
            var info = new ProcessStartInfo("mono", "SimViewer.exe " + string.Join(" ", args)) { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            info.EnvironmentVariables["HOME"] = Home;
            // MONO_IOMAP=all lets mono resolve paths with backslashes or the wrong letter case.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // With the XDG variables removed, mono derives its data and config folders from HOME,
            // which fixes the paths that Log and Registry read.
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            Process = Process.Start(info);
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read and then released.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public string Log => ReadFile(".local/share/TelbeTra/SimViewer/SimViewer.log");

        public string Registry => ReadFile(".mono/registry/CurrentUser/software/telbetra/simviewer/values.xml");

        private string ReadFile(string path)
        {
            path = Path.Combine(Home, path);
            // A missing file reads as empty, so Contains checks simply fail until the file
            // appears.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static bool Eventually(Func<bool> condition)
        {
            // The loop tries up to 120 times, 250 ms apart: about 30 seconds plus the time the
            // condition itself takes.
            for (var waited = 0; waited < 30000; waited += 250)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(250);
            }
            return false;
        }

        public string WaitForPage(int port)
        {
            string page = null;
            Eventually(() =>
            {
                try
                {
                    // Connection errors before the server is up are swallowed and retried. On
                    // timeout, page stays null.
                    page = new WebClient().DownloadString("http://localhost:" + port + "/");
                }
                catch (WebException)
                {
                }
                return page != null;
            });
            return page;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill();
            }
            Directory.Delete(Home, true);
        }
    }
}
