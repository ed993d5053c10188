/*
 * Main window of a Windows Forms tool that loads a licence certificate, edits the release settings
 * of a solution stored as an XML file, and builds an installer from them with InstallBuilder.
 * Three fields hold the shared state: m_License, m_CurrentRelease and m_strSolutionPath. Almost
 * every user action ends in UpdateControls, which rebuilds the readiness checklist, the status
 * text and the enabled state of each control from that state and the text boxes. A licence has to
 * be loaded before a solution can be created or opened. UpdateReleaseData copies the text boxes
 * into the release before each save or build. DoSave writes the solution layout and LoadProject
 * reads it back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using ML;
using ZENVAREL;
using ZENVAREL.Persistence;
using ZENVAREL.ServicesModel.ErrorHandling;
using ZENVAREL.Shell;
using ZENVAREL.Update;
using NLog;


namespace Builder
{
    /// <summary>
    /// The form hands itself to ApplicationUpdateManager in the constructor, so the update
    /// machinery can call ExitApplication to close this window.
    /// </summary>
    public class frmMain : Form, IApplicationUpdate
    {
        /// <summary>
        /// Raised from frmMain_FormClosing through EventHelper.Dispatch, after the user settings
        /// have been saved.
        /// </summary>
        public event EventHandler ApplicationClosing;

        /// <summary>
        /// Null until a licence loads, and set back to null when a load fails with
        /// LicenseFaultException. UpdateReleaseData and UpdateSources dereference it without a
        /// check.
        /// </summary>
        private BuilderLicense m_License;
        /// <summary>
        /// Null until File &gt; New or a project load, and replaced as a whole by either one.
        /// Project add, edit and remove do nothing while it is null.
        /// </summary>
        private Builder.Storage.ReleaseSettings m_CurrentRelease;
        /// <summary>
        /// Created once in the constructor and shared with the status bar indicator and the Check
        /// for updates dialog. Its Scope is toggled from the Debug menu.
        /// </summary>
        private readonly IApplicationUpdateManager m_UpdateManager;
        /// <summary>
        /// Set only after DoSave has written the file or LoadProject has parsed it. Its folder is
        /// the base for relative project, policy, custom licence and output paths.
        /// </summary>
        private string m_strSolutionPath;

        /// <summary>
        /// Each entry is reloaded through LoadLicense(string), and new entries are added by
        /// LoadLicense whether or not the load succeeded.
        /// </summary>
        private readonly RecentFilesManager m_RecentLicensesManager;
        /// <summary>
        /// Entries are added by DoSave and LoadProject, and a chosen entry reopens through
        /// DoOpen(string), which first requires a licence.
        /// </summary>
        private readonly RecentFilesManager m_RecentProjectsManager;
        /// <summary>
        /// Registry value name under the user's application key. LoadLicense writes the last
        /// licence path there, and frmMain_Shown reads it back at startup.
        /// </summary>
        private const string LastLicenseKey = @"LastLicense";

        #region Constructor

        /// <summary>
        /// InitializeComponent must run before anything else here because every later step touches
        /// designer controls. The recent-file managers are created after the first UpdateControls
        /// call, which is why that call can run before they exist.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            // Registers the web pages before any menu handler can ask for them through
            // AppServices.Require.
            SetupWebDestinations();

            // Setup updates
            m_UpdateManager = new ApplicationUpdateManager(@"Builder", this);
            // The indicator and the form share one manager instance, so checks started here show
            // in the status bar.
            ccStatusBarUpdateIndicator1.UpdateManager = m_UpdateManager;

            // No licence or release exists yet, so this disables most actions and sets the status
            // to "Load a license".
            UpdateControls();

            // Setup the recent licenses list and tool strip UI
            this.SetDefaultIcon(Properties.Resources.Builder);
            // Recent licences reload through LoadLicense, and recent projects reopen through
            // DoOpen(string).
            m_RecentLicensesManager = new RecentFilesManager(strPath => LoadLicense(strPath), "Recent certificates");
            // Ties the recent licence list to the Open License split button.
            m_RecentLicensesManager.AttachUI(tsbOpenLicense);

            // Setup the recent project list and tool strip UI
            m_RecentProjectsManager = new RecentFilesManager(this.DoOpen, "Recent projects");
            // Ties the recent project list to the Open split button, whose main click goes through
            // mnuFileOpen_Click instead.
            m_RecentProjectsManager.AttachUI(tsbOpenSolution);
        }

        /// <summary>
        /// Builds the table of web pages used by the Help and licence menus and registers it as the
        /// IWebDestinations service.
        /// </summary>
        private void SetupWebDestinations()
        {
            Uri Home = new Uri("https://www.EvbeRex.example");
            // Relative pages are resolved against Home.
            WebDestinations WebPages = new WebDestinations
            {
                HomePage = Home,
                BuyNowPage = new Uri(Home, "buy-builder/"),
                ContactPage = new Uri(Home, "contact-us/"),
                VersionHistoryPage = new Uri(Home, "download/builder-history/"),
                DocumentationHomePage = new Uri(Home, "documentation/builder/builder-introduction/"),
                DocumentationBasePage = new Uri(Home, "documentation/builder/"),
                ForumPage = new Uri(Home, "discussion/"),
                NewsletterSubscriptionPage = new Uri(Home, "subscribe"),
                FacebookPage = new Uri("https://www.facebook.com/EvbeRex/"),
                YouTubePage = new Uri("https://www.youtube.com/user/evberex/"),
            };
            // These keys must match the Get calls in tsmRenewLicense_Click and
            // tsmRenewMaintenance_Click. Both renewals currently lead to the buy page.
            WebPages.Add("renew-license", WebPages.BuyNowPage);
            WebPages.Add("renew-maintenance", WebPages.BuyNowPage);

            // After this call, AppServices.Require<IWebDestinations> in the menu handlers receives
            // this instance.
            ZENVAREL.Services.AppServices.Register<IWebDestinations>(WebPages);
        }

        #endregion

        #region Form Events

        /// <summary>
        /// Starts an update check as soon as the form loads, without awaiting its task.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            // The returned task is discarded here. frmMain_Shown starts a check of its own and
            // awaits that one.
            m_UpdateManager.BeginCheck(null, true);
        }


        /// <summary>
        /// Runs before the window closes, so listeners to ApplicationClosing can rely on the
        /// settings already being saved.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Settings are saved before ApplicationClosing is dispatched to listeners.
            Builder.Properties.Settings.Default.Save();
            EventHelper.Dispatch(ApplicationClosing, this);
        }

        /// <summary>
        /// Wired to FormClosed in InitializeComponent but does nothing.
        /// </summary>
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        /// <summary>
        /// Always reports true once Close has been requested.
        /// </summary>
        public bool ExitApplication()
        {
            this.Close();

            return true;
        }

        /// <summary>
        /// Key may be null, hence the null-conditional. A remembered licence is loaded only if the
        /// file still exists.
        /// </summary>
        private async void frmMain_Shown(object sender, EventArgs e)
        {
            // Load the most recent license
            using (RegistryKey Key = ZENVAREL.Persistence.Storage.UserAppDataRegistry(false))
            {
                string strPath = Key?.GetValue(LastLicenseKey) as string;
                if (!string.IsNullOrEmpty(strPath) && File.Exists(strPath))
                {
                    // Loading here also fills the package list, adds the path to the recent list,
                    // rewrites the registry value and starts the package update checks.
                    LoadLicense(strPath);
                }
            }

            // Check for updates to the application
            await m_UpdateManager.BeginCheck(null, true);
        }

        #endregion Form Events

        #region Internal

        /// <summary>
        /// Rebuilds the installer package combo box from the current licence. With no licence it is
        /// left empty, and then GetInstallerStubPath returns an empty string.
        /// </summary>
        private void PopulateInstallerStubList()
        {
            // Choosing the first entry raises SelectedIndexChanged, which refreshes the checklist.
            cbInstallerStubs.Items.Clear();
            if (m_License != null)
            {
                // The combo box holds the InstallerStub objects themselves, and
                // GetInstallerStubInfo casts SelectedItem back to that type.
                cbInstallerStubs.Items.AddRange(m_License.Installers.ToArray());
                if (cbInstallerStubs.Items.Count > 0)
                {
                    cbInstallerStubs.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Returns the folder named Source under the user's local application data folder.
        /// </summary>
        private string GetInstallerStubSourceFolder()
        {
            return Path.Combine(ZENVAREL.Persistence.Storage.UserLocalAppDataPath(), "Source");
        }

        /// <summary>
        /// Returns the full path of the selected package only when it is installed, and an empty
        /// string otherwise. UpdateControls and the Debug menu depend on that empty result.
        /// </summary>
        private string GetInstallerStubPath()
        {
            Builder.Storage.InstallerStub Stub = GetInstallerStubInfo();
            if (Stub != null && Stub.Installed)
            {
                // Installed stubs live under the local app data folder, in a subfolder named by
                // the stub's tag.
                return Path.Combine(ZENVAREL.Persistence.Storage.UserLocalAppDataPath(), Stub.Tag, Stub.Filename);
            }

            // File.Exists returns false for an empty string, so this result marks the installer
            // stub check as failed.
            return string.Empty;
        }

        /// <summary>
        /// Returns null when nothing is selected or the item is not an InstallerStub.
        /// </summary>
        private Builder.Storage.InstallerStub GetInstallerStubInfo()
        {
            return cbInstallerStubs.SelectedItem as Builder.Storage.InstallerStub;
        }

        /// <summary>
        /// UpdateReleaseData must run first so the builder receives the values currently in the
        /// text boxes, not the ones last loaded or saved.
        /// </summary>
        private InstallBuilder CreateBuilder()
        {
            // GetSolutionFolder returns null when no solution path has been set.
            string strSolutionFolder = GetSolutionFolder();
            string strInstallerStubPath = GetInstallerStubPath();

            UpdateReleaseData();
            // The builder writes its messages to ccOutput1, and bttnBuildInstaller_Click reads
            // AnyErrors and AnyWarnings from that control once Build returns.
            return new InstallBuilder(strSolutionFolder, strInstallerStubPath, txtCustomLicenseFile.Text,  m_License, m_CurrentRelease, ccOutput1);
        }

        /// <summary>
        /// Each stub is checked on its own, so several package prompts can appear one after
        /// another. The continuation runs on the UI synchronization context because it shows a
        /// MessageBox and may open the update dialog.
        /// </summary>
        private void StartCheckForInstallerStubUpdates(BuilderLicense License)
        {
            // No check starts for a missing or expired licence, so an expired licence never
            // produces a package prompt.
            if (License != null && !License.IsLicenseExpired)
            {
                foreach (Builder.Storage.InstallerStub Stub in License.Installers)
                {
                    // Stub is a per-iteration foreach variable, so each continuation updates its
                    // own package.
                    ApplicationUpdateEngine Engine = new ApplicationUpdateEngine(Stub.Tag, Stub.InstalledVersion, null, License);
                    Engine.CheckForUpdates().ContinueWith(x =>
                        {
                            // Faulted and canceled tasks, and tasks that complete with a null
                            // result, all go to the else branch.
                            if (x.Status == TaskStatus.RanToCompletion && x.Result != null)
                            {
                                Stub.UpdateInfo = x.Result;
                                // UpdateAvailable is read only after UpdateInfo has been assigned
                                // on the line above.
                                if (Stub.UpdateAvailable)
                                {
                                    string strMessage = $"Update the {Stub.Description} package to verion {Stub.UpdateInfo.AvailableVersion}?";
                                    DialogResult Ret =
                                        MessageBox.Show(this, strMessage, @"Package Update Available",
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                    if (Ret == DialogResult.Yes)
                                    {
                                        // Answering Yes opens the package dialog for every
                                        // package, not only the one named, and rebuilds the combo
                                        // box afterwards.
                                        UpdateSources();
                                    }
                                }
                            }
                            else
                            {
                                // A check that produced no result, or failed, clears any earlier
                                // update info for that stub.
                                Stub.UpdateInfo = null;
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        #endregion Internal

        #region UI Actions

        /// <summary>
        /// Builds the installer on the UI thread. The button is enabled only when UpdateControls
        /// found the licence and every checklist item valid.
        /// </summary>
        private void bttnBuildInstaller_Click(object sender, EventArgs e)
        {
            // InstallBuilder writes its messages to ccOutput1, which is inspected afterwards.
            // Errors take precedence over warnings.
            InstallBuilder Installer = CreateBuilder();
            // Build runs synchronously, so the window does not respond until it returns.
            Installer.Build();
            if (ccOutput1.AnyErrors)
            {
                // The next UpdateControls call overwrites this status text.
                tsslBuildDone.Text = "Build failed. See Build Messages.";
                // Switches to the Build Messages tab so the errors are visible right away.
                ShowOutputPage();
            }
            else if (ccOutput1.AnyWarnings)
            {
                tsslBuildDone.Text = "Build succeeded with warnings. See Build Messages.";
                ShowOutputPage();
            }
            else
            {
                // A clean build leaves the tab selection as it was.
                tsslBuildDone.Text = "Done.";
            }
        }

        /// <summary>
        /// Selects the Build Messages tab, which holds ccOutput1.
        /// </summary>
        private void ShowOutputPage()
        {
            tcSettings.SelectedTab = tpOutput;
        }

        /// <summary>
        /// The handler shows only a message box and does not call TestProjectFile.
        /// </summary>
        private void bttnTest_Click(object sender, EventArgs e)
        {
            MessageBox.Show(@"Not implemented");
        }

        /// <summary>
        /// Opens a signed package, verifies all of its signatures, then looks for the signature
        /// with Certificates.SignatureId and checks its signer with Verify. Every outcome is
        /// reported in a MessageBox, and nothing is returned.
        /// </summary>
        private void TestProjectFile(string strPath)
        {
            // Package.Open with only a path opens an existing file, and the using block closes the
            // package on every return path.
            using (Package InputPackage = Package.Open(strPath))
            {
                PackageDigitalSignatureManager Manager = new PackageDigitalSignatureManager(InputPackage);
                // Passing true stops at the first failing signature, and only its result is
                // reported.
                VerifyResult Result = Manager.VerifySignatures(true);
                if (Result != VerifyResult.Success)
                {
                    string strMessage;
                    // Maps each VerifyResult to a user message. Certificate and reference failures
                    // share one message.
                    switch (Result)
                    {
                        case VerifyResult.NotSigned:
                            strMessage = @"The project isn't signed. Please sign it.";
                            break;
                        case VerifyResult.InvalidSignature:
                            strMessage = @"The signature on the project file is invalid. Please sign it again.";
                            break;
                        case VerifyResult.CertificateRequired:
                        case VerifyResult.InvalidCertificate:
                        case VerifyResult.ReferenceNotFound:
                            strMessage = @"The developer license isn't valid. Please contact technical support if this error persists.";
                            break;
                        default:
                            strMessage = @"An internal error occured. Please try again";
                            break;
                    }

                    MessageBox.Show(strMessage);
                    // Returns before the specific signature lookup, so an unsigned or broken
                    // package never reaches Verify.
                    return;
                }

                // re-affirm that our signature is on the project file
                PackageDigitalSignature Signature = Manager.Signatures.FirstOrDefault(x => x.Signature.Id == Certificates.SignatureId);
                if (Signature == null)
                {
                    MessageBox.Show(@"No valid signature was found. Please sign the project again.");
                    return;
                }

                // verify the digital signature and the developer’s certificate 
                if (Verify(Signature.Signer))
                {
                    // Reached only when every signature verified and the signer certificate passed
                    // Verify.
                    MessageBox.Show(@"The project has been signed and is ready to deploy. ");
                }
                else
                {
                    MessageBox.Show(@"Signatures BAD");
                }
            }
        }

        /// <summary>
        /// Accepts a signer when its chain builds normally, or when the only chain error is an
        /// untrusted root and that root is the certificate returned by GetEvbeRexHostCert.
        /// </summary>
        private bool Verify(X509Certificate CertificateToTest)
        {
            // A package signature with no signer certificate counts as unverified.
            if (CertificateToTest == null)
            {
                return false;
            }

            // The certificate file is read on every call, and the constructor throws if the file
            // is missing or unreadable.
            X509Certificate2 Certificate = GetEvbeRexHostCert();
            // false selects the current user's context for chain building.
            X509Chain Chain = new X509Chain(false);
            // With revocation checking off, no online lookups are made and no revocation flags
            // appear in ChainStatus. The single-status test below depends on that.
            Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // The extra store lets the chain reach the bundled root without installing it
            // anywhere. It adds a chain candidate and does not make that root trusted, which is
            // why a failed Build still has to be inspected below.
            Chain.ChainPolicy.ExtraStore.Add(Certificate);
            // We don't want to put the required root certificate in the CA Trusted Root Certification store or it could be abused
            // so encode the root certificate in the client.

            if (!Chain.Build(new X509Certificate2(CertificateToTest)))
            {
                // we were able to build from the provided signer certificate back to our root certificate so make sure it was our root certificate that validated/chained the signer certificate
                X509ChainStatus[] Status = Chain.ChainStatus;
                // For a chain of signer, then intermediate, then bundled root, the only status is
                // UntrustedRoot and the last element's thumbprint equals the bundled one, so the
                // result is true. An expired signer adds a NotTimeValid entry, the array length
                // becomes 2, and the result is false.
                return Status.Length == 1 && // should only be 1 element that is invalid
                       Status[0].Status == X509ChainStatusFlags.UntrustedRoot && // should only complain that this is an untrusted root certificate, 
                       Chain.ChainElements.Count > 0 &&  // sanity check to make certain we have something in our chain list
                       Chain.ChainElements[Chain.ChainElements.Count - 1].Certificate.Thumbprint == Certificate.Thumbprint; //the last chain element is the root certificate     
            }
            else
            {
                // Build returned true, meaning the chain is valid under the roots this user
                // already has, and the result is accepted without comparing against the bundled
                // certificate.
                return true;
            }
        }

        /// <summary>
        /// Loads the root certificate from a .cer file in the application's startup folder.
        /// </summary>
        private X509Certificate2 GetEvbeRexHostCert()
        {
            return new X509Certificate2(Path.Combine(Application.StartupPath, @"EvbeRex Host license certificate.cer"));
        }

        /// <summary>
        /// Handles the Open License toolbar button. UpdateControls runs even when the dialog is
        /// cancelled.
        /// </summary>
        private void bttnBrowseLicensePath_Click(object sender, EventArgs e)
        {
            if (ofnLicense.ShowDialog(this) == DialogResult.OK)
            {
                LoadLicense(ofnLicense.FileName);
            }

            UpdateControls();
        }

        #endregion UI Actions

        #region License Loading

        /// <summary>
        /// Used by the recent licence list and by startup. It always passes the same fixed password
        /// to the two-argument overload.
        /// </summary>
        internal void LoadLicense(string strFilePath)
        {
            LoadLicense(strFilePath, @"<license-password>");
        }

        /// <summary>
        /// The text box shows the certificate subject, not the file path. Dates are converted to
        /// local time for display.
        /// </summary>
        private void LoadLicense(string strFilePath, string strPassword)
        {
            Logger Logger = LogManager.GetCurrentClassLogger();

            try
            {
                // Only LicenseFaultException is caught below. Any other exception from this
                // constructor propagates, and the rest of the method does not run.
                m_License = new BuilderLicense(strFilePath, strPassword, ZENVAREL.Persistence.Storage.UserLocalAppDataPath());
                // Shows the certificate subject, not the file path.
                txtLicensePath.Text = m_License.Certificate.Subject;
                if (m_License.DoesLicenseExpire)
                {
                    txtLicenseExpires.Text = m_License.LicenseExpires.ToLocalTime().ToShortDateString();
                    // An expired licence turns the expiry box light coral. Otherwise it keeps the
                    // normal control colour.
                    txtLicenseExpires.BackColor = m_License.IsLicenseExpired ? Color.LightCoral : SystemColors.Control;
                }
                else
                {
                    txtLicenseExpires.Text = @"Never";
                    txtLicenseExpires.BackColor = SystemColors.Control;
                }
                // Maintenance always has an expiry date, unlike the licence, so no "Never" branch
                // is needed here.
                txtMaintenancePeriodExpires.Text = m_License.MaintenanceExpires.ToLocalTime().ToShortDateString();
                txtMaintenancePeriodExpires.BackColor = m_License.IsMaintenanceExpired ? Color.LightCoral : SystemColors.Control;

                // An expired licence takes precedence: the maintenance reminder is shown only when
                // the licence itself is still valid.
                if (m_License.IsLicenseExpired)
                {
                    ShowLicenseExpired(m_License.LicenseExpires.ToLocalTime());
                }
                else if (m_License.IsMaintenanceExpired)
                {
                    ShowMaintenanceExpired(m_License.MaintenanceExpires.ToLocalTime());
                }

                // The log entry shows UTC-or-stored DateTime values through ToString, not the
                // local-time values the text boxes display.
                Logger.Info($"Loaded license. Id = {m_License.LicenseId}, maintenance expires = {m_License.MaintenanceExpires}, license expires = {(m_License.DoesLicenseExpire ? m_License.LicenseExpires.ToString() : @"never")}. ");
            }
            catch (LicenseFaultException Error)
            {
                // License load failed
                m_License = null;
                // After a failure m_License is null, so UpdateControls treats the state as having
                // no licence and New and Open refuse to run.
                MessageBox.Show(Error.Message);
            }

            // Runs after both success and failure, so a failed load leaves the package list empty.
            PopulateInstallerStubList();

            // remember the license in the recent files and retain it in our registry so that we can re-load it the next time the application starts
            m_RecentLicensesManager.AddFilePath(strFilePath);
            using (RegistryKey Key = ZENVAREL.Persistence.Storage.UserAppDataRegistry(false))
            {
                // If the registry key could not be opened, Key is null and nothing is stored.
                Key?.SetValue(LastLicenseKey, strFilePath);
            }

            // Package update checks run only for a licence that loaded.
            // StartCheckForInstallerStubUpdates also skips expired ones.
            if (m_License != null)
            {
                StartCheckForInstallerStubUpdates(m_License);
            }
        }

        #endregion License Loading

        #region Control State Management
        /// <summary>
        /// First condition wins: the status is set only while it is still empty, so the order of
        /// the calls in UpdateControls decides which hint the user sees.
        /// </summary>
        private void UpdateStatus(ref string strCurrentStatus, bool bCondition, string strNewStatus)
        {
            // For example, with an empty status, a call with true and "Load a license" sets the
            // status. A later call with true and "Complete configuration" leaves it unchanged.
            if (bCondition && string.IsNullOrEmpty(strCurrentStatus))
            {
                strCurrentStatus = strNewStatus;
            }
        }

        /// <summary>
        /// Update the enabled state of the controls
        /// </summary>
        private void UpdateControls()
        {
            // The checklist is cleared and refilled on every call, so its items always match the
            // current state. The order of the Add calls sets their display order.
            string strStatus = string.Empty;
            clbCheckList.Items.Clear();

            // An expired licence counts as not loaded for every enable decision below.
            bool bLicenseLoaded = (m_License != null && !m_License.IsLicenseExpired);
            // The bool argument sets the item's check mark.
            clbCheckList.Items.Add(@"Valid License", bLicenseLoaded);
            UpdateStatus(ref strStatus, !bLicenseLoaded, @"Load a license");
            tsbUpdateSources.Enabled = bLicenseLoaded;

            // The short-circuit keeps m_License from being dereferenced when it is null, because
            // bLicenseLoaded is then false.
            bool bEditSolutionSettings = bLicenseLoaded && m_License.AllowChanges;

            // Check for settings that are editable only when we have a properly permissioned license
            bool bValidSettings = true;
            if (bEditSolutionSettings)
            {
                // Only emptiness is checked. Any non-empty text counts as valid.
                bool bValidCompanyName = !string.IsNullOrEmpty(txtCompanyName.Text);
                clbCheckList.Items.Add(@"Company Name", bValidCompanyName);

                bool bValidEmailAddress = !string.IsNullOrEmpty(txtEmail.Text);
                clbCheckList.Items.Add(@"Email address", bValidEmailAddress);

                // Without edit rights bValidSettings stays true, so read-only company and email
                // fields never block a build.
                bValidSettings = bValidEmailAddress && bValidCompanyName;
            }

            // Setup enabled control states
            bool bLoadedAndValidName = !string.IsNullOrEmpty(txtProductName.Text) && txtProductName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
            clbCheckList.Items.Add(@"Valid product name", bLoadedAndValidName);

            // Requires a release in memory, a stored path, and a file on disk. A new solution
            // whose Save As was cancelled fails this check.
            bool bSolutionFileExists = m_CurrentRelease != null && !string.IsNullOrEmpty(m_strSolutionPath) && File.Exists(m_strSolutionPath);
            // Empty when there is no saved solution file. Relative project, policy and custom
            // licence paths below are then combined with an empty folder.
            string strSolutionFolder = bSolutionFileExists ? Path.GetDirectoryName(m_strSolutionPath) : string.Empty;
            clbCheckList.Items.Add(@"Solution file exists", bSolutionFileExists);
            UpdateStatus(ref strStatus, !bSolutionFileExists, @"Load or create solution");


            // A project with no policy file is accepted. Only policy paths that are set must
            // exist.
            bool bPolicyFilesValid = m_CurrentRelease != null && m_CurrentRelease.ProjectFiles.All(x => string.IsNullOrEmpty(x.PolicyFileSourcePath) || File.Exists(x.GetFullPolicyFilePath(strSolutionFolder)));
            // A null release makes this false. An empty project list makes All return true.
            clbCheckList.Items.Add(@"All profiles valid", bPolicyFilesValid);

            // GetInstallerStubPath returns an empty string when no installed stub is selected, and
            // File.Exists is false for it.
            bool bInstallerStubFilePresent = File.Exists(GetInstallerStubPath());
            clbCheckList.Items.Add(@"Installer stub exists", bInstallerStubFilePresent);

            // Needed apart from the file check because All over an empty ProjectFiles list returns
            // true.
            bool bHasProjects = m_CurrentRelease != null && m_CurrentRelease.ProjectFiles.Count > 0;

            // Project paths resolve against the solution folder, so this is false until the
            // solution has been saved.
            bool bProjectFilesExist = m_CurrentRelease != null && bSolutionFileExists && m_CurrentRelease.ProjectFiles.All(x => File.Exists(x.GetFullProjectFilePath(strSolutionFolder)));
            clbCheckList.Items.Add(@"At least one project", bHasProjects);
            clbCheckList.Items.Add(@"All project files exist", bProjectFilesExist);

            string strVersion = txtVersion.Text;
            // Version.TryParse needs at least two parts. The limits follow the Windows Installer
            // product version range, 255.255.65535. An absent build part reads as -1 and passes,
            // and the revision is not checked. For example, "24.6.15" passes and "1.256.0" fails.
            bool bParsedVersion = !string.IsNullOrEmpty(strVersion) && Version.TryParse(strVersion, out Version Ver) && Ver.Major <= 255 && Ver.Minor <= 255 && Ver.Build <= 65535;
            clbCheckList.Items.Add(@"Version is valid", bParsedVersion);

            string strCustomLicenseFile = txtCustomLicenseFile.Text;
            // The custom licence is optional. When set, it is relative to the solution folder,
            // must exist and must have an .rtf extension, compared case-insensitively.
            bool bCustomLicenseIsValid = string.IsNullOrEmpty(strCustomLicenseFile) || (bSolutionFileExists && File.Exists(Path.Combine(strSolutionFolder, strCustomLicenseFile)) && string.Equals(Path.GetExtension(strCustomLicenseFile), @".rtf", StringComparison.OrdinalIgnoreCase));
            clbCheckList.Items.Add(@"Optional custom license valid", bCustomLicenseIsValid);

            // bttnEditProject_Click and bttnRemoveProject_Click both need a list box selection.
            bool bHasCurrentProject = lbProjects.SelectedIndex != -1;

            // New and Open both require a valid licence here, and the click paths check for a
            // licence again.
            tsbNew.Enabled = bLicenseLoaded;
            tsbOpenSolution.Enabled = bLicenseLoaded;
            // Save requires a solution file already on disk, so a fresh solution is first saved
            // through DoSaveAs from mnuFileNew_Click.
            tsbSave.Enabled = bSolutionFileExists;
            // bCanBuild leaves out the licence, which is added on the next line, so "Complete
            // configuration" is shown only when the earlier hints did not fire.
            bool bCanBuild = bLoadedAndValidName && bProjectFilesExist && bHasProjects && bInstallerStubFilePresent && bParsedVersion && bCustomLicenseIsValid && bValidSettings && bPolicyFilesValid;
            bttnBuildInstaller.Enabled = bLicenseLoaded && bCanBuild;
            UpdateStatus(ref strStatus, !bCanBuild, @"Complete configuration");
            // None of the three hints applied, so the form is ready to build.
            if (string.IsNullOrEmpty(strStatus))
            {
                strStatus = @"Ready";
            }

            // This overwrites any build result text that bttnBuildInstaller_Click left in the
            // status bar.
            tsslBuildDone.Text = strStatus;

            cbInstallerStubs.Enabled = bLicenseLoaded && bSolutionFileExists;
            // Disabling the panel disables every control inside it, including the project buttons
            // and the output path controls.
            pnlSolutionSettings.Enabled = bLicenseLoaded && bSolutionFileExists;

            bttnRemoveProject.Enabled = bHasCurrentProject;
            bttnEditProject.Enabled = bHasCurrentProject;

            // The licence details panel is disabled outright when there is no valid licence,
            // whatever the edit rights.
            pnlLicenseDetails.Enabled = bLicenseLoaded;
            // Without AllowChanges these fields stay visible but read-only, and UpdateReleaseData
            // does not copy them back.
            foreach (object obj in pnlLicenseDetails.Controls)
            {
                if (obj is TextBox Box)
                {
                    Box.ReadOnly = !bEditSolutionSettings;
                }
            }

            // ExploreItem is given m_strSolutionPath, so the button is enabled only when that file
            // exists.
            bttnExploreSolutionFile.Enabled = bSolutionFileExists;
        }

        /// <summary>
        /// Copies the current release into the text boxes and project list, or clears them when
        /// there is none. Each Text assignment to a box with a TextChanged handler also runs
        /// UpdateControls, and the final call here covers the rest.
        /// </summary>
        private void ShowReleaseSettings()
        {
            if (m_CurrentRelease != null)
            {
                txtProductName.Text = m_CurrentRelease.ProductName;
                // The product id box is read-only, and UpdateReleaseData does not copy it back.
                txtProductId.Text = m_CurrentRelease.UpgradeCode.ToString();
                // UpdateReleaseData and DoSave parse this text again, so the release's version
                // round-trips through the text box.
                txtVersion.Text = m_CurrentRelease.ProductVersion.ToString();
                txtWebsite.Text = m_CurrentRelease.Website;
                txtEmail.Text = m_CurrentRelease.EmailAddress;
                txtCompanyName.Text = m_CurrentRelease.Manufacturer;
                txtOutputPath.Text = m_CurrentRelease.OutputPath;
                chkOutputIsRelative.Checked = m_CurrentRelease.RelativeOutputPath;

                lbProjects.Items.Clear();
                // The list box is filled in ProjectFiles order. Edit and remove rely on both
                // collections staying in that same order.
                foreach (Builder.Storage.ProjectItem Item in m_CurrentRelease.ProjectFiles)
                {
                    lbProjects.Items.Add(Item);
                }
            }
            else
            {
                txtProductId.Text = string.Empty;
                txtProductName.Text = string.Empty;
                txtVersion.Text = string.Empty;
                txtWebsite.Text = string.Empty;
                txtEmail.Text = string.Empty;
                txtCompanyName.Text = string.Empty;
                txtOutputPath.Text = string.Empty;

                // With no release, the output path defaults to relative.
                chkOutputIsRelative.Checked = true;
                lbProjects.Items.Clear();
            }

            UpdateControls();
        }
        #endregion Control State Management

        #region Error handling and reporting

        /// <summary>
        /// Shows an error box owned by this form and titled with the product name.
        /// </summary>
        private void ShowError(string strError)
        {
            MessageBox.Show(this, strError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion Error handling and Reporting

        #region Release Settings

        private void bttnAutoVersion_Click(object sender, EventArgs e)
        {
            DateTime Today = DateTime.Now;
            // A year ending in 31, month 6, day 15 gives 31.6.15.0. Every part stays within the
            // 255.255.65535 check in UpdateControls.
            Version Ver = new Version(Today.Year % 100, Today.Month, Today.Day, 0);
            // Setting Text fires txtVersion_TextChanged, so UpdateControls runs once from the
            // event and once more below.
            txtVersion.Text = Ver.ToString();
            UpdateControls();
        }

        /// <summary>
        /// Opens the project editor with no item. An accepted item is appended to ProjectFiles and
        /// to the list box, which keeps both collections in the same order.
        /// </summary>
        private void bttnAddProject_Click(object sender, EventArgs e)
        {
            if (m_CurrentRelease != null)
            {
                // A null solution folder is passed on as is when no solution path has been set.
                using (frmEditProjectItem Dlg = new frmEditProjectItem(GetSolutionFolder(), null))
                {
                    if (Dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        Builder.Storage.ProjectItem Item = Dlg.EditedItem;
                        m_CurrentRelease.ProjectFiles.Add(Item);
                        lbProjects.Items.Add(Item);
                    }
                }
            }

            UpdateControls();
        }

        /// <summary>
        /// Opens the editor on the selected project and puts the edited item back at the same
        /// position in both collections.
        /// </summary>
        private void bttnEditProject_Click(object sender, EventArgs e)
        {
            if (m_CurrentRelease != null)
            {
                Builder.Storage.ProjectItem Item = lbProjects.SelectedItem as Builder.Storage.ProjectItem;
                if (Item != null)
                {
                    using (frmEditProjectItem Dlg = new frmEditProjectItem(GetSolutionFolder(), Item))
                    {
                        if (Dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            // The index is taken from ProjectFiles, while the list box is updated
                            // by SelectedIndex. Both collections must keep the same order.
                            int Index = m_CurrentRelease.ProjectFiles.IndexOf(Item);
                            // EditedItem may be a different object from the original, so both
                            // collections are updated by position rather than changed in place.
                            Item = Dlg.EditedItem;
                            // IndexOf returns -1 if Item is no longer in ProjectFiles, and this
                            // assignment then throws.
                            m_CurrentRelease.ProjectFiles[Index] = Item;
                            lbProjects.Items[lbProjects.SelectedIndex] = Item;
                        }
                    }

                }
            }
        }

        private string GetSolutionFolder()
        {
            // Returns null when no solution path has been set.
            return Path.GetDirectoryName(m_strSolutionPath);
        }

        /// <summary>
        /// Removal from either collection is by object, so it does not depend on indexes lining up.
        /// </summary>
        private void bttnRemoveProject_Click(object sender, EventArgs e)
        {
            Builder.Storage.ProjectItem Item = lbProjects.SelectedItem as Builder.Storage.ProjectItem;
            if (Item != null && m_CurrentRelease != null)
            {
                // Removed from both collections so that the list box and ProjectFiles stay
                // parallel.
                m_CurrentRelease.ProjectFiles.Remove(Item);
                lbProjects.Items.Remove(Item);
            }
        }

        private void lbProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Precondition: txtVersion holds a parseable version and m_License is not null. new
        /// Version throws on unparseable text.
        /// </summary>
        private void UpdateReleaseData()
        {
            // Every field in this group is copied regardless of the licence.
            m_CurrentRelease.ProductName = txtProductName.Text;
            // "1.2" parses, while "1" or "abc" throws. DoSave checks the text with TryParse first,
            // but CreateBuilder does not.
            m_CurrentRelease.ProductVersion = new Version(txtVersion.Text);
            m_CurrentRelease.OutputPath = txtOutputPath.Text;
            m_CurrentRelease.RelativeOutputPath = chkOutputIsRelative.Checked;
            // Company, email and website are only copied when the licence allows changes.
            // Otherwise the release keeps the values it already holds.
            if (m_License.AllowChanges)
            {
                m_CurrentRelease.Manufacturer = txtCompanyName.Text;
                m_CurrentRelease.EmailAddress = txtEmail.Text;
                m_CurrentRelease.Website = txtWebsite.Text;
            }
        }

        /// <summary>
        /// Starts the folder browser at the current output folder when it resolves to a directory
        /// that exists.
        /// </summary>
        private void bttnBrowseOutputPath_Click(object sender, EventArgs e)
        {
            string strResolvedOutputPath = ResolveOutputPath();
            if (!string.IsNullOrEmpty(strResolvedOutputPath) && Directory.Exists(strResolvedOutputPath))
            {
                fbdOutputPath.SelectedPath = strResolvedOutputPath;

            }
            if (fbdOutputPath.ShowDialog(this) == DialogResult.OK)
            {
                // Setting the text fires txtOutputPath_TextChanged, which runs UpdateControls.
                txtOutputPath.Text = fbdOutputPath.SelectedPath;
                // The folder browser returns an absolute path, so the relative flag is cleared.
                chkOutputIsRelative.Checked = false;
            }

            UpdateControls();
        }

        /// <summary>
        /// Returns the text unchanged when it is absolute, empty, or there is no solution yet. A
        /// rooted output path also wins inside Path.Combine. For example, "bin" next to a solution
        /// in folder X gives X\bin.
        /// </summary>
        private string ResolveOutputPath()
        {
            // Resolve relative paths if necessary
            if (chkOutputIsRelative.Checked && !string.IsNullOrEmpty(txtOutputPath.Text) && !string.IsNullOrEmpty(m_strSolutionPath))
            {
                return Path.Combine(Path.GetDirectoryName(m_strSolutionPath), txtOutputPath.Text);
            }

            return txtOutputPath.Text;
        }

        #endregion Release Settings

        #region File > New | Open | Save

        /// <summary>
        /// Creates a new release from the licence's defaults, shows it, and asks right away for a
        /// save location.
        /// </summary>
        private void mnuFileNew_Click(object sender, EventArgs e)
        {
            if (m_License != null)
            {
                m_CurrentRelease = new Builder.Storage.ReleaseSettings(m_License);
                // Shows the empty release, which resets the text boxes before Save As writes them
                // back.
                ShowReleaseSettings();

                // A new solution is saved right away because projects, the custom licence and a
                // relative output path all resolve against the solution folder.
                DoSaveAs();
            }
            else
            {
                // The toolbar New button is disabled without a licence, but this check still
                // guards any other caller.
                ShowError(@"Load a license first");
            }

            UpdateControls();
        }

        /// <summary>
        /// Shared by the Save toolbar button and the Save menu item.
        /// </summary>
        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            // A solution without a path goes through Save As to get one.
            if (string.IsNullOrEmpty(m_strSolutionPath))
            {
                DoSaveAs();
            }
            else
            {
                // Overwrites the current solution file in place.
                DoSave(m_strSolutionPath);
            }
        }

        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            // DoOpen already calls UpdateControls, so the call below repeats it.
            DoOpen();

            UpdateControls();
        }

        private void mnuFileSaveAs_Click(object sender, EventArgs e)
        {
            DoSaveAs();
        }

        #endregion File > New | Open | Save

        #region Open etc.

        private void tsbUpdateSources_Click(object sender, EventArgs e)
        {
            // The Update Packages button is enabled only with a valid licence, which keeps
            // m_License non-null for UpdateSources.
            UpdateSources();
        }

        /// <summary>
        /// Opens the package dialog on the licence's installer list. m_License must not be null
        /// here.
        /// </summary>
        private void UpdateSources()
        {
            // The dialog may change the installed packages, so the list is rebuilt afterwards.
            // That also resets the selection to the first package.
            using (frmUpdateSources Dlg = new frmUpdateSources(m_License.Installers, m_License))
            {
                Dlg.ShowDialog(this);
                PopulateInstallerStubList();
            }
        }

        /// <summary>
        /// Save the current release settings at the given path
        /// </summary>
        /// <param name="strSolutionPath">The path</param>
        private void DoSave(string strSolutionPath)
        {
            // Without a release the user gets a message box and nothing is written.
            if (VerifyHaveRelease())
            {
                // UpdateReleaseData needs a version that parses, so any other text is refused
                // before anything is saved.
                if (!Version.TryParse(txtVersion.Text, out _))
                {
                    ShowError(@"Enter a valid version, such as 1.0.0");
                    return;
                }
                UpdateReleaseData();

                // Do save
                XmlWriterSettings XML = new XmlWriterSettings()
                {
                    Indent = true
                };
                // This layout must match the paths LoadProject reads: release-settings,
                // installer-stub and custom-license under the root element.
                using (XmlWriter Writer = XmlWriter.Create(strSolutionPath, XML))
                {
                    // The root element name is the one LoadProject's XPath expects.
                    Writer.WriteStartDocument();
                    Writer.WriteStartElement(@"evberex-developer-solution");
                    Writer.WriteStartElement(@"release-settings");
                    // ReleaseSettings writes its own child content inside the release-settings
                    // element that this method opened and closes.
                    m_CurrentRelease.Save(Writer);
                    Writer.WriteEndElement();

                    Builder.Storage.InstallerStub Stub = GetInstallerStubInfo();
                    // An empty tag is written when no package is selected. On load that falls back
                    // to the first package.
                    Writer.WriteElementString(@"installer-stub", Stub == null ? string.Empty : Stub.Tag);

                    // Stored as typed, so a relative custom licence path stays relative to the
                    // solution folder.
                    Writer.WriteElementString(@"custom-license", txtCustomLicenseFile.Text);

                    Writer.WriteEndElement();
                }

                // The path is adopted only after the file has been written, so a failed write
                // leaves the previous solution path in place.
                m_strSolutionPath = strSolutionPath;
                txtSolutionFile.Text = m_strSolutionPath;
                // The recent list is updated only after a successful write.
                m_RecentProjectsManager.AddFilePath(strSolutionPath);
            }
        }

        /// <summary>
        /// Save the release settings as new
        /// </summary>
        private void DoSaveAs()
        {
            // Cancelling the dialog leaves both the release and the current path unchanged.
            if (VerifyHaveRelease() && sfnSolution.ShowDialog(this) == DialogResult.OK)
            {
                DoSave(sfnSolution.FileName);
            }
        }
        /// <summary>
        /// Open a release settings file
        /// </summary>
        private void DoOpen()
        {
            // Checks for a licence first, so the file dialog never opens without one.
            if (VerifyHasLicense() && ofnSolution.ShowDialog(this) == DialogResult.OK)
            {
                LoadProject(ofnSolution.FileName);
            }

            UpdateControls();
        }

        /// <summary>
        /// Used by the recent project list. It skips the file dialog but still requires a licence.
        /// </summary>
        private void DoOpen(string strProjectPath)
        {
            if (VerifyHasLicense())
            {
                LoadProject(strProjectPath);
            }

            UpdateControls();
        }

        /// <summary>
        /// XmlDocument.Load throws on an unreadable file, and in that case nothing below runs,
        /// including the recent-list entry.
        /// </summary>
        private void LoadProject(string strProjectPath)
        {
            // Do load
            XmlDocument XML = new XmlDocument();
            // With no resolver, external DTDs and entities in the solution file are not fetched.
            XML.XmlResolver = null;
            XML.Load(strProjectPath);
            // Added right after the XML parses, before the release is built. A later failure still
            // leaves the entry in the list.
            m_RecentProjectsManager.AddFilePath(strProjectPath);

            XmlNode ProductNode = XML.SelectSingleNode(@"/evberex-developer-solution/release-settings");
            // The release is built from the release-settings element that DoSave writes.
            m_CurrentRelease = new Builder.Storage.ReleaseSettings(m_License, ProductNode);
            // Set before ShowReleaseSettings runs, so UpdateControls resolves paths against the
            // new solution folder.
            m_strSolutionPath = strProjectPath;

            // The indexer returns the first child element with that name, or null when there is
            // none. A missing element leaves the current selection as it is.
            XmlElement StubTag = XML.DocumentElement[@"installer-stub"];
            if (StubTag != null)
            {
                string strStubTag = StubTag.InnerText;
                // Selects the first stub as a fallback when the stored tag matches none of the
                // licence's packages.
                if (cbInstallerStubs.Items.Count > 0)
                {
                    cbInstallerStubs.SelectedIndex = 0;
                }

                // Find our current installer stub and use that
                for (int i = 0; i < cbInstallerStubs.Items.Count; i++)
                {
                    // Items that are not InstallerStub objects are skipped by the null check.
                    Builder.Storage.InstallerStub Stub = cbInstallerStubs.Items[i] as Builder.Storage.InstallerStub;
                    // Tags are compared ordinally and case-sensitively.
                    if (Stub != null && string.Equals(Stub.Tag, strStubTag))
                    {
                        cbInstallerStubs.SelectedIndex = i;
                        break;
                    }
                }
            }

            XmlElement CustomLicense = XML.DocumentElement[@"custom-license"];
            // Without a custom-license element, the text box keeps whatever it held before.
            if (CustomLicense != null)
            {
                // A stored empty string clears the box, which counts as "no custom licence" in
                // UpdateControls.
                txtCustomLicenseFile.Text = CustomLicense.InnerText;
            }

            txtSolutionFile.Text = m_strSolutionPath;

            // This runs last so that UpdateControls sees the new release and solution path.
            ShowReleaseSettings();
        }

        /// <summary>
        /// Checks whether the application has a license
        /// </summary>
        /// <returns>True if a license is loaded, false otherwise</returns>
        private bool VerifyHasLicense()
        {
            // Shows an error and returns false when no licence object is held. An expired licence
            // still passes this check.
            if (m_License == null)
            {
                MessageBox.Show(this, @"Load a license", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Checks whether the user has a solution open
        /// </summary>
        /// <returns>True if the release settings are available, false otherwise</returns>
        private bool VerifyHaveRelease()
        {
            // Shows an error and returns false when there is no release in memory. The release
            // does not need to have a file yet.
            if (m_CurrentRelease == null)
            {
                MessageBox.Show(this, @"Load or create a new solution", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
        #endregion Open etc.

        #region Utility Buttons

        /// <summary>
        /// Shared by the Explore button next to the output path and the Explore Build Output
        /// button. It opens the resolved output folder.
        /// </summary>
        private void bttnOpenOutputFolder_Click(object sender, EventArgs e)
        {
            WindowsExplorer.ExploreFolder(ResolveOutputPath());
        }

        private void bttnExploreSolutionFile_Click(object sender, EventArgs e)
        {
            // The button is enabled only when this file exists on disk.
            WindowsExplorer.ExploreItem(m_strSolutionPath);
        }

        #endregion Utility Buttons

        #region Control Change Events

        /// <summary>
        /// Each of these change handlers re-runs UpdateControls so the checklist and the Build
        /// button follow every edit.
        /// </summary>
        private void cbInstallerStubs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes also come from PopulateInstallerStubList and LoadProject, not only
            // from the user.
            UpdateControls();
        }

        private void txtOutputPath_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void chkOutputIsRelative_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void txtVersion_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void txtProductName_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        #endregion Control Change Events

        #region Help Menu

        private void mnuHelp_Click(object sender, EventArgs e)
        {
            // Require passes the registered web destinations to the callback, which opens the
            // documentation home page.
            ZENVAREL.Services.AppServices.Require<IWebDestinations>((wd) => ZENVAREL.Shell.WebBrowser.ShowUrl(wd.DocumentationHomePage));
        }

        private void mnuCheckForUpdates_Click(object sender, EventArgs e)
        {
            // The dialog is given the form's own update manager, so it uses the same Scope the
            // Debug menu sets.
            using (frmApplicationUpdate Dlg = new frmApplicationUpdate(m_UpdateManager, null))
            {
                Dlg.ShowDialog(this);
            }
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            // Shift+click on About reveals the hidden Debug menu instead of the dialog. The menu
            // stays visible until the form is recreated.
            if (ModifierKeys.HasFlag(Keys.Shift))
            {
                tsmDebug.Visible = true;
                return;
            }
            using (frmAbout Dlg = new frmAbout())
            {
                Dlg.ShowDialog(this);
            }
        }

        #endregion Help Menu

        #region Expired License

        private void mnuShowExpiredLicense_Click(object sender, EventArgs e)
        {
            // Uses the current time only to preview the reminder dialog.
            ShowLicenseExpired(DateTime.Now);
        }

        private void ShowLicenseExpired(DateTime dtExpired)
        {
            // Shows the reminder as a modal dialog in its licence-expired mode.
            using (frmExpiredReminder Dlg = new frmExpiredReminder(dtExpired, frmExpiredReminder.Expired.License))
            {
                Dlg.ShowDialog(this);
            }
        }

        private void ShowMaintenanceExpired(DateTime dtExpired)
        {
            // Same dialog as the licence reminder, in its maintenance mode. LoadLicense calls it
            // only when the licence itself is still valid.
            using (frmExpiredReminder Dlg = new frmExpiredReminder(dtExpired, frmExpiredReminder.Expired.Maintenance))
            {
                Dlg.ShowDialog(this);
            }
        }

        private void tsmBuyNewLicense_Click(object sender, EventArgs e)
        {
            ZENVAREL.Services.AppServices.Require<IWebDestinations>((wd) => ZENVAREL.Shell.WebBrowser.ShowUrl(wd.BuyNowPage));
        }

        private void tsmRenewLicense_Click(object sender, EventArgs e)
        {
            // The key must match the one added in SetupWebDestinations.
            ZENVAREL.Services.AppServices.Require<IWebDestinations>((wd) => ZENVAREL.Shell.WebBrowser.ShowUrl(wd.Get("renew-license")));
        }

        private void tsmRenewMaintenance_Click(object sender, EventArgs e)
        {
            // The key must match the one added in SetupWebDestinations.
            ZENVAREL.Services.AppServices.Require<IWebDestinations>((wd) => ZENVAREL.Shell.WebBrowser.ShowUrl(wd.Get("renew-maintenance")));
        }

        #endregion Expired License

        #region Debug Menu

        private void mnuBrowseInstallerStubs_Click(object sender, EventArgs e)
        {
            // Passes an empty string when no installed package is selected.
            WindowsExplorer.ExploreItem(GetInstallerStubPath());
        }

        private void mnuDebugDeveloperUpdates_Click(object sender, EventArgs e)
        {
            // Switches between the "Developer" scope and the empty scope. The check mark is
            // refreshed when the Debug menu next opens.
            ToggleUpdateScope(@"Developer");
        }

        private void tsmDebug_DropDownOpening(object sender, EventArgs e)
        {
            // The check mark reflects the scope at the moment the menu opens.
            mnuDebugDeveloperUpdates.Checked = string.Equals(m_UpdateManager.Scope, @"Developer");
        }

        private void mnuDebugCrash_Click(object sender, EventArgs e)
        {
            // Throws from the Crash menu item's click handler.
            throw new ArgumentNullException(@"Test");
        }

        /// <summary>
        /// Set the scope with the given string. If the scope is already set to strScope, then reset to the empty scope
        /// </summary>
        /// <param name="strScope">The scope to toggle</param>
        private void ToggleUpdateScope(string strScope)
        {
            // For example, with Scope empty the first call sets it to "Developer", and a second
            // call sets it back to an empty string. The comparison is ordinal and case-sensitive.
            if (string.Equals(m_UpdateManager.Scope, strScope))
            {
                m_UpdateManager.Scope = string.Empty;
            }
            else
            {
                m_UpdateManager.Scope = strScope;
            }
        }

        private void mnuHelpViewLogFile_Click(object sender, EventArgs e)
        {
            // Opens the local application data folder, the same base folder used for installed
            // packages.
            WindowsExplorer.ExploreFolder(ZENVAREL.Persistence.Storage.UserLocalAppDataPath());
        }

        #endregion Debug Menu

        private void bttnShowOutput_Click(object sender, EventArgs e)
        {
            // Same tab switch that a failed or warning build performs.
            ShowOutputPage();
        }

        private void txtCustomLicenseFile_TextChanged(object sender, EventArgs e)
        {
            // A custom licence path edit can change whether the optional licence check passes.
            UpdateControls();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer container for non-control components. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblLicenseFile;
        private TextBox txtLicensePath;
        private Label lblProductName;
        private TextBox txtProductName;
        private Label lblProductId;
        private TextBox txtProductId;
        private Label lblVersion;
        private TextBox txtVersion;
        private Button bttnAutoVersion;
        private ListBox lbProjects;
        private Label lblProjects;
        private Button bttnAddProject;
        private Button bttnEditProject;
        private Button bttnRemoveProject;
        private Button bttnBuildInstaller;
        private Label label2;
        private TextBox txtOutputPath;
        private Button bttnBrowseOutputPath;
        private FolderBrowserDialog fbdOutputPath;
        private SaveFileDialog sfnSolution;
        private OpenFileDialog ofnSolution;
        private Button bttnOpenOutputFolder;
        private Label label5;
        private Panel pnlSolutionSettings;
        private CheckedListBox clbCheckList;
        private Label label1;
        private TextBox txtSolutionFile;
        private Button bttnExploreSolutionFile;
        private ToolStrip tsMain;
        private ToolStripButton tsbNew;
        private ToolStripSplitButton tsbSave;
        private ToolStripMenuItem tsmSave;
        private ToolStripMenuItem tsmSaveAs;
        private ToolStripSeparator toolStripSeparator1;
        private Label label3;
        private ComboBox cbInstallerStubs;
        private TabControl tcSettings;
        private TabPage tbSolution;
        private TabPage tbLicenseDetails;
        private Label label4;
        private TextBox txtCompanyName;
        private Label label9;
        private Label label7;
        private TextBox txtWebsite;
        private TextBox txtEmail;
        private Label label11;
        private Panel pnlLicenseDetails;
        private Label label6;
        private CheckBox chkOutputIsRelative;
        private ToolStripButton tsbUpdateSources;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ccStatusBarUpdateIndicator ccStatusBarUpdateIndicator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripDropDownButton tsbAbout;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuCheckForUpdates;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mnuAbout;
        private Label label8;
        private TextBox txtLicenseExpires;
        private TextBox txtMaintenancePeriodExpires;
        private Label label10;
        private ToolStripDropDownButton tsmDebug;
        private ToolStripMenuItem mnuShowExpiredLicense;
        private ToolStripDropDownButton tsbLicense;
        private ToolStripMenuItem tsmBuyNewLicense;
        private ToolStripMenuItem tsmRenewLicense;
        private ToolStripMenuItem tsmRenewMaintenance;
        private OpenFileDialog ofnLicense;
        private ToolStripMenuItem mnuBrowseInstallerStubs;
        private ToolStripStatusLabel tsslBuildDone;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mnuDebugDeveloperUpdates;
        private ToolStripSplitButton tsbOpenLicense;
        private ToolStripSplitButton tsbOpenSolution;
        private ToolStripMenuItem mnuHelpViewLogFile;
        private TabPage tpOutput;
        private ccOutput ccOutput1;
        private Button bttnShowOutput;
        private Label lblCustomLicenseOptional;
        private Label lblCustomLicense;
        private TextBox txtCustomLicenseFile;
        private Button bttnExploreBuildOutput;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem mnuDebugCrash;

        /// <summary>
        /// Disposes the designer components before the base class disposes the form and its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires their events. The Save split button and its
        /// Save item both go to mnuFileSave_Click. Explore Build Output reuses
        /// bttnOpenOutputFolder_Click. The Debug drop-down starts hidden until Shift+About reveals
        /// it. Both expiry boxes start with the text "never".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.lblLicenseFile = new Label();
            this.txtLicensePath = new TextBox();
            this.lblProductName = new Label();
            this.txtProductName = new TextBox();
            this.lblProductId = new Label();
            this.txtProductId = new TextBox();
            this.lblVersion = new Label();
            this.txtVersion = new TextBox();
            this.bttnAutoVersion = new Button();
            this.lbProjects = new ListBox();
            this.lblProjects = new Label();
            this.bttnAddProject = new Button();
            this.bttnEditProject = new Button();
            this.bttnRemoveProject = new Button();
            this.bttnBuildInstaller = new Button();
            this.label2 = new Label();
            this.bttnBrowseOutputPath = new Button();
            this.fbdOutputPath = new FolderBrowserDialog();
            this.sfnSolution = new SaveFileDialog();
            this.ofnSolution = new OpenFileDialog();
            this.bttnOpenOutputFolder = new Button();
            this.label5 = new Label();
            this.pnlSolutionSettings = new Panel();
            this.chkOutputIsRelative = new CheckBox();
            this.txtOutputPath = new TextBox();
            this.lblCustomLicenseOptional = new Label();
            this.lblCustomLicense = new Label();
            this.txtCustomLicenseFile = new TextBox();
            this.clbCheckList = new CheckedListBox();
            this.label1 = new Label();
            this.txtSolutionFile = new TextBox();
            this.bttnExploreSolutionFile = new Button();
            this.tsMain = new ToolStrip();
            this.tsbLicense = new ToolStripDropDownButton();
            this.tsmBuyNewLicense = new ToolStripMenuItem();
            this.tsmRenewLicense = new ToolStripMenuItem();
            this.tsmRenewMaintenance = new ToolStripMenuItem();
            this.tsbOpenLicense = new ToolStripSplitButton();
            this.tsbUpdateSources = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsbNew = new ToolStripButton();
            this.tsbOpenSolution = new ToolStripSplitButton();
            this.tsbSave = new ToolStripSplitButton();
            this.tsmSave = new ToolStripMenuItem();
            this.tsmSaveAs = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.tsbAbout = new ToolStripDropDownButton();
            this.mnuHelp = new ToolStripMenuItem();
            this.mnuCheckForUpdates = new ToolStripMenuItem();
            this.mnuHelpViewLogFile = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.mnuAbout = new ToolStripMenuItem();
            this.tsmDebug = new ToolStripDropDownButton();
            this.mnuShowExpiredLicense = new ToolStripMenuItem();
            this.mnuBrowseInstallerStubs = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.mnuDebugDeveloperUpdates = new ToolStripMenuItem();
            this.label3 = new Label();
            this.cbInstallerStubs = new ComboBox();
            this.tcSettings = new TabControl();
            this.tbSolution = new TabPage();
            this.tbLicenseDetails = new TabPage();
            this.pnlLicenseDetails = new Panel();
            this.txtCompanyName = new TextBox();
            this.txtEmail = new TextBox();
            this.txtWebsite = new TextBox();
            this.label6 = new Label();
            this.label11 = new Label();
            this.label7 = new Label();
            this.label4 = new Label();
            this.label9 = new Label();
            this.tpOutput = new TabPage();
            this.ccOutput1 = new ccOutput();
            this.statusStrip1 = new StatusStrip();
            this.tsslBuildDone = new ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.ccStatusBarUpdateIndicator1 = new ccStatusBarUpdateIndicator();
            this.label8 = new Label();
            this.txtLicenseExpires = new TextBox();
            this.txtMaintenancePeriodExpires = new TextBox();
            this.label10 = new Label();
            this.ofnLicense = new OpenFileDialog();
            this.bttnShowOutput = new Button();
            this.bttnExploreBuildOutput = new Button();
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.mnuDebugCrash = new ToolStripMenuItem();
            this.pnlSolutionSettings.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.tcSettings.SuspendLayout();
            this.tbSolution.SuspendLayout();
            this.tbLicenseDetails.SuspendLayout();
            this.pnlLicenseDetails.SuspendLayout();
            this.tpOutput.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblLicenseFile
            // 
            this.lblLicenseFile.AutoSize = true;
            this.lblLicenseFile.Location = new Point(9, 67);
            this.lblLicenseFile.Name = "lblLicenseFile";
            this.lblLicenseFile.Size = new Size(66, 13);
            this.lblLicenseFile.TabIndex = 0;
            this.lblLicenseFile.Text = "License File:";
            // 
            // txtLicensePath
            // 
            this.txtLicensePath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLicensePath.Location = new Point(102, 64);
            this.txtLicensePath.Name = "txtLicensePath";
            this.txtLicensePath.ReadOnly = true;
            this.txtLicensePath.Size = new Size(527, 20);
            this.txtLicensePath.TabIndex = 1;
            // 
            // lblProductName
            // 
            this.lblProductName.AutoSize = true;
            this.lblProductName.Location = new Point(0, 9);
            this.lblProductName.Name = "lblProductName";
            this.lblProductName.Size = new Size(78, 13);
            this.lblProductName.TabIndex = 4;
            this.lblProductName.Text = "Product Name:";
            // 
            // txtProductName
            // 
            this.txtProductName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtProductName.Location = new Point(93, 6);
            this.txtProductName.Name = "txtProductName";
            this.txtProductName.Size = new Size(330, 20);
            this.txtProductName.TabIndex = 0;
            this.txtProductName.TextChanged += new EventHandler(this.txtProductName_TextChanged);
            // 
            // lblProductId
            // 
            this.lblProductId.AutoSize = true;
            this.lblProductId.Location = new Point(0, 35);
            this.lblProductId.Name = "lblProductId";
            this.lblProductId.Size = new Size(59, 13);
            this.lblProductId.TabIndex = 1;
            this.lblProductId.Text = "Product Id:";
            // 
            // txtProductId
            // 
            this.txtProductId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtProductId.Location = new Point(93, 32);
            this.txtProductId.Name = "txtProductId";
            this.txtProductId.ReadOnly = true;
            this.txtProductId.Size = new Size(330, 20);
            this.txtProductId.TabIndex = 2;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(0, 61);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(45, 13);
            this.lblVersion.TabIndex = 3;
            this.lblVersion.Text = "Version:";
            // 
            // txtVersion
            // 
            this.txtVersion.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtVersion.Location = new Point(93, 58);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new Size(330, 20);
            this.txtVersion.TabIndex = 4;
            this.txtVersion.TextChanged += new EventHandler(this.txtVersion_TextChanged);
            // 
            // bttnAutoVersion
            // 
            this.bttnAutoVersion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnAutoVersion.Location = new Point(429, 57);
            this.bttnAutoVersion.Name = "bttnAutoVersion";
            this.bttnAutoVersion.Size = new Size(75, 23);
            this.bttnAutoVersion.TabIndex = 5;
            this.bttnAutoVersion.Text = "Auto";
            this.bttnAutoVersion.UseVisualStyleBackColor = true;
            this.bttnAutoVersion.Click += new EventHandler(this.bttnAutoVersion_Click);
            // 
            // lbProjects
            // 
            this.lbProjects.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbProjects.FormattingEnabled = true;
            this.lbProjects.IntegralHeight = false;
            this.lbProjects.Location = new Point(93, 110);
            this.lbProjects.Name = "lbProjects";
            this.lbProjects.Size = new Size(330, 104);
            this.lbProjects.TabIndex = 10;
            this.lbProjects.SelectedIndexChanged += new EventHandler(this.lbProjects_SelectedIndexChanged);
            // 
            // lblProjects
            // 
            this.lblProjects.AutoSize = true;
            this.lblProjects.Location = new Point(0, 115);
            this.lblProjects.Name = "lblProjects";
            this.lblProjects.Size = new Size(48, 13);
            this.lblProjects.TabIndex = 9;
            this.lblProjects.Text = "Projects:";
            // 
            // bttnAddProject
            // 
            this.bttnAddProject.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnAddProject.Location = new Point(429, 110);
            this.bttnAddProject.Name = "bttnAddProject";
            this.bttnAddProject.Size = new Size(75, 23);
            this.bttnAddProject.TabIndex = 11;
            this.bttnAddProject.Text = "Add...";
            this.bttnAddProject.UseVisualStyleBackColor = true;
            this.bttnAddProject.Click += new EventHandler(this.bttnAddProject_Click);
            // 
            // bttnEditProject
            // 
            this.bttnEditProject.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnEditProject.Location = new Point(429, 139);
            this.bttnEditProject.Name = "bttnEditProject";
            this.bttnEditProject.Size = new Size(75, 23);
            this.bttnEditProject.TabIndex = 12;
            this.bttnEditProject.Text = "Edit...";
            this.bttnEditProject.UseVisualStyleBackColor = true;
            this.bttnEditProject.Click += new EventHandler(this.bttnEditProject_Click);
            // 
            // bttnRemoveProject
            // 
            this.bttnRemoveProject.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnRemoveProject.Location = new Point(429, 192);
            this.bttnRemoveProject.Name = "bttnRemoveProject";
            this.bttnRemoveProject.Size = new Size(75, 23);
            this.bttnRemoveProject.TabIndex = 13;
            this.bttnRemoveProject.Text = "Remove";
            this.bttnRemoveProject.UseVisualStyleBackColor = true;
            this.bttnRemoveProject.Click += new EventHandler(this.bttnRemoveProject_Click);
            // 
            // bttnBuildInstaller
            // 
            this.bttnBuildInstaller.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.bttnBuildInstaller.Location = new Point(12, 489);
            this.bttnBuildInstaller.Name = "bttnBuildInstaller";
            this.bttnBuildInstaller.Size = new Size(133, 23);
            this.bttnBuildInstaller.TabIndex = 16;
            this.bttnBuildInstaller.Text = "Build Installer";
            this.bttnBuildInstaller.UseVisualStyleBackColor = true;
            this.bttnBuildInstaller.Click += new EventHandler(this.bttnBuildInstaller_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0, 223);
            this.label2.Name = "label2";
            this.label2.Size = new Size(67, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Output Path:";
            // 
            // bttnBrowseOutputPath
            // 
            this.bttnBrowseOutputPath.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnBrowseOutputPath.Location = new Point(429, 218);
            this.bttnBrowseOutputPath.Name = "bttnBrowseOutputPath";
            this.bttnBrowseOutputPath.Size = new Size(75, 23);
            this.bttnBrowseOutputPath.TabIndex = 18;
            this.bttnBrowseOutputPath.Text = "Browse...";
            this.bttnBrowseOutputPath.UseVisualStyleBackColor = true;
            this.bttnBrowseOutputPath.Click += new EventHandler(this.bttnBrowseOutputPath_Click);
            // 
            // sfnSolution
            // 
            this.sfnSolution.DefaultExt = "mdsx";
            this.sfnSolution.Filter = "EvbeRex Developer Solution Files (*.mdsx)|*.mdsx|All files|*.*";
            // 
            // ofnSolution
            // 
            this.ofnSolution.Filter = "EvbeRex Developer Solution Files (*.mdsx)|*.mdsx|All files|*.*";
            // 
            // bttnOpenOutputFolder
            // 
            this.bttnOpenOutputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnOpenOutputFolder.Location = new Point(348, 218);
            this.bttnOpenOutputFolder.Name = "bttnOpenOutputFolder";
            this.bttnOpenOutputFolder.Size = new Size(75, 23);
            this.bttnOpenOutputFolder.TabIndex = 17;
            this.bttnOpenOutputFolder.Text = "Explore";
            this.bttnOpenOutputFolder.UseVisualStyleBackColor = true;
            this.bttnOpenOutputFolder.Click += new EventHandler(this.bttnOpenOutputFolder_Click);
            // 
            // label5
            // 
            this.label5.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.label5.BackColor = Color.FromArgb(255, 255, 192);
            this.label5.BorderStyle = BorderStyle.FixedSingle;
            this.label5.ForeColor = Color.Red;
            this.label5.Location = new Point(542, 470);
            this.label5.Name = "label5";
            this.label5.Size = new Size(168, 42);
            this.label5.TabIndex = 0;
            this.label5.Text = "Save the solution file before adding projects";
            this.label5.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnlSolutionSettings
            // 
            this.pnlSolutionSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlSolutionSettings.Controls.Add(this.chkOutputIsRelative);
            this.pnlSolutionSettings.Controls.Add(this.lblProductName);
            this.pnlSolutionSettings.Controls.Add(this.label2);
            this.pnlSolutionSettings.Controls.Add(this.lbProjects);
            this.pnlSolutionSettings.Controls.Add(this.txtOutputPath);
            this.pnlSolutionSettings.Controls.Add(this.bttnRemoveProject);
            this.pnlSolutionSettings.Controls.Add(this.bttnBrowseOutputPath);
            this.pnlSolutionSettings.Controls.Add(this.bttnEditProject);
            this.pnlSolutionSettings.Controls.Add(this.lblProductId);
            this.pnlSolutionSettings.Controls.Add(this.bttnAddProject);
            this.pnlSolutionSettings.Controls.Add(this.lblCustomLicenseOptional);
            this.pnlSolutionSettings.Controls.Add(this.lblCustomLicense);
            this.pnlSolutionSettings.Controls.Add(this.lblVersion);
            this.pnlSolutionSettings.Controls.Add(this.bttnAutoVersion);
            this.pnlSolutionSettings.Controls.Add(this.lblProjects);
            this.pnlSolutionSettings.Controls.Add(this.txtCustomLicenseFile);
            this.pnlSolutionSettings.Controls.Add(this.txtVersion);
            this.pnlSolutionSettings.Controls.Add(this.bttnOpenOutputFolder);
            this.pnlSolutionSettings.Controls.Add(this.txtProductId);
            this.pnlSolutionSettings.Controls.Add(this.txtProductName);
            this.pnlSolutionSettings.Location = new Point(3, 3);
            this.pnlSolutionSettings.Margin = new Padding(0);
            this.pnlSolutionSettings.Name = "pnlSolutionSettings";
            this.pnlSolutionSettings.Size = new Size(507, 266);
            this.pnlSolutionSettings.TabIndex = 0;
            // 
            // chkOutputIsRelative
            // 
            this.chkOutputIsRelative.AutoSize = true;
            this.chkOutputIsRelative.Location = new Point(93, 246);
            this.chkOutputIsRelative.Name = "chkOutputIsRelative";
            this.chkOutputIsRelative.Size = new Size(181, 17);
            this.chkOutputIsRelative.TabIndex = 19;
            this.chkOutputIsRelative.Text = "Output is relative to project folder";
            this.chkOutputIsRelative.UseVisualStyleBackColor = true;
            this.chkOutputIsRelative.CheckedChanged += new EventHandler(this.chkOutputIsRelative_CheckedChanged);
            // 
            // txtOutputPath
            // 
            this.txtOutputPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtOutputPath.Location = new Point(93, 220);
            this.txtOutputPath.Name = "txtOutputPath";
            this.txtOutputPath.Size = new Size(249, 20);
            this.txtOutputPath.TabIndex = 16;
            this.txtOutputPath.TextChanged += new EventHandler(this.txtOutputPath_TextChanged);
            // 
            // lblCustomLicenseOptional
            // 
            this.lblCustomLicenseOptional.AutoSize = true;
            this.lblCustomLicenseOptional.Location = new Point(429, 87);
            this.lblCustomLicenseOptional.Name = "lblCustomLicenseOptional";
            this.lblCustomLicenseOptional.Size = new Size(50, 13);
            this.lblCustomLicenseOptional.TabIndex = 8;
            this.lblCustomLicenseOptional.Text = "(optional)";
            // 
            // lblCustomLicense
            // 
            this.lblCustomLicense.AutoSize = true;
            this.lblCustomLicense.Location = new Point(0, 87);
            this.lblCustomLicense.Name = "lblCustomLicense";
            this.lblCustomLicense.Size = new Size(81, 13);
            this.lblCustomLicense.TabIndex = 6;
            this.lblCustomLicense.Text = "Custom license:";
            // 
            // txtCustomLicenseFile
            // 
            this.txtCustomLicenseFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCustomLicenseFile.Location = new Point(93, 84);
            this.txtCustomLicenseFile.Name = "txtCustomLicenseFile";
            this.txtCustomLicenseFile.Size = new Size(330, 20);
            this.txtCustomLicenseFile.TabIndex = 7;
            this.txtCustomLicenseFile.TextChanged += new EventHandler(this.txtCustomLicenseFile_TextChanged);
            // 
            // clbCheckList
            // 
            this.clbCheckList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.clbCheckList.FormattingEnabled = true;
            this.clbCheckList.IntegralHeight = false;
            this.clbCheckList.Location = new Point(542, 169);
            this.clbCheckList.Name = "clbCheckList";
            this.clbCheckList.Size = new Size(168, 298);
            this.clbCheckList.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 119);
            this.label1.Name = "label1";
            this.label1.Size = new Size(67, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Solution File:";
            // 
            // txtSolutionFile
            // 
            this.txtSolutionFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSolutionFile.Location = new Point(102, 116);
            this.txtSolutionFile.Name = "txtSolutionFile";
            this.txtSolutionFile.ReadOnly = true;
            this.txtSolutionFile.Size = new Size(527, 20);
            this.txtSolutionFile.TabIndex = 7;
            // 
            // bttnExploreSolutionFile
            // 
            this.bttnExploreSolutionFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bttnExploreSolutionFile.Location = new Point(635, 115);
            this.bttnExploreSolutionFile.Name = "bttnExploreSolutionFile";
            this.bttnExploreSolutionFile.Size = new Size(75, 23);
            this.bttnExploreSolutionFile.TabIndex = 8;
            this.bttnExploreSolutionFile.Text = "Explore";
            this.bttnExploreSolutionFile.UseVisualStyleBackColor = true;
            this.bttnExploreSolutionFile.Click += new EventHandler(this.bttnExploreSolutionFile_Click);
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new Size(32, 32);
            this.tsMain.Items.AddRange(new ToolStripItem[] {
            this.tsbLicense,
            this.tsbOpenLicense,
            this.tsbUpdateSources,
            this.toolStripSeparator1,
            this.tsbNew,
            this.tsbOpenSolution,
            this.tsbSave,
            this.toolStripSeparator2,
            this.tsbAbout,
            this.tsmDebug});
            this.tsMain.Location = new Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new Size(722, 54);
            this.tsMain.TabIndex = 26;
            this.tsMain.Text = "Main Toolbar";
            // 
            // tsbLicense
            // 
            this.tsbLicense.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmBuyNewLicense,
            this.tsmRenewLicense,
            this.tsmRenewMaintenance});
            this.tsbLicense.Image = Properties.Resources.BuyLicense1;
            this.tsbLicense.ImageTransparentColor = Color.Magenta;
            this.tsbLicense.Name = "tsbLicense";
            this.tsbLicense.Size = new Size(82, 51);
            this.tsbLicense.Text = "Buy License";
            this.tsbLicense.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // tsmBuyNewLicense
            // 
            this.tsmBuyNewLicense.Name = "tsmBuyNewLicense";
            this.tsmBuyNewLicense.Size = new Size(184, 22);
            this.tsmBuyNewLicense.Text = "Buy new license";
            this.tsmBuyNewLicense.Click += new EventHandler(this.tsmBuyNewLicense_Click);
            // 
            // tsmRenewLicense
            // 
            this.tsmRenewLicense.Name = "tsmRenewLicense";
            this.tsmRenewLicense.Size = new Size(184, 22);
            this.tsmRenewLicense.Text = "Renew license";
            this.tsmRenewLicense.Click += new EventHandler(this.tsmRenewLicense_Click);
            // 
            // tsmRenewMaintenance
            // 
            this.tsmRenewMaintenance.Name = "tsmRenewMaintenance";
            this.tsmRenewMaintenance.Size = new Size(184, 22);
            this.tsmRenewMaintenance.Text = "Renew maintainence";
            this.tsmRenewMaintenance.Click += new EventHandler(this.tsmRenewMaintenance_Click);
            // 
            // tsbOpenLicense
            // 
            this.tsbOpenLicense.Image = Properties.Resources.Key;
            this.tsbOpenLicense.ImageTransparentColor = Color.Magenta;
            this.tsbOpenLicense.Name = "tsbOpenLicense";
            this.tsbOpenLicense.Size = new Size(94, 51);
            this.tsbOpenLicense.Text = "Open License";
            this.tsbOpenLicense.TextImageRelation = TextImageRelation.ImageAboveText;
            this.tsbOpenLicense.ButtonClick += new EventHandler(this.bttnBrowseLicensePath_Click);
            // 
            // tsbUpdateSources
            // 
            this.tsbUpdateSources.Image = Properties.Resources.UpdateSources;
            this.tsbUpdateSources.ImageTransparentColor = Color.Magenta;
            this.tsbUpdateSources.Name = "tsbUpdateSources";
            this.tsbUpdateSources.Size = new Size(101, 51);
            this.tsbUpdateSources.Text = "Update Packages";
            this.tsbUpdateSources.TextImageRelation = TextImageRelation.ImageAboveText;
            this.tsbUpdateSources.Click += new EventHandler(this.tsbUpdateSources_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 54);
            // 
            // tsbNew
            // 
            this.tsbNew.Image = Properties.Resources.New;
            this.tsbNew.ImageTransparentColor = Color.Magenta;
            this.tsbNew.Name = "tsbNew";
            this.tsbNew.Size = new Size(36, 51);
            this.tsbNew.Text = "New";
            this.tsbNew.TextImageRelation = TextImageRelation.ImageAboveText;
            this.tsbNew.Click += new EventHandler(this.mnuFileNew_Click);
            // 
            // tsbOpenSolution
            // 
            this.tsbOpenSolution.Image = Properties.Resources.Open;
            this.tsbOpenSolution.ImageTransparentColor = Color.Magenta;
            this.tsbOpenSolution.Name = "tsbOpenSolution";
            this.tsbOpenSolution.Size = new Size(52, 51);
            this.tsbOpenSolution.Text = "Open";
            this.tsbOpenSolution.TextImageRelation = TextImageRelation.ImageAboveText;
            this.tsbOpenSolution.ButtonClick += new EventHandler(this.mnuFileOpen_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmSave,
            this.tsmSaveAs});
            this.tsbSave.Image = Properties.Resources.Save;
            this.tsbSave.ImageTransparentColor = Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new Size(48, 51);
            this.tsbSave.Text = "Save";
            this.tsbSave.TextImageRelation = TextImageRelation.ImageAboveText;
            this.tsbSave.Click += new EventHandler(this.mnuFileSave_Click);
            // 
            // tsmSave
            // 
            this.tsmSave.Name = "tsmSave";
            this.tsmSave.Size = new Size(123, 22);
            this.tsmSave.Text = "Save";
            this.tsmSave.Click += new EventHandler(this.mnuFileSave_Click);
            // 
            // tsmSaveAs
            // 
            this.tsmSaveAs.Name = "tsmSaveAs";
            this.tsmSaveAs.Size = new Size(123, 22);
            this.tsmSaveAs.Text = "Save As...";
            this.tsmSaveAs.Click += new EventHandler(this.mnuFileSaveAs_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 54);
            // 
            // tsbAbout
            // 
            this.tsbAbout.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuHelp,
            this.mnuCheckForUpdates,
            this.mnuHelpViewLogFile,
            this.toolStripMenuItem1,
            this.mnuAbout});
            this.tsbAbout.Image = Properties.Resources.About;
            this.tsbAbout.ImageTransparentColor = Color.Magenta;
            this.tsbAbout.Name = "tsbAbout";
            this.tsbAbout.Size = new Size(45, 51);
            this.tsbAbout.Text = "Help";
            this.tsbAbout.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // mnuHelp
            // 
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new Size(179, 22);
            this.mnuHelp.Text = "Online Help";
            this.mnuHelp.Click += new EventHandler(this.mnuHelp_Click);
            // 
            // mnuCheckForUpdates
            // 
            this.mnuCheckForUpdates.Name = "mnuCheckForUpdates";
            this.mnuCheckForUpdates.Size = new Size(179, 22);
            this.mnuCheckForUpdates.Text = "Check for updates...";
            this.mnuCheckForUpdates.Click += new EventHandler(this.mnuCheckForUpdates_Click);
            // 
            // mnuHelpViewLogFile
            // 
            this.mnuHelpViewLogFile.Name = "mnuHelpViewLogFile";
            this.mnuHelpViewLogFile.Size = new Size(179, 22);
            this.mnuHelpViewLogFile.Text = "View log file";
            this.mnuHelpViewLogFile.Click += new EventHandler(this.mnuHelpViewLogFile_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(176, 6);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.Size = new Size(179, 22);
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
            // 
            // tsmDebug
            // 
            this.tsmDebug.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuShowExpiredLicense,
            this.mnuBrowseInstallerStubs,
            this.toolStripMenuItem2,
            this.mnuDebugDeveloperUpdates,
            this.toolStripMenuItem3,
            this.mnuDebugCrash});
            this.tsmDebug.Image = Properties.Resources.Debug;
            this.tsmDebug.ImageTransparentColor = Color.Magenta;
            this.tsmDebug.Name = "tsmDebug";
            this.tsmDebug.Size = new Size(55, 51);
            this.tsmDebug.Text = "Debug";
            this.tsmDebug.TextImageRelation = TextImageRelation.ImageAboveText;
            this.tsmDebug.Visible = false;
            this.tsmDebug.DropDownOpening += new EventHandler(this.tsmDebug_DropDownOpening);
            // 
            // mnuShowExpiredLicense
            // 
            this.mnuShowExpiredLicense.ImageScaling = ToolStripItemImageScaling.None;
            this.mnuShowExpiredLicense.Name = "mnuShowExpiredLicense";
            this.mnuShowExpiredLicense.Size = new Size(219, 22);
            this.mnuShowExpiredLicense.Text = "Show Expired License";
            this.mnuShowExpiredLicense.Click += new EventHandler(this.mnuShowExpiredLicense_Click);
            // 
            // mnuBrowseInstallerStubs
            // 
            this.mnuBrowseInstallerStubs.Name = "mnuBrowseInstallerStubs";
            this.mnuBrowseInstallerStubs.Size = new Size(219, 22);
            this.mnuBrowseInstallerStubs.Text = "Browse Installer Stub Folder";
            this.mnuBrowseInstallerStubs.Click += new EventHandler(this.mnuBrowseInstallerStubs_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(216, 6);
            // 
            // mnuDebugDeveloperUpdates
            // 
            this.mnuDebugDeveloperUpdates.ImageScaling = ToolStripItemImageScaling.None;
            this.mnuDebugDeveloperUpdates.Name = "mnuDebugDeveloperUpdates";
            this.mnuDebugDeveloperUpdates.Size = new Size(219, 22);
            this.mnuDebugDeveloperUpdates.Text = "Developer Updates";
            this.mnuDebugDeveloperUpdates.Click += new EventHandler(this.mnuDebugDeveloperUpdates_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(9, 145);
            this.label3.Name = "label3";
            this.label3.Size = new Size(92, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Installer Package:";
            // 
            // cbInstallerStubs
            // 
            this.cbInstallerStubs.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbInstallerStubs.FormattingEnabled = true;
            this.cbInstallerStubs.Location = new Point(102, 142);
            this.cbInstallerStubs.Name = "cbInstallerStubs";
            this.cbInstallerStubs.Size = new Size(527, 21);
            this.cbInstallerStubs.TabIndex = 10;
            this.cbInstallerStubs.SelectedIndexChanged += new EventHandler(this.cbInstallerStubs_SelectedIndexChanged);
            // 
            // tcSettings
            // 
            this.tcSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tcSettings.Controls.Add(this.tbSolution);
            this.tcSettings.Controls.Add(this.tbLicenseDetails);
            this.tcSettings.Controls.Add(this.tpOutput);
            this.tcSettings.Location = new Point(12, 169);
            this.tcSettings.Name = "tcSettings";
            this.tcSettings.SelectedIndex = 0;
            this.tcSettings.Size = new Size(524, 298);
            this.tcSettings.TabIndex = 14;
            // 
            // tbSolution
            // 
            this.tbSolution.Controls.Add(this.pnlSolutionSettings);
            this.tbSolution.Location = new Point(4, 22);
            this.tbSolution.Name = "tbSolution";
            this.tbSolution.Padding = new Padding(3);
            this.tbSolution.Size = new Size(516, 272);
            this.tbSolution.TabIndex = 0;
            this.tbSolution.Text = "Solution";
            this.tbSolution.UseVisualStyleBackColor = true;
            // 
            // tbLicenseDetails
            // 
            this.tbLicenseDetails.Controls.Add(this.pnlLicenseDetails);
            this.tbLicenseDetails.Location = new Point(4, 22);
            this.tbLicenseDetails.Name = "tbLicenseDetails";
            this.tbLicenseDetails.Padding = new Padding(3);
            this.tbLicenseDetails.Size = new Size(516, 272);
            this.tbLicenseDetails.TabIndex = 1;
            this.tbLicenseDetails.Text = "License Details";
            this.tbLicenseDetails.UseVisualStyleBackColor = true;
            // 
            // pnlLicenseDetails
            // 
            this.pnlLicenseDetails.Controls.Add(this.txtCompanyName);
            this.pnlLicenseDetails.Controls.Add(this.txtEmail);
            this.pnlLicenseDetails.Controls.Add(this.txtWebsite);
            this.pnlLicenseDetails.Controls.Add(this.label6);
            this.pnlLicenseDetails.Controls.Add(this.label11);
            this.pnlLicenseDetails.Controls.Add(this.label7);
            this.pnlLicenseDetails.Controls.Add(this.label4);
            this.pnlLicenseDetails.Controls.Add(this.label9);
            this.pnlLicenseDetails.Location = new Point(3, 6);
            this.pnlLicenseDetails.Name = "pnlLicenseDetails";
            this.pnlLicenseDetails.Size = new Size(500, 162);
            this.pnlLicenseDetails.TabIndex = 23;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCompanyName.BackColor = Color.FromArgb(255, 224, 192);
            this.txtCompanyName.Location = new Point(91, 0);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Size = new Size(409, 20);
            this.txtCompanyName.TabIndex = 13;
            // 
            // txtEmail
            // 
            this.txtEmail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtEmail.BackColor = Color.FromArgb(255, 224, 192);
            this.txtEmail.Location = new Point(91, 26);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new Size(409, 20);
            this.txtEmail.TabIndex = 17;
            // 
            // txtWebsite
            // 
            this.txtWebsite.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtWebsite.Location = new Point(91, 52);
            this.txtWebsite.Name = "txtWebsite";
            this.txtWebsite.Size = new Size(409, 20);
            this.txtWebsite.TabIndex = 16;
            // 
            // label6
            // 
            this.label6.Location = new Point(91, 98);
            this.label6.Name = "label6";
            this.label6.Size = new Size(406, 33);
            this.label6.TabIndex = 20;
            this.label6.Text = "Note: the company name is used in the install folder path so it must not contain any invalid filename characters";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(91, 75);
            this.label11.Name = "label11";
            this.label11.Size = new Size(120, 13);
            this.label11.TabIndex = 20;
            this.label11.Text = "Red values are required";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(0, 29);
            this.label7.Name = "label7";
            this.label7.Size = new Size(76, 13);
            this.label7.TabIndex = 15;
            this.label7.Text = "Email Address:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(0, 3);
            this.label4.Name = "label4";
            this.label4.Size = new Size(85, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Company Name:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(0, 55);
            this.label9.Name = "label9";
            this.label9.Size = new Size(49, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "Website:";
            // 
            // tpOutput
            // 
            this.tpOutput.Controls.Add(this.ccOutput1);
            this.tpOutput.Location = new Point(4, 22);
            this.tpOutput.Name = "tpOutput";
            this.tpOutput.Padding = new Padding(3);
            this.tpOutput.Size = new Size(516, 272);
            this.tpOutput.TabIndex = 2;
            this.tpOutput.Text = "Build Messages";
            this.tpOutput.UseVisualStyleBackColor = true;
            // 
            // ccOutput1
            // 
            this.ccOutput1.Dock = DockStyle.Fill;
            this.ccOutput1.Location = new Point(3, 3);
            this.ccOutput1.Name = "ccOutput1";
            this.ccOutput1.Size = new Size(510, 266);
            this.ccOutput1.TabIndex = 0;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsslBuildDone,
            this.toolStripStatusLabel1,
            this.ccStatusBarUpdateIndicator1});
            this.statusStrip1.Location = new Point(0, 523);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(722, 22);
            this.statusStrip1.TabIndex = 29;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslBuildDone
            // 
            this.tsslBuildDone.Name = "tsslBuildDone";
            this.tsslBuildDone.Size = new Size(39, 17);
            this.tsslBuildDone.Text = "Ready";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new Size(557, 17);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // ccStatusBarUpdateIndicator1
            // 
            this.ccStatusBarUpdateIndicator1.Image = ((Image)(resources.GetObject("ccStatusBarUpdateIndicator1.Image")));
            this.ccStatusBarUpdateIndicator1.Name = "ccStatusBarUpdateIndicator1";
            this.ccStatusBarUpdateIndicator1.RightToLeft = RightToLeft.No;
            this.ccStatusBarUpdateIndicator1.Size = new Size(111, 17);
            this.ccStatusBarUpdateIndicator1.Text = "Update Manager";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(9, 93);
            this.label8.Name = "label8";
            this.label8.Size = new Size(84, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "License Expires:";
            // 
            // txtLicenseExpires
            // 
            this.txtLicenseExpires.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLicenseExpires.Location = new Point(102, 90);
            this.txtLicenseExpires.Name = "txtLicenseExpires";
            this.txtLicenseExpires.ReadOnly = true;
            this.txtLicenseExpires.Size = new Size(185, 20);
            this.txtLicenseExpires.TabIndex = 3;
            this.txtLicenseExpires.Text = "never";
            // 
            // txtMaintenancePeriodExpires
            // 
            this.txtMaintenancePeriodExpires.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtMaintenancePeriodExpires.Location = new Point(444, 90);
            this.txtMaintenancePeriodExpires.Name = "txtMaintenancePeriodExpires";
            this.txtMaintenancePeriodExpires.ReadOnly = true;
            this.txtMaintenancePeriodExpires.Size = new Size(185, 20);
            this.txtMaintenancePeriodExpires.TabIndex = 5;
            this.txtMaintenancePeriodExpires.Text = "never";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(296, 93);
            this.label10.Name = "label10";
            this.label10.Size = new Size(142, 13);
            this.label10.TabIndex = 4;
            this.label10.Text = "Maintenance Period Expires:";
            // 
            // ofnLicense
            // 
            this.ofnLicense.DefaultExt = "x8lic";
            this.ofnLicense.Filter = "License file (*.x8lic)|*.x8lic|All files|*.*";
            this.ofnLicense.Title = "Open License";
            // 
            // bttnShowOutput
            // 
            this.bttnShowOutput.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bttnShowOutput.Location = new Point(260, 489);
            this.bttnShowOutput.Name = "bttnShowOutput";
            this.bttnShowOutput.Size = new Size(133, 23);
            this.bttnShowOutput.TabIndex = 17;
            this.bttnShowOutput.Text = "Show Build Messages";
            this.bttnShowOutput.UseVisualStyleBackColor = true;
            this.bttnShowOutput.Click += new EventHandler(this.bttnShowOutput_Click);
            // 
            // bttnExploreBuildOutput
            // 
            this.bttnExploreBuildOutput.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bttnExploreBuildOutput.Location = new Point(399, 489);
            this.bttnExploreBuildOutput.Name = "bttnExploreBuildOutput";
            this.bttnExploreBuildOutput.Size = new Size(133, 23);
            this.bttnExploreBuildOutput.TabIndex = 17;
            this.bttnExploreBuildOutput.Text = "Explore Build Output";
            this.bttnExploreBuildOutput.UseVisualStyleBackColor = true;
            this.bttnExploreBuildOutput.Click += new EventHandler(this.bttnOpenOutputFolder_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new Size(216, 6);
            // 
            // mnuDebugCrash
            // 
            this.mnuDebugCrash.Name = "mnuDebugCrash";
            this.mnuDebugCrash.Size = new Size(219, 22);
            this.mnuDebugCrash.Text = "Crash";
            this.mnuDebugCrash.Click += new EventHandler(this.mnuDebugCrash_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(722, 545);
            this.Controls.Add(this.bttnShowOutput);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tcSettings);
            this.Controls.Add(this.cbInstallerStubs);
            this.Controls.Add(this.clbCheckList);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.bttnExploreSolutionFile);
            this.Controls.Add(this.txtSolutionFile);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtMaintenancePeriodExpires);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtLicenseExpires);
            this.Controls.Add(this.txtLicensePath);
            this.Controls.Add(this.lblLicenseFile);
            this.Controls.Add(this.bttnExploreBuildOutput);
            this.Controls.Add(this.bttnBuildInstaller);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.Text = "EvbeRex Developer Edition Build Tool";
            this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new EventHandler(this.frmMain_Load);
            this.Shown += new EventHandler(this.frmMain_Shown);
            this.pnlSolutionSettings.ResumeLayout(false);
            this.pnlSolutionSettings.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.tcSettings.ResumeLayout(false);
            this.tbSolution.ResumeLayout(false);
            this.tbLicenseDetails.ResumeLayout(false);
            this.pnlLicenseDetails.ResumeLayout(false);
            this.pnlLicenseDetails.PerformLayout();
            this.tpOutput.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
