/*
 * Lists each granted installer package with its installed and server versions, checks the update
 * server for all of them once the dialog is on screen, and installs the selected package when the
 * server has a newer one. List rows follow the order of the installer list, so a selected index
 * maps straight back to its InstallerStub. The check's results are stored on the stubs themselves,
 * in UpdateInfo. The Install button stays disabled while the check runs and whenever the selected
 * package has nothing newer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Builder.Storage;
using ZENVAREL.Update;

namespace Builder
{
    /// <summary>
    /// Lists the licence's installer packages with their installed and available versions, and
    /// installs or updates the chosen one.
    /// </summary>
    public class frmUpdateSources : Form
    {
        readonly List<InstallerStub> m_Installers;
        readonly BuilderLicense m_License;
        readonly ListBox lbPackages;
        readonly Button bttnInstall;
        readonly Label lblStatus;
        // The packages are checked when the dialog shows; until then nothing is installed.
        bool m_bChecking = true;

        public frmUpdateSources(List<InstallerStub> Installers, BuilderLicense License)
        {
            m_Installers = Installers;
            m_License = License;

            Text = "Update Packages";
            ClientSize = new Size(520, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            lbPackages = new ListBox { Name = "lbPackages", Location = new Point(12, 12), Size = new Size(496, 170) };
            lbPackages.SelectedIndexChanged += (sender, e) => UpdateButtons();
            lblStatus = new Label { Name = "lblStatus", Location = new Point(12, 190), Size = new Size(496, 20), Text = "Checking for packages..." };
            bttnInstall = new Button { Name = "bttnInstall", Text = "Install / Update", Location = new Point(314, 220), Size = new Size(100, 28), Enabled = false };
            bttnInstall.Click += bttnInstall_Click;
            var bttnClose = new Button { Text = "Close", Location = new Point(420, 220), Size = new Size(88, 28), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lbPackages, lblStatus, bttnInstall, bttnClose });
            CancelButton = bttnClose;

            // Until the check has run, the available versions come from any UpdateInfo already on
            // the stubs and otherwise read unknown.
            ShowPackages();
            Shown += frmUpdateSources_Shown;
        }

        async void frmUpdateSources_Shown(object sender, EventArgs e)
        {
            await CheckForUpdates();
        }

        /// <summary>
        /// Packages are checked one after another, each awaited before the next. Awaiting from the
        /// UI thread resumes there, so the label and the list can be updated directly.
        /// </summary>
        async Task CheckForUpdates()
        {
            bool bServerAnswered = true;
            foreach (InstallerStub Stub in m_Installers)
            {
                var Engine = new ApplicationUpdateEngine(Stub.Tag, Stub.InstalledVersion, null, m_License);
                Stub.UpdateInfo = await Engine.CheckForUpdates();
                // A single package whose check got no answer is enough to report the server as
                // unreachable, even if the others were checked.
                bServerAnswered &= Engine.ServerAnswered;
            }
            // Cleared before ShowPackages so that UpdateButtons can enable Install.
            m_bChecking = false;
            if (!bServerAnswered)
                lblStatus.Text = "Couldn't reach the update server.";
            else
                lblStatus.Text = m_Installers.Any(x => x.UpdateInfo == null) ? "Some packages aren't on the update server." : "Checked for packages.";
            ShowPackages();
        }

        void ShowPackages()
        {
            // Remembers the selection across the rebuild. With nothing selected (-1), the first
            // row is chosen if there is one.
            int nSelected = Math.Max(lbPackages.SelectedIndex, 0);
            lbPackages.Items.Clear();
            foreach (InstallerStub Stub in m_Installers)
            {
                // A package installed without a readable .version file shows installed: yes.
                lbPackages.Items.Add(Stub.Description + " - installed: " + (Stub.Installed ? Stub.InstalledVersion?.ToString() ?? "yes" : "no")
                    + ", available: " + (Stub.UpdateInfo?.AvailableVersion.ToString() ?? "unknown"));
            }
            if (nSelected < lbPackages.Items.Count)
                lbPackages.SelectedIndex = nSelected;
            UpdateButtons();
        }

        /// <summary>
        /// This works because the list rows and m_Installers share one index order.
        /// </summary>
        InstallerStub SelectedStub => lbPackages.SelectedIndex >= 0 ? m_Installers[lbPackages.SelectedIndex] : null;

        void UpdateButtons()
        {
            // Also false while checking, so no install starts before the server's answer is known.
            bttnInstall.Enabled = !m_bChecking && SelectedStub != null && SelectedStub.UpdateAvailable;
        }

        async void bttnInstall_Click(object sender, EventArgs e)
        {
            InstallerStub Stub = SelectedStub;
            // Disabled at once so that a second click cannot start another install; ShowPackages
            // re-enables it if the package still has something newer.
            bttnInstall.Enabled = false;
            lblStatus.Text = "Installing " + Stub.Description + "...";
            lblStatus.Text = await Install(Stub);
            ShowPackages();
        }

        /// <summary>
        /// Downloads the package's newest version to where the builder finds it, keeping the version
        /// beside it.
        /// </summary>
        internal static async Task<string> Install(InstallerStub Stub)
        {
            try
            {
                string strDownloadPath = Stub.InstalledPath + ".download";
                // The package is downloaded beside the target under a .download name and only then
                // copied over it, so a failed download leaves the installed file in place.
                await Stub.UpdateInfo.DownloadTo(strDownloadPath);
                File.Copy(strDownloadPath, Stub.InstalledPath, true);
                File.Delete(strDownloadPath);
                // The version file is written last, so if the copy fails it still names the old
                // version.
                File.WriteAllText(Stub.VersionPath, Stub.UpdateInfo.AvailableVersion.ToString());
                return "Installed " + Stub.Description + " " + Stub.UpdateInfo.AvailableVersion + ".";
            }
            catch (Exception Error) when (Error is HttpRequestException || Error is IOException || Error is UnauthorizedAccessException)
            {
                // Only HTTP and file errors become a status message; other exceptions reach the
                // caller.
                return "Couldn't install " + Stub.Description + ": " + Error.Message;
            }
        }
    }
}
