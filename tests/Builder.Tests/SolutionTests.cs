/*
 * Checks that a solution keeps its settings through a save and reopen, refuses an unparsable
 * version, stores project paths relative to its folder, and blocks the build when incomplete.
 * Settings are compared through Describe, which joins every release and project field into one
 * string so that one assertion covers them all. Dialogs the main window opens modally are driven
 * with Begin, WaitForDialog and the dialog's own buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Builder.Storage;
using Xunit;

namespace Builder.Tests
{
    [Collection(AppCollection.Name)]
    public class SolutionTests
    {
        readonly AppFixture m_App;

        public SolutionTests(AppFixture App)
        {
            m_App = App;
        }

        /// <summary>
        /// Joins the release fields with |, then adds one group per project that starts with an
        /// empty field, so two projects give the release part followed by two |-led groups. Null
        /// fields join as empty text, so an unset value and an empty one compare equal.
        /// </summary>
        static string Describe(ReleaseSettings Release)
        {
            return string.Join("|", Release.ProductName, Release.ProductVersion, Release.UpgradeCode, Release.Manufacturer, Release.EmailAddress, Release.Website, Release.OutputPath, Release.RelativeOutputPath)
                + string.Concat(Release.ProjectFiles.Select(x => string.Join("|", "", x.ProjectFileSourcePath, x.PolicyFileSourcePath, x.DestinationFolder, x.CreateShortcut, x.Name, x.Description)));
        }

        [Fact]
        public void SavedSolutionOpensAgainWithTheSameSettings()
        {
            string strSolution = m_App.OpenSolution();
            string strOriginal = m_App.OnUI(() => Describe(m_App.Get<ReleaseSettings>("m_CurrentRelease")));
            string strCopy = Path.Combine(Path.GetDirectoryName(strSolution), "Copy.mdsx");

            // Saving under a new name puts that path first in the recent-solution menu.
            m_App.Call("DoSave", strCopy);
            Assert.Equal(strCopy, m_App.OnUI(() => m_App.Get<ToolStripSplitButton>("tsbOpenSolution").DropDownItems[0].Text));
            // The original solution is reopened so that clicking the menu entry really switches to
            // the other file.
            m_App.Call("LoadProject", strSolution);
            m_App.OnUI(() => m_App.Get<ToolStripSplitButton>("tsbOpenSolution").DropDownItems.Cast<ToolStripItem>().Single(x => x.Text == strCopy).PerformClick());

            Assert.Equal(strCopy, m_App.OnUI(() => m_App.Get<string>("m_strSolutionPath")));
            Assert.Equal(strOriginal, m_App.OnUI(() => Describe(m_App.Get<ReleaseSettings>("m_CurrentRelease"))));
            Assert.Equal(new[] { "Demo", "Second demo" }, m_App.OnUI(() => m_App.Get<ListBox>("lbProjects").Items.Cast<object>().Select(x => x.ToString()).ToArray()));
            Assert.Equal("License.rtf", m_App.OnUI(() => m_App.Get<TextBox>("txtCustomLicenseFile").Text));
        }

        [Fact]
        public void UnparsableVersionIsRefusedOnSave()
        {
            string strSolution = m_App.OpenSolution();
            string strSaved = File.ReadAllText(strSolution);
            m_App.OnUI(() => m_App.Get<TextBox>("txtVersion").Text = "1.x");

            // Save is clicked inside Dispatch so that the version error reaches the program's
            // exception handler, which shows it as a message box. The file on disk must stay
            // unchanged.
            IAsyncResult Saving = m_App.Begin(() => ErrorTests.Dispatch(() => m_App.Get<ToolStripSplitButton>("tsbSave").PerformClick()));
            Form Message = m_App.WaitForDialog();
            Assert.Equal("Enter a valid version, such as 1.0.0", m_App.OnUI(() => UpdateTests.PromptText(Message)));
            m_App.CloseDialog(Message, Saving);
            Assert.Equal(strSaved, File.ReadAllText(strSolution));
        }

        [Fact]
        public void AddedProjectPathsAreKeptRelativeToTheSolution()
        {
            string strFolder = Path.GetDirectoryName(m_App.OpenSolution());
            string strOutside = Path.Combine(m_App.Home, "Outside.mlpz");

            // A project inside the solution folder is stored relative to it, and one outside keeps
            // its full path. GetFullProjectFilePath gives the full path in both cases.
            ProjectItem Inside = AddProject(Path.Combine(strFolder, "Data", "Second.mlpz"));
            ProjectItem Outside = AddProject(strOutside);

            Assert.Equal(Path.Combine("Data", "Second.mlpz"), Inside.ProjectFileSourcePath);
            Assert.Equal(Path.Combine(strFolder, "Data", "Second.mlpz"), Inside.GetFullProjectFilePath(strFolder));
            Assert.Equal(strOutside, Outside.GetFullProjectFilePath(strFolder));
            // The test solution's two projects plus the two added here.
            Assert.Equal(4, m_App.OnUI(() => m_App.Get<ListBox>("lbProjects").Items.Count));
        }

        /// <summary>
        /// Fills the Add Project dialog's file and name boxes and presses OK, which closes the
        /// dialog. EndInvoke then waits for the click handler to return, and the last project in
        /// the release is the one just added.
        /// </summary>
        ProjectItem AddProject(string strPath)
        {
            IAsyncResult Adding = m_App.Begin(() => m_App.Call("bttnAddProject_Click", null, EventArgs.Empty));
            Form Dialog = m_App.WaitForDialog(x => x is frmEditProjectItem);
            m_App.OnUI(() => ((TextBox)Dialog.Controls["txtProjectFile"]).Text = strPath);
            m_App.OnUI(() => ((TextBox)Dialog.Controls["txtName"]).Text = "Added");
            m_App.Click(Dialog, "OK");
            m_App.MainForm.EndInvoke(Adding);
            return m_App.OnUI(() => m_App.Get<ReleaseSettings>("m_CurrentRelease").ProjectFiles.Last());
        }

        [Fact]
        public void IncompleteSolutionCantBeBuilt()
        {
            string strFolder = Path.GetDirectoryName(m_App.OpenSolution());
            Assert.True(m_App.OnUI(() => m_App.Get<Button>("bttnBuildInstaller").Enabled));

            // A field of 256 disables Build, because Windows Installer allows at most 255 in the
            // first two version fields. 1.2.0 enables it again.
            m_App.OnUI(() => m_App.Get<TextBox>("txtVersion").Text = "1.256.0");
            Assert.False(m_App.OnUI(() => m_App.Get<Button>("bttnBuildInstaller").Enabled));
            m_App.OnUI(() => m_App.Get<TextBox>("txtVersion").Text = "1.2.0");
            Assert.True(m_App.OnUI(() => m_App.Get<Button>("bttnBuildInstaller").Enabled));

            // Deleting a listed project file makes the configuration incomplete, and
            // UpdateControls is called so that the check runs again.
            File.Delete(Path.Combine(strFolder, "Demo.mlpz"));
            m_App.Call("UpdateControls");
            Assert.False(m_App.OnUI(() => m_App.Get<Button>("bttnBuildInstaller").Enabled));
            Assert.Equal("Complete configuration", m_App.OnUI(() => m_App.Get<ToolStripStatusLabel>("tsslBuildDone").Text));
        }
    }
}
