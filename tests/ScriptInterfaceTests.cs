/*
 * xUnit tests of ScriptInterface, each built on a popup MainWindow. They check that a locked file
 * stays open, that the title follows the licence level read from an environment variable, that an
 * ftp address and a path climbing out of the folder are refused, and that minimizing works.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SimViewerBrowser.Tests
{
    public class ScriptInterfaceTests
    {
        [Fact]
        public void LockFileKeepsTheFileOpenUntilUnlockFile()
        {
            var path = Path.GetTempFileName();
            using (var window = new MainWindow(MainWindow.WindowType.Popup))
            {
                var scriptInterface = new ScriptInterface(window);
                scriptInterface.lockFile(path);
                // An open with FileShare.None fails while any other handle is open, so the
                // IOException shows that lockFile holds the file.
                Assert.Throws<IOException>(() => File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None));
                scriptInterface.unlockFile();
                // After unlockFile the same exclusive open must succeed. Disposing it at once lets
                // the temp file be deleted.
                File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            File.Delete(path);
        }

        [Fact]
        public void ShowIsLicensedTitlesTheWindowByLicenceLevel()
        {
            using (var window = new MainWindow(MainWindow.WindowType.Popup))
            {
                var scriptInterface = new ScriptInterface(window);
                try
                {
                    // The variable is set for this whole process, so finally clears it to keep
                    // other tests from seeing it. A value of 2 must title the window SimView
                    // Mobile, and 1 must title it Session Viewer.
                    Environment.SetEnvironmentVariable("ZALREVEL_SIMVIEWER", "2");
                    scriptInterface.showIsLicensed();
                    Assert.Equal("SimView Mobile Full License", window.Text);
                    Environment.SetEnvironmentVariable("ZALREVEL_SIMVIEWER", "1");
                    scriptInterface.showIsLicensed();
                    Assert.Equal("Session Viewer Full License", window.Text);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ZALREVEL_SIMVIEWER", null);
                }
            }
        }

        [Fact]
        public void OpenUrlAndOpenFileRelativePathRefuseWhatIsOutside()
        {
            using (var window = new MainWindow(MainWindow.WindowType.Popup))
            {
                var scriptInterface = new ScriptInterface(window);
                // The log file is shared and only appended to, so a fresh Guid ties the asserted
                // lines to this run.
                var marker = Guid.NewGuid();
                scriptInterface.openUrl("ftp://localhost/" + marker);
                scriptInterface.openFileRelativePath("../" + marker);
                // The refusals show only in the log. Neither call may throw.
                var log = File.ReadAllText(Utils.Log.FilePath);
                Assert.Contains("Could not open url: ftp://localhost/" + marker, log);
                Assert.Contains("Could not open file: ../" + marker, log);
            }
        }

        [Fact]
        public void MinimizeFormMinimizesTheWindow()
        {
            using (var window = new MainWindow(MainWindow.WindowType.Popup))
            {
                new ScriptInterface(window).MinimizeForm();
                Assert.Equal(FormWindowState.Minimized, window.WindowState);
            }
        }
    }
}
