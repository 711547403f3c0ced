/*
 * xUnit tests that drive a popup MainWindow through its private members. They cover the navigation
 * guard, the key filter, the browser's F5 event and the restoring of the saved placement. Private
 * fields and methods are reached by reflection, so renaming the browser field or WndProc breaks
 * these tests. The placement test writes to the shared Settings.Default and reloads it afterwards.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SimViewerBrowser.Tests
{
    public class MainWindowTests
    {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104;

        private static ExtendedWebBrowser BrowserOf(MainWindow window)
        {
            // If the field is renamed, GetField gives null and the test fails with a
            // NullReferenceException.
            return (ExtendedWebBrowser)typeof(MainWindow).GetField("browser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        [Fact]
        public void NavigationGuardPassesTheServersPagesOnly()
        {
            using (var window = new MainWindow(MainWindow.WindowType.Popup))
            {
                // OnNavigating is protected. Invoking it raises Navigating, so the handlers the
                // window attached can set Cancel, which refused then returns.
                var onNavigating = typeof(WebBrowser).GetMethod("OnNavigating", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<string, bool> refused = url =>
                {
                    var e = new WebBrowserNavigatingEventArgs(new Uri(url), "");
                    onNavigating.Invoke(BrowserOf(window), new object[] { e });
                    return e.Cancel;
                };
                // Pages of the local server and about:blank must pass. A file URL and the elmah
                // address below must be cancelled.
                Assert.False(refused("http://localhost:6681/Simulation/Details/1"));
                Assert.False(refused("about:blank"));
                // an elmah export address that is not http, so that no system browser is started
                Assert.True(refused("about:blank/elmah.axd/download"));
                Assert.True(refused("file:///etc/passwd"));
            }
        }

        [Fact]
        public void KeysFilterDropsBrowserKeysAndF5ReachesTheBrowserOnKeyUp()
        {
            Func<int, Keys, bool> dropped = (msg, key) =>
            {
                // The key code goes in WParam, where PreFilterMessage and PreProcessMessage read
                // it.
                var m = Message.Create(IntPtr.Zero, msg, (IntPtr)key, IntPtr.Zero);
                return new DisableBrowserKeysFilter().PreFilterMessage(ref m);
            };
            // The filter swallows key-downs of F5 and browser keys and a system key-down of Enter.
            // It lets a key-up of F5 and ordinary keys through, so F5 reaches the browser only on
            // release.
            Assert.True(dropped(WM_KEYDOWN, Keys.F5));
            Assert.True(dropped(WM_KEYDOWN, Keys.BrowserBack));
            Assert.True(dropped(WM_SYSKEYDOWN, Keys.Enter));
            Assert.False(dropped(WM_KEYUP, Keys.F5));
            Assert.False(dropped(WM_KEYDOWN, Keys.A));

            using (var window = new MainWindow(MainWindow.WindowType.Popup))
            {
                var f5 = 0;
                BrowserOf(window).OnF5 += (s, e) => f5++;
                var keyUp = Message.Create(IntPtr.Zero, WM_KEYUP, (IntPtr)Keys.F5, IntPtr.Zero);
                // A key-up of F5 passed straight to the browser must raise OnF5 exactly once.
                BrowserOf(window).PreProcessMessage(ref keyUp);
                Assert.Equal(1, f5);
            }
        }

        [Fact]
        public void SavedPlacementIsUsedAtStartAndOnRestore()
        {
            var saved = new Rectangle(40, 30, 500, 400);
            // MainWindow must pick these values up when it is constructed, so they are written
            // before it is created.
            Properties.Settings.Default.Left = saved.Left;
            Properties.Settings.Default.Top = saved.Top;
            Properties.Settings.Default.Width = saved.Width;
            Properties.Settings.Default.Height = saved.Height;
            try
            {
                using (var window = new MainWindow(MainWindow.WindowType.Popup))
                {
                    Assert.Equal(saved, window.Bounds);
                    window.Bounds = new Rectangle(0, 0, 300, 200);
                    // After WndProc handles this message, the bounds must be back at the saved
                    // rectangle, although they were just set to 300 by 200.
                    var restore = Message.Create(window.Handle, 0x112, (IntPtr)61728, IntPtr.Zero);
                    typeof(MainWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { restore });
                    Assert.Equal(saved, window.Bounds);
                }
            }
            finally
            {
                // Reload drops the values written above, because they were never saved.
                Properties.Settings.Default.Reload();
            }
        }
    }
}
