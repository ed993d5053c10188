// Stand-in for the maker's framework (ZENVAREL): application and package updates from the vendor's server.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using ZENVAREL.Persistence;

namespace ZENVAREL.Update
{
    /// <summary>
    /// The application that an update replaces.
    /// </summary>
    public interface IApplicationUpdate
    {
        event EventHandler ApplicationClosing;

        bool ExitApplication();
    }

    public interface IApplicationUpdateManager
    {
        /// <summary>
        /// Besides public releases, the server offers those of this scope.
        /// </summary>
        string Scope { get; set; }

        /// <summary>
        /// The newest version found by the last check; null when none could be had.
        /// </summary>
        UpdateInfo Latest { get; }

        /// <summary>
        /// The server answered the last check.
        /// </summary>
        bool ServerAnswered { get; }

        bool IsUpdateAvailable { get; }

        event EventHandler CheckCompleted;

        Task BeginCheck(IWin32Window Owner, bool bSilent);

        Task InstallUpdate();
    }

    public class UpdateInfo
    {
        public UpdateInfo(Version AvailableVersion, string strFileName, Uri DownloadUri)
        {
            this.AvailableVersion = AvailableVersion;
            FileName = strFileName;
            this.DownloadUri = DownloadUri;
        }

        public Version AvailableVersion { get; }

        public string FileName { get; }

        public Uri DownloadUri { get; }

        public async Task DownloadTo(string strPath)
        {
            byte[] Content = await ApplicationUpdateEngine.Client.GetByteArrayAsync(DownloadUri).ConfigureAwait(false);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllBytes(strPath, Content);
        }
    }

    /// <summary>
    /// Asks the vendor's server for the newest version of a product.
    /// </summary>
    public class ApplicationUpdateEngine
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_strProduct;
        readonly Version m_InstalledVersion;
        readonly string m_strScope;

        /// <summary>
        /// The server checks no licence, so License isn't sent.
        /// </summary>
        public ApplicationUpdateEngine(string strProduct, Version InstalledVersion, string strScope, object License)
        {
            m_strProduct = strProduct;
            m_InstalledVersion = InstalledVersion;
            m_strScope = strScope;
        }

        /// <summary>
        /// The server answered the last check, whether or not it held a version.
        /// </summary>
        public bool ServerAnswered { get; private set; }

        /// <summary>
        /// The newest version the server holds, or null when none could be had.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdates()
        {
            Uri Server = VendorServer.Address;
            if (Server == null)
                return null;

            try
            {
                var Query = new Uri(Server, "update?product=" + Uri.EscapeDataString(m_strProduct)
                    + "&scope=" + Uri.EscapeDataString(m_strScope ?? string.Empty)
                    + "&version=" + Uri.EscapeDataString(m_InstalledVersion?.ToString() ?? string.Empty));
                using (HttpResponseMessage Response = await Client.GetAsync(Query).ConfigureAwait(false))
                {
                    ServerAnswered = true;
                    if (!Response.IsSuccessStatusCode)
                        return null;

                    var Document = new XmlDocument { XmlResolver = null };
                    Document.LoadXml(await Response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    XmlElement Update = Document.DocumentElement;
                    return new UpdateInfo(new Version(Update.GetAttribute("version")), Update.GetAttribute("file"), new Uri(Server, Update.GetAttribute("url")));
                }
            }
            catch (Exception Error) when (Error is HttpRequestException || Error is TaskCanceledException || Error is XmlException || Error is FormatException || Error is ArgumentException)
            {
                return null;
            }
        }
    }

    public class ApplicationUpdateManager : IApplicationUpdateManager
    {
        readonly string m_strProduct;
        readonly IApplicationUpdate m_Application;

        public ApplicationUpdateManager(string strProduct, IApplicationUpdate Application)
        {
            m_strProduct = strProduct;
            m_Application = Application;
        }

        public string Scope { get; set; } = string.Empty;

        public UpdateInfo Latest { get; private set; }

        public bool ServerAnswered { get; private set; }

        public Version RunningVersion => new Version(Application.ProductVersion);

        public bool IsUpdateAvailable => Latest != null && Latest.AvailableVersion > RunningVersion;

        public event EventHandler CheckCompleted;

