using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Builder.Tests
{
    [CollectionDefinition(Name)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
        public const string Name = "Builder";
    }

    /// <summary>
    /// Runs the program as Program.Main starts it, on its own UI thread, with a home folder of its
    /// own, and the server stand-in on the port the tests' App.config names.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public const int ServerPort = 8766;
        readonly Thread m_UIThread;

        public AppFixture()
        {
            Home = Path.Combine(Path.GetTempPath(), "builder-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            // Mono keeps the registry under the real home folder, so the last licence of an earlier
            // run is forgotten here, as on a new machine.
            ZENVAREL.Services.AppServices.SetId("Builder", false);
            using (RegistryKey Key = ZENVAREL.Persistence.Storage.UserAppDataRegistry(false))
            {
                Key.DeleteValue("LastLicense", false);
            }
            ServerData = Path.Combine(Home, "server");
            Directory.CreateDirectory(ServerData);

            StartServer();

            m_UIThread = new Thread(() => typeof(frmMain).Assembly.EntryPoint.Invoke(null, null));
            m_UIThread.SetApartmentState(ApartmentState.STA);
            m_UIThread.IsBackground = true;
            m_UIThread.Start();
            MainForm = (frmMain)WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x is frmMain && x.Visible));
            StatusAtStart = OnUI(() => Get<ToolStripStatusLabel>("tsslBuildDone").Text);
        }

        UpdateServer.Server m_Server;

        public void StartServer()
        {
            m_Server = new UpdateServer.Server(ServerPort, ServerData);
            m_Server.Start();
        }

        public void StopServer()
        {
            m_Server.Dispose();
        }

        public string Home { get; }

        public string ServerData { get; }

        public frmMain MainForm { get; }

        public string StatusAtStart { get; }

        public T OnUI<T>(Func<T> Action)
        {
            return (T)MainForm.Invoke(Action);
        }

        public void OnUI(Action Action)
        {
            MainForm.Invoke(Action);
        }

        /// <summary>
        /// Starts Action on the UI thread without waiting, for actions that show a modal dialog.
        /// </summary>
        public IAsyncResult Begin(Action Action)
        {
            return MainForm.BeginInvoke(Action);
        }

        /// <summary>
        /// Loads a licence as Open License does once its file is chosen.
        /// </summary>
        public void LoadLicense(string strPath)
        {
            Call("LoadLicense", strPath);
            Call("UpdateControls");
        }

        /// <summary>
        /// Loads a valid licence, installs the installer template and opens a complete test
        /// solution; returns the solution file's path.
        /// </summary>
        public string OpenSolution(string strVisualizer = "Plot", string strPolicy = TestSolution.ValidPolicy)
        {
            LoadLicense(TestLicense.Create(Home));
            TestSolution.InstallTemplate();
            string strSolution = TestSolution.Create(Home, OnUI(() => Get<BuilderLicense>("m_License")), strVisualizer, strPolicy);
            Call("LoadProject", strSolution);
            return strSolution;
        }

        public T Get<T>(string strField)
        {
            return (T)typeof(frmMain).GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainForm);
        }

        public object Call(string strMethod, params object[] Arguments)
        {
            MethodInfo Method = typeof(frmMain).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Single(x => x.Name == strMethod && x.GetParameters().Length == Arguments.Length);
            return OnUI(() => Method.Invoke(MainForm, Arguments));
        }

        /// <summary>
        /// Waits for an open form other than the main window, such as a dialog or a message box.
        /// </summary>
        public Form WaitForDialog(Func<Form, bool> Match = null)
        {
            return WaitFor(() => OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x != MainForm && x.Visible && (Match == null || Match(x)))));
        }

        /// <summary>
        /// Clicks the dialog's button with this text, such as a message box's Yes.
        /// </summary>
        public void Click(Form Dialog, string strButton)
        {
            OnUI(() => Dialog.Controls.OfType<Button>().Single(x => x.Text.Replace("&", "") == strButton).PerformClick());
        }

        /// <summary>
        /// Closes the dialog, then waits for the action that showed it (if Begin started it) to end,
        /// so that the next test doesn't run inside the dialog's message loop.
        /// </summary>
        public void CloseDialog(Form Dialog, IAsyncResult Showing = null)
        {
            OnUI(() => Dialog.Close());
            WaitFor(() => OnUI(() => Dialog.Visible ? null : Dialog));
            if (Showing != null)
                MainForm.EndInvoke(Showing);
        }

        public static T WaitFor<T>(Func<T> Find, int nSeconds = 30) where T : class
        {
            DateTime Until = DateTime.UtcNow.AddSeconds(nSeconds);
            while (DateTime.UtcNow < Until)
            {
                T Found = Find();
                if (Found != null)
                    return Found;
                Thread.Sleep(100);
            }
            throw new TimeoutException("Nothing appeared in time; open forms: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(x => x.GetType().Name + " '" + x.Text + "' " + x.Visible + " " + string.Join(";", x.Controls.Cast<Control>().Select(c => c.Name + "=" + c.Text + "/" + c.Enabled)))));
        }

        public void Dispose()
        {
            OnUI(() => MainForm.Close());
            m_UIThread.Join(TimeSpan.FromSeconds(10));
            m_Server.Dispose();
            Directory.Delete(Home, true);
        }
    }
}
