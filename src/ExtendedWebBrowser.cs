/*
 * Extends the WinForms WebBrowser with two events: NewWindow2, which carries the ppDisp of the
 * ActiveX control's DWebBrowserEvents2 event, and OnF5, raised when F5 is released. CreateSink
 * connects a second event sink after the base class has connected its own, and DetachSink
 * disconnects it before the base detaches. The cookie field holds that connection between the two
 * calls. A NewWindow2 call from COM passes through WebBrowserEvents into a NewWindow2EventArgs and
 * back, so a handler's changes to PPDisp and Cancel reach the control.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SimViewerBrowser
{
    public class ExtendedWebBrowser : WebBrowser
    {
        private const int WM_KEYUP = 0x101;
        private AxHost.ConnectionPointCookie cookie;

        public event EventHandler<NewWindow2EventArgs> NewWindow2;
        public event EventHandler OnF5;

        /// <summary>
        /// The IWebBrowser2.Application of the control, handed back as ppDisp to open a new window in this browser.
        /// </summary>
        public object Application
        {
            get { return ActiveXInstance.GetType().InvokeMember("Application", BindingFlags.GetProperty, null, ActiveXInstance, null); }
        }

        protected override void CreateSink()
        {
            base.CreateSink();
            // The cookie keeps the connection point alive; WebBrowserEvents receives the calls and
            // forwards them to this control.
            cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new WebBrowserEvents(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                // Clearing the field stops a later DetachSink from disconnecting the same cookie
                // twice.
                cookie = null;
            }
            base.DetachSink();
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            // Masking with KeyCode drops modifier bits, so Shift+F5 or Ctrl+F5 also match; only
            // key-up fires OnF5.
            if (msg.Msg == WM_KEYUP && ((Keys)(int)msg.WParam & Keys.KeyCode) == Keys.F5 && OnF5 != null)
            {
                OnF5(this, EventArgs.Empty);
            }
            // The message always goes on to the base class, whether or not OnF5 fired.
            return base.PreProcessMessage(ref msg);
        }

        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface DWebBrowserEvents2
        {
            [DispId(251)]
            void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel);
        }

        [ClassInterface(ClassInterfaceType.None)]
        private class WebBrowserEvents : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly ExtendedWebBrowser browser;

            public WebBrowserEvents(ExtendedWebBrowser browser)
            {
                this.browser = browser;
            }

            public void NewWindow2(ref object ppDisp, ref bool cancel)
            {
                var e = new NewWindow2EventArgs(ppDisp, cancel);
                browser.NewWindow2?.Invoke(browser, e);
                // Copying back lets a handler hand over another browser's Application or cancel
                // the new window.
                ppDisp = e.PPDisp;
                cancel = e.Cancel;
            }
        }
    }

    public class NewWindow2EventArgs : CancelEventArgs
    {
        public NewWindow2EventArgs(object ppDisp, bool cancel) : base(cancel)
        {
            PPDisp = ppDisp;
        }

        public object PPDisp { get; set; }
    }
}
