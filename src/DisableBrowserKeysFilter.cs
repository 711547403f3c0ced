/*
 * Drops browser shortcut keystrokes for the whole application before any control sees them. Once
 * registered as a message filter, PreFilterMessage returns true for Ctrl+P, Ctrl+N, Alt+Enter, the
 * browser navigation keys and F5, which discards the message. It returns false for everything
 * else, so those messages are dispatched normally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SimViewerBrowser
{
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public class DisableBrowserKeysFilter : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;


        public bool PreFilterMessage(ref Message m)
        {
            // Masking with Keys.KeyCode strips modifier bits, so a WParam of 0x50 yields Keys.P.
            // The key code is read this way for every message, whether it is a key message or not.
            Keys keyCode = (Keys)(int)m.WParam & Keys.KeyCode;
            bool control = (Control.ModifierKeys & Keys.Control) != Keys.None;

            //Block ctrl-n and ctrl-p
            if (keyCode == Keys.P || keyCode == Keys.N)
            {
                // This test does not look at m.Msg, so while Ctrl is held both the key-down and
                // the key-up of P or N are swallowed.
                if (control)
                {
                    return true;
                }
            }

            //Block alt + enter
            if (m.Msg == WM_SYSKEYDOWN && keyCode == Keys.Enter)
            {
                return true;
            }

            // Alt+Enter arrives as WM_SYSKEYDOWN, which is why it has its own test above; the keys
            // listed here are only blocked on a plain WM_KEYDOWN.
            List<Keys> deniedKeys = new List<Keys>();
            //block back button and other web navigation buttons
            deniedKeys.Add(Keys.BrowserBack);
            deniedKeys.Add(Keys.BrowserFavorites);
            deniedKeys.Add(Keys.BrowserForward);
            deniedKeys.Add(Keys.BrowserHome);
            deniedKeys.Add(Keys.BrowserRefresh);
            deniedKeys.Add(Keys.BrowserSearch);
            deniedKeys.Add(Keys.BrowserStop);
            //block f5 - use refresh button instead
            deniedKeys.Add(Keys.F5);


            if (m.Msg == WM_KEYDOWN && deniedKeys.Contains(keyCode))
            {
                return true;
            }
            // Returning false lets the message continue on to its target window.
            return false;
        }
    }
}
