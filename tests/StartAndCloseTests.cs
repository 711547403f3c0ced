/*
 * End-to-end tests that run the built viewer as a separate process through ViewerProcess. They
 * check its web page, registry, log and settings files. Each test takes a free port and passes it
 * as -p followed by the number. Checks poll with Eventually, because these files appear some time
 * after the start. The closing test needs the openbox window manager and wmctrl to close the
 * window by its title.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SimViewerBrowser.Tests
{
    public class StartAndCloseTests
    {
        [Fact]
        public void StartServesTheStartPageRegistersThePortAndOpensTheFile()
        {
            var port = ViewerProcess.FreePort();
            using (var viewer = new ViewerProcess("session.ssx", "-p" + port))
            {
                // The start page on the given port must carry the Session Viewer title, the port
                // must be stored as an int in the registry, and the ssx argument must be logged as
                // opened.
                Assert.Contains("<title>Session Viewer</title>", viewer.WaitForPage(port));
                Assert.True(ViewerProcess.Eventually(() => viewer.Registry.Contains("type=\"int\">" + port + "</value>")), viewer.Registry);
                Assert.True(ViewerProcess.Eventually(() => viewer.Log.Contains("Opening ssx: session.ssx")), viewer.Log);
            }
        }

        [Fact]
        public void ConfigureOpensTheConfigurationPage()
        {
            var port = ViewerProcess.FreePort();
            using (var viewer = new ViewerProcess("-configure", "-p" + port))
            {
                // -configure must show the live view page and never the start page.
                Assert.True(ViewerProcess.Eventually(() => viewer.Log.Contains("Showing live view page")), viewer.Log);
                Assert.DoesNotContain("Showing startpage", viewer.Log);
            }
        }

        [Fact]
        public void APortThatIsTakenClosesTheViewer()
        {
            // Our own listener holds the port, so the viewer's server cannot start. The viewer
            // must then log both messages and exit within 30 seconds.
            var taken = new TcpListener(IPAddress.Any, ViewerProcess.FreePort());
            taken.Start();
            try
            {
                using (var viewer = new ViewerProcess("-p" + ((IPEndPoint)taken.LocalEndpoint).Port))
                {
                    Assert.True(viewer.Process.WaitForExit(30000));
                    Assert.Contains("Cannot start webserver", viewer.Log);
                    Assert.Contains("Servers could not be started! Closing.", viewer.Log);
                }
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void ClosingSavesThePlacementStopsTheServerAndEndsTheProcess()
        {
            var windowManager = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false });
            var port = ViewerProcess.FreePort();
            try
            {
                using (var viewer = new ViewerProcess("-p" + port))
                {
                    viewer.WaitForPage(port);
                    // wmctrl -c asks the window manager to close the window titled Session Viewer.
                    // It is retried because the window may not exist yet.
                    Assert.True(ViewerProcess.Eventually(() =>
                    {
                        Process.Start(new ProcessStartInfo("wmctrl", "-c \"Session Viewer\"") { UseShellExecute = false }).WaitForExit();
                        return viewer.Process.WaitForExit(5000);
                    }));
                    // The settings land in a user.config somewhere under the private home. The
                    // first one found must hold a width starting with a digit from 1 to 9, and an
                    // IsMaximized entry.
                    var settings = File.ReadAllText(Directory.GetFiles(viewer.Home, "user.config", SearchOption.AllDirectories)[0]);
                    Assert.Matches("name=\"Width\" serializeAs=\"String\">\\s*<value>[1-9]", settings);
                    Assert.Contains("name=\"IsMaximized\"", settings);
                    // The registered port must be back at 0 after closing.
                    Assert.Contains("type=\"int\">0</value>", viewer.Registry);
                }
            }
            finally
            {
                if (!windowManager.HasExited)
                {
                    windowManager.Kill();
                }
            }
        }
    }
}
