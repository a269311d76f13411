using System;
using Gallefen.Apps;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Gallefen.Apps.Browser
{
    internal partial class frmBrowser : Form, PluginWindowInterface
    {
        public frmBrowser()
        {
            InitializeComponent();
            // Script error dialogs are suppressed so a page cannot stall a hidden window with a
            // popup.
            webBrowser1.ScriptErrorsSuppressed = true;
            webBrowser1.NewWindow += new CancelEventHandler(webBrowser1_NewWindow);
        }

        private void webBrowser1_NewWindow(object sender, CancelEventArgs e)
        {
            // Requests for a new window are dropped, so everything stays inside this one control.
            e.Cancel = true;
        }

        private void tsbGoback_Click(object sender, EventArgs e)
        {
        }

        private void tsbForward_Click(object sender, EventArgs e)
        {
        }

        private void tsbRefresh_Click(object sender, EventArgs e)
        {
        }

        private void tsbMenu_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Explicit implementation, so the control is handed to plugin code only through the
        /// interface.
        /// </summary>
        WebBrowser PluginWindowInterface.Browser
        {
            get { return this.webBrowser1; }
        }
    }
}
