using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Gallefen.Apps.Browser.Tests
{
    /// <summary>
    /// The plugin that Browser.exe loads in the tests: it writes down what it received and, once the
    /// window is shown, what the window looks like, then closes the window.
    /// </summary>
    public class RecordingPlugin
    {
        public WebBrowser Browser { get; set; }

        public Dictionary<string, string> Parameters { get; set; }

        public void Init()
        {
            Form form = Browser.FindForm();
            List<string> lines = Parameters.Select(p => "param." + p.Key + "=" + p.Value).ToList();
            lines.Add("visibleAtInit=" + form.Visible);
            form.Shown += delegate
            {
                CancelEventArgs newWindow = new CancelEventArgs();
                typeof(WebBrowser).GetMethod("OnNewWindow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Browser, new object[] { newWindow });
                string exe = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                lines.Add("text=" + form.Text);
                lines.Add("icon=" + form.Icon.Size);
                lines.Add("left=" + form.Left);
                lines.Add("size=" + form.Size);
                lines.Add("taskbar=" + form.ShowInTaskbar);
                lines.Add("fills=" + (Browser.Bounds == form.ClientRectangle));
                lines.Add("scriptErrorsSuppressed=" + Browser.ScriptErrorsSuppressed);
                lines.Add("newWindowCancelled=" + newWindow.Cancel);
                lines.Add("kernel=" + Registry.GetValue(BrowserTests.EmulationKey, exe, null));
                File.WriteAllLines(Parameters["out"], lines);
                form.Close();
            };
        }
    }

    public class BrowserTests
    {
        internal const string EmulationKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Starts Browser.exe as its users do, under mono, and waits for it to end by itself.
        /// </summary>
        static void Run(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "Browser.exe") + "\" " + string.Join(" ", args));
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                bool ended = process.WaitForExit(60000);
                if (!ended) process.Kill();
                Assert.True(ended, "Browser.exe did not end by itself");
            }
        }

        [Fact]
        public void WindowOpensWithPluginParametersKernelAndHiddenPlace()
        {
            string output = Path.GetTempFileName();
            // A value that a previous run is unlikely to have stored, so the write is exercised.
            string kernel = (7000 + Environment.TickCount % 1000).ToString();
            string[] kept =
            {
                "filename=" + typeof(RecordingPlugin).Assembly.Location, "typename=" + typeof(RecordingPlugin).FullName,
                "out=" + output, "width=640", "height=480", "ishide=1", "kernel=" + kernel,
            };
            Run(kept.Concat(new[] { "msg=first", "msg=a%3Db%20c", "a=b=c", "word" }).ToArray());

            Dictionary<string, string> seen = File.ReadAllLines(output).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
            File.Delete(output);
            Assert.Equal(
                kept.Concat(new[] { "msg=a=b c" }).Select(p => "param." + p).OrderBy(p => p),
                seen.Where(p => p.Key.StartsWith("param.")).Select(p => p.Key + "=" + p.Value).OrderBy(p => p));
            Assert.Equal("False", seen["visibleAtInit"]);
            using (frmBrowser designed = new frmBrowser())
            {
                Assert.Equal(designed.Text, seen["text"]);
                Assert.Equal(designed.Icon.Size.ToString(), seen["icon"]);
            }
            Assert.Equal("-650", seen["left"]);
            Assert.Equal("{Width=640, Height=480}", seen["size"]);
            Assert.Equal("False", seen["taskbar"]);
            Assert.Equal("True", seen["fills"]);
            Assert.Equal("True", seen["scriptErrorsSuppressed"]);
            Assert.Equal("True", seen["newWindowCancelled"]);
            Assert.Equal(kernel, seen["kernel"]);
        }

        [Fact]
        public void NonNumericKernelIsLoggedAsUnhandledException()
        {
            string log = Path.Combine(Folder, "data", "log", DateTime.Today.ToString("yy-MM-dd") + ".txt");
            int before = File.Exists(log) ? File.ReadAllText(log).Length : 0;
            Run("kernel=abc");
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\r?\nSystem.FormatException[\s\S]*\r?\n\r?\n$", File.ReadAllText(log).Substring(before));
        }

        [Fact]
        public void PluginThatFailsToLoadThrowsAndNoPluginIsAttached()
        {
            Program.Parameters = new Dictionary<string, string> { { "filename", "missing-plugin.dll" } };
            // Main shows the message of what Init throws.
            Assert.ThrowsAny<IOException>(() => Plugin.Init());
            // The window then opens without a plugin: nothing is asked of it.
            Plugin.OnCreateWindow(null);
        }

        [Fact]
        public void CookiesSetForUrlAreReadOnAnotherPathOfItsHost()
        {
            BrowserHelper.SetCookie("http://cookies.test/login", "sid=42; lang=zh");
            Assert.Equal("sid=42; lang=zh", BrowserHelper.GetCookie("http://cookies.test/home?page=1"));
            Assert.Null(BrowserHelper.GetCookie("http://nocookie.test/"));
        }
    }
}
