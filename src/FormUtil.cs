/*
 * Static helpers that place a form at fixed bounds, and that read the current user's Internet
 * Settings registry values to tell whether a proxy is on and whether it bypasses local addresses.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SimViewerBrowser
{
    public static class FormUtil
    {
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        public static void placeWindow(Form form, int left, int top, int width, int height)
        {
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(left, top, width, height);
        }

        public static bool proxyIsEnabled()
        {
            // A missing key or value gives null, read as 0, so the answer is no proxy.
            return System.Convert.ToInt32(readInternetSetting("ProxyEnable") ?? 0) != 0;
        }

        public static bool proxyBypassesLocalAddresses()
        {
            // A missing key or value gives null, which Convert.ToString turns into an empty
            // string, so the answer is false rather than an exception.
            return System.Convert.ToString(readInternetSetting("ProxyOverride")).Contains("<local>");
        }

        private static object readInternetSetting(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(InternetSettingsKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }
    }
}
