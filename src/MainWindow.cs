/*
 * Hosts the viewer's embedded browser on top of a local Cassini web server that the form starts
 * itself, serving a "www" folder and recording the port in the current user's registry. At load,
 * the main window parses its arguments, shows a splash until the first navigation, starts the
 * server, exposes a ScriptInterface to page scripts and navigates to a file, the configuration
 * page or the start page. Navigation stays on the local server and a few schemes; other http,
 * https and mailto links go to the system handler. Pop-ups are further instances of this form of
 * type Popup: they skip server startup and shutdown, reuse the main window's port and are counted
 * by PopupCounter. Closing the main window asks for confirmation, saves the window bounds, calls
 * page scripts and stops the server.
 */
using System.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cassini;
using Microsoft.Win32;
using System.Resources;
using System.Globalization;

namespace SimViewerBrowser
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Virtual root under which the server maps playerPhysicalPath.
        /// </summary>
        private const string playerVirtualPath = @"/";
        /// <summary>
        /// Handed to ProcessManager.EnsureShutdown once the main window has closed.
        /// </summary>
        private const int MaxShutdownTime = 4000;
        /// <summary>
        /// getStartUrl reads this field directly; the PlayerPort property wraps it with registry
        /// persistence. Pop-ups receive a copy of it from the main window.
        /// </summary>
        private int playerPort = 6681;
        /// <summary>
        /// Set by "-configure"; it selects the setup page at load and makes StopRecording maximize
        /// a normal-sized window.
        /// </summary>
        private bool _startInConfiguration;
        private bool _runMinimized;
        /// <summary>
        /// Covers the form from load until the first Navigated event removes it.
        /// </summary>
        private Splash splash = new Splash();
        private WindowType windowType = WindowType.MainWindow;

        public enum WindowType
        {
            Popup,
            MainWindow

        }

        private Server playerServer;
        private string playerPhysicalPath;
        /// <summary>
        /// Once the user confirms exit, the next FormClosing skips the dialogs and goes straight to
        /// saving and shutdown.
        /// </summary>
        private bool _overrideExitApplicationDialogs;

        /// <summary>
        /// The getter reads the registry only while the field is 0. Since the field starts at 6681,
        /// it returns the field unless StopServers has reset it. The setter stores the port, plus
        /// the host name (or an empty name when the port is 0), under the current user; registry
        /// failures are logged, not thrown.
        /// </summary>
        private int PlayerPort
        {
            get
            {
                try
                {
                    if (playerPort == 0)
                    {
                        using (var regKey = Registry.CurrentUser.CreateSubKey(@"Software\TelbeTra\SimViewer\"))
                        {
                            playerPort = (int)regKey.GetValue(@"Port", defaultValue: 6681);
                        }
                    }
                }
                catch
                {
                    Utils.Log.writeLine("Unable to read portnumber from registry for SimViewer.");
                }

                return this.playerPort;
            }
            set
            {
                playerPort = value;
                try
                {
                    using (var regKey = Registry.CurrentUser.CreateSubKey(@"Software\TelbeTra\SimViewer\"))
                    {
                        regKey.SetValue(@"Port", playerPort);
                        regKey.SetValue(@"ServerName", playerPort == 0 ? "" : System.Net.Dns.GetHostName());
                    }
                    
                }
                catch
                {
                    Utils.Log.writeLine("Unable to write portnumber to registry entry for SimViewer.");
                }
             
            }
        }

        /// <summary>
        /// Creates and starts the server on _port over playerPhysicalPath, then records the port
        /// the server reports through PlayerPort. Any exception is logged and yields false, which
        /// makes MainWindow_Load close the form.
        /// </summary>
        private bool StartServers(int _port = 0)
        {
            Utils.Log.writeLine($"Start Server");

            var requireLocalHostConnect = false;

            try
            {
                playerServer = new Server(_port, playerVirtualPath, playerPhysicalPath, requireLocalHostConnect);
                playerServer.Start();
                PlayerPort = playerServer.Port;
            }
            catch (Exception e)
            {
                Utils.Log.writeLine("Cannot start webserver\nError: " + e.Message + "\nTrace: " + e.StackTrace);
                return false;
            }
            
            Utils.Log.writeLine($"Playerport: {PlayerPort}");
            return true;
        }

        /// <summary>
        /// Uses a "www" folder beside the executable, or else one four directory levels above it.
        /// If neither exists, playerPhysicalPath stays null and StartServers passes that null on.
        /// </summary>
        private void setupApplicationPaths()
        {
            Utils.Log.writeLine($"Checking application paths");

            const string www = "www";
            if (System.IO.Directory.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, www)))
            {
                this.playerPhysicalPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, www);
            }
            else
            {
                var devPath = @"..\..\..\..\" + www;
                if (System.IO.Directory.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, devPath)))
                {
                    this.playerPhysicalPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, devPath));
                }
            }
            Utils.Log.writeLine($"Running from physical path: {playerPhysicalPath}");
        }

        /// <summary>
        /// Pop-ups share the main window's server, so only the main window stops it. Setting
        /// PlayerPort to 0 first writes port 0 and an empty server name to the registry.
        /// </summary>
        private void StopServers()
        {
            if (windowType == WindowType.Popup)
            {
                return;
            }
            try
            {
                if (playerServer != null)
                {
                    this.PlayerPort = 0;
                    playerServer.Stop();
                    playerServer = null;
                }
            }
            catch (Exception e)
            {
                Utils.Log.writeLine(e.ToString());
            }
        }

        private string getStartUrl()
        {
            return @"http://localhost:" + this.playerPort;
        }

        private void NavigateToMainPage()
        {
            browser.Navigate(getStartUrl());
        }

        public void NavigateToDebrief(Guid sessionId)
        {
            var debriefUrl = this.getStartUrl() + "/Simulation/Details/" + sessionId.ToString();
            browser.Navigate(debriefUrl);
        }

        /// <summary>
        /// The file name is percent-escaped, so paths containing spaces or ampersands stay inside
        /// the query value.
        /// </summary>
        public void NavigateToOpen(string filename)
        {
            browser.Navigate(this.getStartUrl() + "/SimViewer/Open?filename=" + Uri.EscapeDataString(filename));
        }

        public void NavigateToSetup()
        {
            browser.Navigate(this.getStartUrl() + "/Configuration/Index?minimize=true");
        }

        private void ShowError(string err)
        {
            MessageBox.Show(err, @"Session Viewer", MessageBoxButtons.OK);
        }

        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            var url = e.Url.ToString();
            if (((url.StartsWith(this.getStartUrl()) || url.StartsWith("about:") || url.StartsWith("javascript:"))) && //Vi vil kun håndtere navigering relativt til cassinserveren, og javascript
                !url.Contains("elmah.axd/rss") &&
                !url.Contains("elmah.axd/digestrss") &&
                !url.Contains("elmah.axd/download") &&
                !url.Contains("elmah.axd/html") &&
                !url.Contains("elmah.axd/xml") &&
                !url.Contains("elmah.axd/json"))
            {
                //tillat

            }
            else
            {
                e.Cancel = true;
                if (IsExternalLink(e.Url))
                {
                    Process.Start(e.Url.AbsoluteUri);
                }
                else
                {
                    Utils.Log.writeLine("Blocked navigation to: " + url);
                }
            }
        }

        /// <summary>
        /// Null or relative URIs count as not external.
        /// </summary>
        private static bool IsExternalLink(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// Logs script errors; leaving Handled false keeps the browser's default error handling.
        /// </summary>
        private void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            Utils.Log.writeLine("Js error occurred: description = " + e.Description + ", handled = " + e.Handled + ", linenumber = " + e.LineNumber + ", url = " + e.Url);
            e.Handled = false;
        }

        /// <summary>
        /// Sizes the splash to 99% of the form at the origin; for example, a 1016x734 form gives
        /// 1005x726 after truncation.
        /// </summary>
        private void adjustSplash()
        {
            this.splash.Width = (int)(this.Width * 0.99);
            this.splash.Height = (int)(this.Height * 0.99);
            this.splash.Location = new Point(0, 0);
            this.splash.BringToFront();
        }

        /// <summary>
        /// Both kinds of window run this. A saved width or height of zero means no bounds have been
        /// stored, so Windows picks them; otherwise the saved bounds are applied.
        /// </summary>
        public MainWindow(WindowType windowType)
        {
            // the filter is application-wide: the main window's one also covers its pop-ups
            if (windowType == WindowType.MainWindow)
            {
                Application.AddMessageFilter(new DisableBrowserKeysFilter());
            }

            this.windowType = windowType;
            this.InitializeComponent();
            this.browser.ScrollBarsEnabled = true;

            if (Properties.Settings.Default.Width == 0 || Properties.Settings.Default.Height == 0)
            {
                this.StartPosition = FormStartPosition.WindowsDefaultBounds;
            }
            else
            {
                this.Restore();
            }
            this.BringToFront();
            // Page titles become the window caption.
            this.browser.DocumentTitleChanged += browser_DocumentTitleChanged;
            
        }

        /// <summary>
        /// Pop-ups return at once: they start no server and get their content through the
        /// new-window hand-off. For the main window, this reads the arguments, checks the
        /// environment, shows the splash, starts the server, wires the script interface and picks
        /// the first page. Any exception is logged, reported with a localized message, and the
        /// window is disposed.
        /// </summary>
        private void MainWindow_Load(object sender, EventArgs e)
        {
            if (this.windowType == WindowType.Popup)
            {
                return;
            }
            //defaults
            int _port = 6681;
            string _filepath = "";

            Utils.Log.writeLine($"Initializing application");
            this.browser.ScrollBarsEnabled = true;
            try
            {
                var commandLineArgs = Environment.GetCommandLineArgs();
                if (commandLineArgs != null)
                {
                    
                    //Required the 1st arg no "-"
                    if (commandLineArgs.Length > 1 && !commandLineArgs[1].StartsWith("-"))
                    {
                        // Index 0 is the executable path, so the first user argument is read as a
                        // file to open unless it starts with "-".
                        _filepath = commandLineArgs[1];
                    }
                    if (commandLineArgs.Contains("-minimized"))
                    {
                        this._runMinimized = true;
                    }
                    if (commandLineArgs.Contains("-configure"))
                    {
                        this._startInConfiguration = true;
                    }

                    // An argument of "-p" followed by digits picks the port: with no such argument
                    // the port stays 6681, "-p7000" gives 7000, and "-pabc" gives 0, which is what
                    // StartServers then receives.
                    var portArg = commandLineArgs.FirstOrDefault(x => x.StartsWith("-p") && x.Length > 2);
                    if (!String.IsNullOrEmpty(portArg)) { 
                        if(!Int32.TryParse(portArg.Substring(2), out _port)) {
                            _port = 0;
                        }
                    }
                }

                foreach(var arg in commandLineArgs)
                {
                    Utils.Log.writeLine("arg: " + arg);
                }

                this.writeSystemInfoToLog();
                this.checkProxySettings();
                // checkProxySettings may already have disposed the form through CloseApplication,
                // and going on would touch a disposed window.
                if (this.IsDisposed)
                {
                    return;
                }
                this.setupApplicationPaths();

                // The splash is added before the server starts so it covers the browser while the
                // first page loads; the two handlers below remove it after the first navigation.
                this.Controls.Add(this.splash);
                this.adjustSplash();

                this.browser.Navigated += this.browser_Navigated;
                this.browser.Resize += this.browser_Resize;

                if (!this.StartServers(_port > 0 ? _port : 0))
                {
                    Utils.Log.writeLine($"Servers could not be started! Closing.");
                    this.Close();
                    return;
                }
                Utils.Log.writeLine($"Server started.");

                // Page scripts reach this object through ObjectForScripting. Its OpenFile event is
                // raised inside a form Invoke, and this handler calls Invoke again so the
                // navigation runs on the UI thread.
                var scriptInterface = new ScriptInterface(this);

                scriptInterface.OpenFile += (s, ee) =>
                {
                    this.Invoke((Action)(() =>
                    {
                        this.NavigateToOpen(ee.Filename);
                    }));
                };

                //Setup the browser
                browser.ObjectForScripting = scriptInterface;

                // A file given as an argument takes precedence over "-configure", which in turn
                // takes precedence over the start page.
                if (!String.IsNullOrEmpty(_filepath))
                {
                    Utils.Log.writeLine($"Opening ssx: {_filepath}");
                    this.NavigateToOpen(_filepath);
                }
                else if (this._startInConfiguration)
                {
                    Utils.Log.writeLine($"Showing live view page");
                    this.NavigateToSetup();
                }
                else
                {
                    Utils.Log.writeLine($"Showing startpage");
                    this.NavigateToMainPage();
                }

                // "-minimized" wins over the saved maximized flag; MainWindow_Shown maximizes the
                // window anyway whenever it is not minimized.
                if (this._runMinimized)
                {
                    this.WindowState = FormWindowState.Minimized;
                }
                else if (Properties.Settings.Default.IsMaximized)
                {
                    this.WindowState = FormWindowState.Maximized;
                }
            }
            catch (Exception excp)
            {
                Utils.Log.writeLine(excp.ToString());
                // ask developer to report error
                var msg = Avs.Shared.AppResources.MainWindow_ApplicationFailsToLoadErrorMessage;
                Utils.Log.writeLine($"Error during startup: {msg}");
                this.ShowError(msg);
                this.CloseApplication();
            }
        }

        /// <summary>
        /// Runs after Load, so every start that is not minimized ends up maximized.
        /// </summary>
        private void MainWindow_Shown(object sender, EventArgs e)
        {
            if (this._runMinimized == false)
            {
                this.WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// The base handler runs first; then this particular system message and parameter value
        /// cause the saved bounds to be reapplied.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x112 && (int)m.WParam == 61728)
                this.Restore();
        }

        /// <summary>
        /// Does nothing until FormClosing has saved a width and a height.
        /// </summary>
        private void Restore()
        {
            if (Properties.Settings.Default.Width != 0 && Properties.Settings.Default.Height != 0)
            {
                FormUtil.placeWindow(this, Properties.Settings.Default.Left, Properties.Settings.Default.Top, Properties.Settings.Default.Width, Properties.Settings.Default.Height);
            }
        }

        /// <summary>
        /// Applies only when the browser reports major version 6. If a proxy does not bypass local
        /// addresses, the method shows an error and disposes the window, which Load checks straight
        /// afterwards.
        /// </summary>
        private void checkProxySettings()
        {
            if (browser.Version.Major == 6)
            {
                //Check if a proxy is enabled and that it also should be used for local addresses
                if (FormUtil.proxyIsEnabled() && !FormUtil.proxyBypassesLocalAddresses())
                {
                    Utils.Log.writeLine("A proxy server is installed and it does not bypass local addresses -- displaying error message.");

                    var msg = Avs.Shared.AppResources.MainWindow_ProxyServerInstalledMessage;
                    this.ShowError(msg);
                    this.CloseApplication();
                }
            }
        }

        /// <summary>
        /// Disposes the browser and then the form itself, rather than calling Close.
        /// </summary>
        private void CloseApplication()
        {
            if (this.browser != null && !this.browser.IsDisposed)
            {
                this.browser.Dispose();
            }
            base.Dispose();
        }

        private void browser_Resize(object sender, EventArgs e)
        {
            this.adjustSplash();
        }

        /// <summary>
        /// Runs once: it unhooks itself and the resize handler, removes the splash, and attaches
        /// the script error handler to the first loaded document only.
        /// </summary>
        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // remove the splash when first url is navigated
            this.browser.Navigated -= this.browser_Navigated;
            this.browser.Resize -= this.browser_Resize;
            this.Controls.Remove(this.splash);

            // register for js error handler
            if (browser.Document != null)
            {
                browser.Document.Window.Error += Window_Error;
            }

        }

        /// <summary>
        /// Adds the assembly version's build number, as a count of days, to the fixed base date
        /// parsed below; a build number of 100 adds 100 days.
        /// </summary>
        static DateTime BuildDate()
        {
            DateTime buildDate = DateTime.Parse("1/1/2000");
            Version myVersion = Assembly.GetExecutingAssembly().GetName().Version;
            buildDate = buildDate.AddDays(myVersion.Build);
            return buildDate;
        }

        private void writeSystemInfoToLog()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Utils.Log.writeLine($"SimViewer.exe was built at: " + BuildDate().ToShortDateString());
            Utils.Log.writeLine("Current version: " + version.Major + "." + version.Minor);
            Utils.Log.writeLine("Internet explorer version: " + browser.Version.ToString());
            Utils.Log.writeLine("OS Version: " + System.Environment.OSVersion.VersionString);
        }

        /// <summary>
        /// Pop-ups close without checks. For the main window, either the override flag or a
        /// confirmed exitApplication leads to saving the bounds (only from a normal window, so a
        /// maximized size never overwrites them). It then tells the page to shut down, waits two
        /// seconds, drops the browser reference and stops the server. Otherwise the close is
        /// cancelled.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.windowType != WindowType.MainWindow)
            {
                return;
            }
            if (this._overrideExitApplicationDialogs || this.exitApplication())
            {
                try
                {
                    if (this.WindowState == FormWindowState.Normal)
                    {
                        Properties.Settings.Default.Left = Left;
                        Properties.Settings.Default.Top = Top;
                        Properties.Settings.Default.Width = Width;
                        Properties.Settings.Default.Height = Height;
                    }
                    Properties.Settings.Default.IsMaximized = (this.WindowState == FormWindowState.Maximized);
                    Properties.Settings.Default.Save();

                    browser.Document?.InvokeScript("shutdownSimViewer");
                    System.Threading.Thread.Sleep(2000);
                    browser = null;

                    this.StopServers();
                }
                catch (Exception ex)
                {
                    Utils.Log.writeLine(ex.ToString());
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// After the main window has closed, ProcessManager.EnsureShutdown is given
        /// MaxShutdownTime.
        /// </summary>
        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (windowType == WindowType.Popup)
            {
                return;
            }
            ProcessManager.EnsureShutdown(MaxShutdownTime);
        }

        /// <summary>
        /// The pop-up browser's Application object is returned through PPDisp so the requested page
        /// opens in the new window. The pop-up reuses this window's port field, and the counter
        /// tracks it until its FormClosed.
        /// </summary>
        private void browser_NewWindow2(object sender, NewWindow2EventArgs e)
        {
            var newWindow = new MainWindow(WindowType.Popup);
            newWindow.playerPort = this.playerPort;
            PopupCounter.increment();
            newWindow.Show();
            newWindow.FormClosed += popup_FormClosed;
            e.PPDisp = newWindow.browser.Application;
        }

        private void popup_FormClosed(object sender, FormClosedEventArgs e)
        {
            PopupCounter.decrement();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            browser.Document.ExecCommand("Copy", false, null);
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            browser.Document.ExecCommand("Paste", false, null);
        }

        /// <summary>
        /// Hides the control box while deciding and returns true when there is no document. A
        /// "lang" cookie sets the resource culture first so the dialog text below is localized; for
        /// example, "lang=nb; x=1" splits into "lang" and "nb". On confirmation, the override flag
        /// is set and StopRecording hands stopSimViewer the expression that reaches
        /// ScriptInterface.closeApplication. StopRecording's false result cancels this close, so a
        /// later close, such as one from Application.Exit, skips the dialogs. Declining restores
        /// the control box.
        /// </summary>
        public bool exitApplication()
        {
            this.ControlBox = false;

            if (this.browser.Document == null)
            {
                return true;
            }

            if (!String.IsNullOrEmpty(browser.Document.Cookie))
            {
                foreach (var cookie in browser.Document.Cookie.Split(';'))
                {
                    var nameAndValue = cookie.Trim().Split('=');
                    if (nameAndValue[0] == "lang")
                    {
                        SetResourceCulture(nameAndValue[1]);
                    }
                }
            }

            if (this.windowType == WindowType.MainWindow)
            {
                if (PopupCounter.getCount() > 0)
                {
                    SessionViewerMessageBox popupExitMessageBox = new SessionViewerMessageBox();
                    popupExitMessageBox.StartPosition = FormStartPosition.CenterParent;
                    popupExitMessageBox.MessageText = Avs.Shared.AppResources.MainWindow_MoreThanOneWindowErrorMessage;
                    popupExitMessageBox.ShowDialog(this);
                    if (popupExitMessageBox.Ok)
                    {
                         _overrideExitApplicationDialogs = true;
                        return StopRecording("window.external.closeApplication()");
                    }
                    this.ControlBox = true;
                }
                else
                {
                    SessionViewerMessageBox exitMessageBox = new SessionViewerMessageBox();
                    exitMessageBox.StartPosition = FormStartPosition.CenterParent;
                    exitMessageBox.MessageText = Avs.Shared.AppResources.MainWindow_ExitApplicationErrorMessage;
                    exitMessageBox.ShowDialog(this);
                    if (exitMessageBox.Ok)
                    {
                        _overrideExitApplicationDialogs = true;
                        return StopRecording("window.external.closeApplication()");
                    }
                    this.ControlBox = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores empty values and switches only when the culture differs; an unknown name makes
        /// the CultureInfo constructor throw.
        /// </summary>
        private void SetResourceCulture(string lang)
        {
            if (!String.IsNullOrEmpty(lang))
            {
                CultureInfo ci = new CultureInfo(lang);
                if (Avs.Shared.AppResources.Culture == null || !Avs.Shared.AppResources.Culture.Equals(ci))
                {
                    Avs.Shared.AppResources.Culture = ci;
                    Thread.CurrentThread.CurrentUICulture = ci;
                    Thread.CurrentThread.CurrentCulture = ci;
                }
            }
        }

        /// <summary>
        /// Each completed document calls stopSimViewer with no callback.
        /// </summary>
        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            StopRecording(null);
        }

        /// <summary>
        /// On elmah.axd pages nothing is invoked and the method returns true. Otherwise it invokes
        /// stopSimViewer with the callback and returns false, maximizing a normal-sized window
        /// first when the app was started with "-configure".
        /// </summary>
        private bool StopRecording(object callback)
        {
            if (browser.Url != null && browser.Url.ToString().Contains("elmah.axd"))
            {
                return true;
            }
            browser.Document.InvokeScript("stopSimViewer", new object[] { callback });
            if (_startInConfiguration && WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
            }
            return false;
        }

        private void browser_DocumentTitleChanged(object sender, EventArgs e)
        {
            this.Text = browser.DocumentTitle;
        }

        /// <summary>
        /// Raised by the browser control; answered with a plain Refresh.
        /// </summary>
        private void browser_OnF5(object sender, EventArgs e)
        {
            browser.Refresh();
        }
    }
}
