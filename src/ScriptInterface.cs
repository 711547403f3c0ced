/*
 * Gives page scripts a COM-visible object, set as the browser's ObjectForScripting. Its public
 * methods run file dialogs, hold a read handle on a file, open external links or files under the
 * program folder, set the caption, and minimize or exit the application. openFile raises OpenFile,
 * which MainWindow turns into a navigation to the chosen file, and a FileLocationManager supplies
 * the default save folder.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using UnifiedTools;
using System.IO;

namespace SimViewerBrowser
{
    [ComVisibleAttribute(true)]
    public class ScriptInterface
    {
        public event EventHandler<OpenFileEventArgs> OpenFile;

        private FileLocationManager _fileLocationManager;
        private Form _form;
        /// <summary>
        /// Read handle kept open by lockFile; while it is held, others can still read and write the
        /// file but cannot delete it.
        /// </summary>
        private FileStream _fileLock;

        public ScriptInterface(Form form)
        {
            _form = form;
            try
            {
                // Construction failures are shown in a message box and leave _fileLocationManager
                // null.
                _fileLocationManager = new FileLocationManager(true, System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Zalrevel Medical\\SimSW\\", "en");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Runs the dialog on the form's thread via Invoke. It returns true only if a file was
        /// chosen and OpenFile has a subscriber, and the held file is released before OpenFile
        /// fires.
        /// </summary>
        public bool openFile()
        {
            bool result = false;
            _form.Invoke((Action)(() =>
            {
                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.Filter = "Simulation Activity File|*.ssx";
                DialogResult dr = openDialog.ShowDialog(_form);
                if (dr == DialogResult.OK)
                {
                    if (OpenFile != null)
                    {
                        unlockFile();
                        OpenFile(this, new OpenFileEventArgs() { Filename = openDialog.FileName });
                        result = true;
                    }
                }
 
            }));
            return result;
        }

        /// <summary>
        /// With an empty path, the default folder comes from the backup location. Returns the
        /// chosen name, or null when the dialog is cancelled.
        /// </summary>
        public string saveFileAsDialog(string filename, string path = "")
        {
            try
            {
                if (path == "")
                {
                    path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    path = _fileLocationManager.GetPathWithoutCategory(FileLocationEnum.Backup, true, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = filename;
            saveDialog.InitialDirectory = path;
            saveDialog.Filter = "Simulation Activity File|*.ssx";
            DialogResult dr = saveDialog.ShowDialog(_form);
            if (dr == DialogResult.OK)
            {
                return saveDialog.FileName;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Any earlier handle is released first, so at most one file is held at a time.
        /// </summary>
        public void lockFile(string path)
        {
            unlockFile();
            _fileLock = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        }

        /// <summary>
        /// When no file is held, this only clears the field.
        /// </summary>
        public void unlockFile()
        {
            if (_fileLock != null)
            {
                _fileLock.Close();
            }
            _fileLock = null;
        }

        public void closeApplication()
        {
            Application.Exit();
        }

        /// <summary>
        /// Parses the environment variable as an integer. A value of 2 gives one caption; anything
        /// else, including a missing or non-numeric value (which leaves 0), gives the other. A
        /// later DocumentTitleChanged in MainWindow replaces the caption.
        /// </summary>
        public void showIsLicensed()
        {
            var level = Environment.GetEnvironmentVariable("ZALREVEL_SIMVIEWER");
            int l = 0;
            Int32.TryParse(level, out l);

            if (l == 2)
            {
                this._form.Text = "SimView Mobile Full License";
            }
            else
            {
                this._form.Text = "Session Viewer Full License";
            }
        }

        /// <summary>
        /// Only absolute http, https or mailto addresses are started; any other value is logged and
        /// ignored.
        /// </summary>
        public void openUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !IsExternalLinkScheme(uri))
            {
                Utils.Log.writeLine("Could not open url: " + url);
                return;
            }

            Process.Start(uri.AbsoluteUri);

        }

        private static bool IsExternalLinkScheme(Uri uri)
        {
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto;
        }

        /// <summary>
        /// Resolves the path against the startup folder and starts the file only if it stays inside
        /// that folder: "docs\guide.pdf" passes, while "..\x.exe" resolves above it and is refused.
        /// The trailing separator on basePath stops a sibling folder such as "App2" from matching
        /// "App".
        /// </summary>
        public void openFileRelativePath(string relativePath)
        {
            try
            {
                var basePath = Path.GetFullPath(Application.StartupPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(Path.Combine(Application.StartupPath, relativePath));
                if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    Utils.Log.writeLine("Could not open file: " + relativePath);
                    return;
                }
                Process.Start(fullPath);
            }
            catch (Exception ex)
            {
                Utils.Log.writeLine("Could not open file: " + relativePath);
            }
        }

        public void MinimizeForm()
        {
            _form.WindowState = FormWindowState.Minimized;
        }

    }

    /// <summary>
    /// Carries the chosen file name from openFile to the OpenFile handlers.
    /// </summary>
    public class OpenFileEventArgs : EventArgs
    {
        public string Filename { get; set; }
    }

    public class SaveFileEventArgs : EventArgs
    {
        public string Filename { get; set; }
        public Guid SimulationId { get; set; }
    }
}
