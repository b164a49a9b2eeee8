using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DotNetDemoApp.Tests
{
    /// <summary>
    /// Runs the real Autovue form on a UI thread of its own, as Program.Main does, and works its
    /// controls the way a user does.
    /// </summary>
    public sealed class FormDriver : IDisposable
    {
        public static readonly string ViewerInstallDir = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/AutovueViewer/bin"));
        public static readonly string CacheFile = Path.GetTempPath() + "\\DotNetDemoApp.tmp";
        public Autovue Form;
        private readonly Thread thread;
        private bool stuck = false;

        public FormDriver()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                Form = new Autovue();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(shown.WaitOne(30000), "the form did not show");
        }

        /// <summary>A driver whose viewer is open on a free port, with Java Console as given.</summary>
        public static FormDriver WithViewer(bool javaConsole = false)
        {
            FormDriver driver = new FormDriver();
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();
            driver.Type("DDInstalDirEdit", ViewerInstallDir);
            driver.Type("JSONRPCPortEdit", port);
            driver.Ui(() => ((CheckBox)driver.Find("JavaConsoleCheckBox")).Checked = javaConsole);
            driver.Click("openAutovueButton");
            return driver;
        }

        public bool Alive
        {
            get { return thread.IsAlive && !stuck && Viewer != null && !Viewer.HasExited; }
        }

        /// <summary>Runs on the UI thread; fails after 30 s, as when a MessageBox holds the form.</summary>
        public T Ui<T>(Func<T> action)
        {
            IAsyncResult call = Form.BeginInvoke(action);
            stuck = !call.AsyncWaitHandle.WaitOne(30000);
            Assert.False(stuck, "the form did not answer within 30 s");
            return (T)Form.EndInvoke(call);
        }

        public Control Find(string name)
        {
            return Form.Controls.Find(name, true).Single();
        }

        public void Type(string edit, string text)
        {
            Ui(() => Find(edit).Text = text);
        }

        public void Click(string button)
        {
            Ui(() => { ((Button)Find(button)).PerformClick(); return 0; });
        }

        /// <summary>Sets a check box by clicking it, so its Click handler runs.</summary>
        public void Check(string box, bool value)
        {
            if (Ui(() => ((CheckBox)Find(box)).Checked) != value)
                Raise(box, "OnClick", EventArgs.Empty);
        }

        /// <summary>Calls a control's protected On… method, as Windows Forms does for user input.</summary>
        public void Raise(string control, string method, EventArgs args)
        {
            Ui(() => typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Find(control), new object[] { args }));
        }

        public string[] Notes()
        {
            return Ui(() => ((ListBox)Find("notificationListBox")).Items.Cast<object>().Select(o => o.ToString()).ToArray());
        }

        public string[] WindowIDs()
        {
            return Ui(() => ((ComboBox)Find("WindowIDComboBox")).Items.Cast<object>().Select(o => o.ToString()).ToArray());
        }

        public string WindowID
        {
            get { return Ui(() => Find("WindowIDComboBox").Text); }
        }

        /// <summary>The viewer process that the form's CJVueAppLib started, while it has one.</summary>
        public Process Viewer
        {
            get
            {
                object lib = Field(Form, "JVueAppLib");
                return lib == null ? null : (Process)Field(lib, "JVueProcess");
            }
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Waits up to ten seconds for the form to show a notification that starts so.</summary>
        public void WaitForNote(string start)
        {
            for (int i = 0; i < 200 && !Notes().Any(n => n.StartsWith(start)); i++)
                Thread.Sleep(50);
            Assert.Contains(Notes(), n => n.StartsWith(start));
        }

        public void Dispose()
        {
            if (thread.IsAlive && !Form.IsDisposed && !stuck)
                Form.BeginInvoke((Action)Form.Close);
            if ((stuck || !thread.Join(30000)) && Viewer != null && !Viewer.HasExited)
                Viewer.Kill();
        }
    }

    /// <summary>
    /// One opened viewer shared by the tests that need it, opened again when a test has ended it;
    /// the user's cached fields are put back once all tests have run.
    /// </summary>
    public sealed class SharedViewer : IDisposable
    {
        private readonly byte[] userCache = File.Exists(FormDriver.CacheFile) ? File.ReadAllBytes(FormDriver.CacheFile) : null;
        private FormDriver driver;

        public FormDriver Driver
        {
            get
            {
                if (driver == null || !driver.Alive)
                {
                    Close();
                    driver = FormDriver.WithViewer();
                }
                return driver;
            }
        }

        /// <summary>Closes the shared form, since Mono's X11 driver can crash with two form threads at once.</summary>
        public void Close()
        {
            if (driver != null)
                driver.Dispose();
            driver = null;
        }

        public void Dispose()
        {
            Close();
            if (userCache == null)
                File.Delete(FormDriver.CacheFile);
            else
                File.WriteAllBytes(FormDriver.CacheFile, userCache);
        }
    }

    [CollectionDefinition("Autovue")]
    public class AutovueCollection : ICollectionFixture<SharedViewer> { }
}
