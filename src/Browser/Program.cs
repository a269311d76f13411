using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Collections.Generic;
using System.Text;
using Gallefen.Apps;

namespace Gallefen.Apps.Browser
{
    static class Program
    {
        static public Dictionary<string, string> Parameters;

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Only logs. It does not stop the process from terminating.
            AppDomain.CurrentDomain.UnhandledException +=
                delegate(object s, UnhandledExceptionEventArgs e)
                {
                    Logger.Instance.Write(e.ExceptionObject.ToString());
                };

            Parameters = new Dictionary<string, string>();
            foreach (string s in args)
            {
                // Only arguments of the form key=value with exactly one '=' are kept. Values are
                // URL-decoded as UTF-8, so an encoded '=' survives the split, and a repeated key
                // keeps its last value.
                string[] ss = s.Split(new char[] { '=' });
                if (ss.Length == 2)
                {
                    Parameters[ss[0]] = HttpUtility.UrlDecode(ss[1], Encoding.UTF8);
                }
            }

            if (Parameters.ContainsKey("kernel"))
            {
                // int.Parse throws on non-numeric text, and any number is accepted even if it is
                // not a named kernel.
                BrowserHelper.IEKernel kernel = (BrowserHelper.IEKernel)int.Parse(Parameters["kernel"]);
                string programName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                BrowserHelper.IEKernel? currentKernel = BrowserHelper.GetWebBrowserKernel(programName);
                // Writes only when the stored value differs or is absent, and always before the
                // browser control is created.
                if (currentKernel != kernel || !currentKernel.HasValue)
                {
                    BrowserHelper.SetWebBrowserKernel(programName, kernel);
                }
            }

            try
            {
                Plugin.Init();
            }
            catch (Exception ex)
            {
                // A plugin load failure is shown, and the window still opens without a plugin.
                MessageBox.Show(ex.Message);
            }

            frmBrowser window = CreateWindow();
            // Blocks until the window closes.
            window.ShowDialog();

            // 防止内存泄漏
            Process.GetCurrentProcess().Kill();
        }

        static frmBrowser CreateWindow()
        {
            frmBrowser frmBrowser1 = new frmBrowser();
            // Size is applied first because the hidden offset below uses Width.
            if (Parameters.ContainsKey("width")) frmBrowser1.Width = int.Parse(Parameters["width"]);
            if (Parameters.ContainsKey("height")) frmBrowser1.Height = int.Parse(Parameters["height"]);
            if (Parameters.ContainsKey("ishide") && Parameters["ishide"] == "1")
            {
                // Hiding moves the window off-screen to the left. For example, Width 800 gives
                // Left -810.
                frmBrowser1.StartPosition = FormStartPosition.Manual;
                frmBrowser1.Left = -(frmBrowser1.Width + 10);
                frmBrowser1.ShowInTaskbar = false;
            }

            // The plugin is attached before the window is shown.
            Plugin.OnCreateWindow(frmBrowser1);
            return frmBrowser1;
        }
    }
}
