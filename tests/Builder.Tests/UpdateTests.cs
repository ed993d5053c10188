using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.Update;

namespace Builder.Tests
{
    [Collection(AppCollection.Name)]
    public class UpdateTests
    {
        readonly AppFixture m_App;

        public UpdateTests(AppFixture App)
        {
            m_App = App;
        }

        /// <summary>
        /// Copies the installer template as the published file, so every version has the same bytes
        /// and only the folder name carries the version.
        /// </summary>
        void Publish(string strProduct, string strScope, string strVersion, string strFile)
        {
            string strFolder = Path.Combine(m_App.ServerData, strProduct, strScope, strVersion);
            Directory.CreateDirectory(strFolder);
            File.Copy(TestSolution.TemplatePath, Path.Combine(strFolder, strFile), true);
        }

        [Fact]
        public void NewerPackageIsOfferedAndInstalled()
        {
            string strTag = "pkg-" + Guid.NewGuid().ToString("N");
            Publish(strTag, "public", "1.2.0", "Installer.msi");
            string strLicense = TestLicense.Create(m_App.Home, strTag: strTag);

            // In the first round, 1.2.0 is published again and offered because nothing is
            // installed yet. In the second round, 1.3.0 is added, and reloading the licence offers
            // it over the installed 1.2.0.
            foreach (string strVersion in new[] { "1.2.0", "1.3.0" })
            {
                Publish(strTag, "public", strVersion, "Installer.msi");
                m_App.LoadLicense(strLicense);
                Form Prompt = m_App.WaitForDialog();
                Assert.Contains("Update the Standard installer package to verion " + strVersion + "?", m_App.OnUI(() => PromptText(Prompt)));
                m_App.Click(Prompt, "Yes");

                Form Sources = m_App.WaitForDialog(x => x is frmUpdateSources);
                // Install is enabled only once the dialog's check has finished, so the test polls
                // for that and then for the Installed status.
                AppFixture.WaitFor(() => m_App.OnUI(() => Sources.Controls["bttnInstall"].Enabled ? Sources : null));
                m_App.Click(Sources, "Install / Update");
                AppFixture.WaitFor(() => m_App.OnUI(() => Sources.Controls["lblStatus"].Text.StartsWith("Installed") ? Sources : null));
                m_App.CloseDialog(Sources);
                // UpdateControls refreshes the stub list and the checklist after the dialog has
                // installed the package.
                m_App.Call("UpdateControls");

                var Stub = m_App.OnUI(() => (Builder.Storage.InstallerStub)m_App.Get<ComboBox>("cbInstallerStubs").SelectedItem);
                Assert.Equal(new Version(strVersion), Stub.InstalledVersion);
                var Checklist = m_App.Get<CheckedListBox>("clbCheckList");
                Assert.True(m_App.OnUI(() => Checklist.GetItemChecked(Checklist.Items.IndexOf("Installer stub exists"))));
            }
        }

        /// <summary>
        /// Returns null when the form has no such field.
        /// </summary>
        internal static string PromptText(Form Prompt)
        {
            // Mono's message box paints its text instead of holding it in a control.
            var Field = Prompt.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return Field?.GetValue(Prompt) as string;
        }

        [Fact]
        public async Task ApplicationUpdatesFollowTheScope()
        {
            // Builder 9.0.0 is published only under Developer, so the first check finds no update
            // and the check after the toggle does.
            Publish("Builder", "Developer", "9.0.0", "Builder.msi");
            var Manager = m_App.Get<IApplicationUpdateManager>("m_UpdateManager");

            await m_App.OnUI(() => Manager.BeginCheck(null, true));
            Assert.False(Manager.IsUpdateAvailable);

            m_App.Call("ToggleUpdateScope", "Developer");
            await m_App.OnUI(() => Manager.BeginCheck(null, true));
            Assert.Equal(new Version(9, 0, 0), Manager.Latest.AvailableVersion);
            Assert.StartsWith("Update available: 9.0.0", m_App.OnUI(() => m_App.Get<ToolStripStatusLabel>("ccStatusBarUpdateIndicator1").Text));
            // Toggling a second time restores the scope for later tests, since they share this
            // program.
            m_App.Call("ToggleUpdateScope", "Developer");
        }

        [Fact]
        public async Task ChecksWithoutAServerFindNothing()
        {
            string strTag = "pkg-" + Guid.NewGuid().ToString("N");
            Publish(strTag, "public", "1.0.0", "Installer.msi");
            // With the server stopped, every check fails to connect. The finally block restarts it
            // on the same port and folder so that later tests still have a server.
            m_App.StopServer();
            try
            {
                var Manager = m_App.Get<IApplicationUpdateManager>("m_UpdateManager");
                await m_App.OnUI(() => Manager.BeginCheck(null, true));
                Assert.Null(Manager.Latest);
                Assert.Equal("Couldn't check for updates", m_App.OnUI(() => m_App.Get<ToolStripStatusLabel>("ccStatusBarUpdateIndicator1").Text));

                // The licence's package sits on the stopped server, so the sources dialog reports
                // the server as unreachable and keeps Install disabled.
                m_App.LoadLicense(TestLicense.Create(m_App.Home, strTag: strTag));
                IAsyncResult Updating = m_App.Begin(() => m_App.Call("tsbUpdateSources_Click", null, EventArgs.Empty));
                Form Sources = m_App.WaitForDialog(x => x is frmUpdateSources);
                AppFixture.WaitFor(() => m_App.OnUI(() => Sources.Controls["lblStatus"].Text == "Couldn't reach the update server." ? Sources : null));
                Assert.False(m_App.OnUI(() => Sources.Controls["bttnInstall"].Enabled));
                m_App.CloseDialog(Sources, Updating);
            }
            finally
            {
                m_App.StartServer();
            }
        }
    }
}