        /// <summary>
        /// Checks for a newer version of the running program. Unless silent, the result is shown.
        /// </summary>
        public async Task BeginCheck(IWin32Window Owner, bool bSilent)
        {
            var Engine = new ApplicationUpdateEngine(m_strProduct, RunningVersion, Scope, null);
            Latest = await Engine.CheckForUpdates();
            ServerAnswered = Engine.ServerAnswered;
            CheckCompleted?.Invoke(this, EventArgs.Empty);
            if (!bSilent)
            {
                MessageBox.Show(Owner, Describe(this), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        internal static string Describe(IApplicationUpdateManager Manager)
        {
            if (!Manager.ServerAnswered)
                return "Couldn't reach the update server.";
            return Manager.IsUpdateAvailable ? "Version " + Manager.Latest.AvailableVersion + " is available." : "You have the newest version.";
        }

        /// <summary>
        /// Downloads the update into the local data folder, starts it and asks the application to
        /// exit.
        /// </summary>
        public async Task InstallUpdate()
        {
            string strPath = Path.Combine(Storage.UserLocalAppDataPath(), Latest.FileName);
            await Latest.DownloadTo(strPath);
            Shell.Desktop.Open(strPath);

            // A window takes no close request while a dialog is shown over it, so with the update
            // dialog open the application is asked to exit once its caller has disposed of it.
            Form Dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(Open => Open.Modal);
            if (Dialog == null)
            {
                m_Application.ExitApplication();
                return;
            }
            Dialog.Disposed += (sender, e) => m_Application.ExitApplication();
            Dialog.Close();
        }
    }

    /// <summary>
    /// A status bar item that shows the result of the update manager's last check.
    /// </summary>
    public class ccStatusBarUpdateIndicator : ToolStripStatusLabel
    {
        IApplicationUpdateManager m_UpdateManager;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IApplicationUpdateManager UpdateManager
        {
            get => m_UpdateManager;
            set
            {
                if (m_UpdateManager != null)
                    m_UpdateManager.CheckCompleted -= UpdateManager_CheckCompleted;
                m_UpdateManager = value;
                if (m_UpdateManager != null)
                    m_UpdateManager.CheckCompleted += UpdateManager_CheckCompleted;
            }
        }

        void UpdateManager_CheckCompleted(object sender, EventArgs e)
        {
            if (!m_UpdateManager.ServerAnswered)
                Text = "Couldn't check for updates";
            else
                Text = m_UpdateManager.IsUpdateAvailable ? "Update available: " + m_UpdateManager.Latest.AvailableVersion : "Up to date";
            IsLink = m_UpdateManager.IsUpdateAvailable;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_UpdateManager != null && m_UpdateManager.IsUpdateAvailable)
            {
                using (var Dlg = new frmApplicationUpdate(m_UpdateManager, m_UpdateManager.Latest))
                {
                    Dlg.ShowDialog(Owner?.FindForm());
                }
            }
        }
    }

    /// <summary>
    /// Shows the running and available versions and installs an update on the user's word. Without
    /// a known update it checks first.
    /// </summary>
    public class frmApplicationUpdate : Form
    {
        readonly IApplicationUpdateManager m_Manager;
        readonly UpdateInfo m_Known;
        readonly Label lblStatus;
        readonly Button bttnInstall;

        public frmApplicationUpdate(IApplicationUpdateManager Manager, UpdateInfo Known)
        {
            m_Manager = Manager;
            m_Known = Known;

            Text = "Check for updates";
            ClientSize = new Size(380, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            lblStatus = new Label { Name = "lblStatus", Location = new Point(12, 12), Size = new Size(356, 64), Text = "Checking for updates..." };
            bttnInstall = new Button { Name = "bttnInstall", Text = "Download and install", Location = new Point(132, 90), Size = new Size(140, 28), Enabled = false };
            var bttnClose = new Button { Text = "Close", Location = new Point(280, 90), Size = new Size(88, 28), DialogResult = DialogResult.Cancel };
            bttnInstall.Click += bttnInstall_Click;
            Controls.AddRange(new Control[] { lblStatus, bttnInstall, bttnClose });
            CancelButton = bttnClose;
            Shown += frmApplicationUpdate_Shown;
        }

        async void frmApplicationUpdate_Shown(object sender, EventArgs e)
        {
            if (m_Known == null)
                await m_Manager.BeginCheck(this, true);

            string strAvailable = m_Manager.Latest == null ? "unknown" : m_Manager.Latest.AvailableVersion.ToString();
            lblStatus.Text = ApplicationUpdateManager.Describe(m_Manager) + Environment.NewLine
                + "Running version: " + Application.ProductVersion + Environment.NewLine + "Available version: " + strAvailable;
            bttnInstall.Enabled = m_Manager.IsUpdateAvailable;
        }

        async void bttnInstall_Click(object sender, EventArgs e)
        {
            bttnInstall.Enabled = false;
            lblStatus.Text = "Downloading...";
            try
            {
                await m_Manager.InstallUpdate();
            }
            catch (Exception Error) when (Error is HttpRequestException || Error is Win32Exception || Error is IOException)
            {
                lblStatus.Text = "The update couldn't be installed: " + Error.Message;
            }
        }
    }
}
