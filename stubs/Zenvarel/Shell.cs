// Stand-in for the maker's framework (ZENVAREL): the desktop shell, web pages and recent files.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZENVAREL.Persistence;

namespace ZENVAREL.Shell
{
    /// <summary>
    /// Opens a page, a folder or a file with the desktop's own program for it, through xdg-open.
    /// </summary>
    static class Desktop
    {
        public static void Open(string strTarget)
        {
            Process.Start(new ProcessStartInfo("xdg-open", "\"" + strTarget + "\"") { UseShellExecute = false });
        }
    }

    public static class WebBrowser
    {
        /// <summary>
        /// Opens the page in the desktop's web browser.
        /// </summary>
        public static void ShowUrl(Uri Page)
        {
            Desktop.Open(Page.AbsoluteUri);
        }
    }

    public static class WindowsExplorer
    {
        /// <summary>
        /// Opens the folder in the desktop's file manager.
        /// </summary>
        public static void ExploreFolder(string strPath)
        {
            if (!string.IsNullOrEmpty(strPath))
            {
                Desktop.Open(Path.GetFullPath(strPath));
            }
        }

        /// <summary>
        /// Opens the folder that holds the item.
        /// </summary>
        public static void ExploreItem(string strPath)
        {
            if (!string.IsNullOrEmpty(strPath))
            {
                ExploreFolder(Path.GetDirectoryName(Path.GetFullPath(strPath)));
            }
        }
    }

    public static class FormExtensions
    {
        public static void SetDefaultIcon(this Form Target, Icon DefaultIcon)
        {
            Target.Icon = DefaultIcon;
        }
    }

    public interface IWebDestinations
    {
        Uri BuyNowPage { get; }

        Uri DocumentationHomePage { get; }

        Uri Get(string strKey);
    }

    /// <summary>
    /// The vendor's web pages, with more added by key.
    /// </summary>
    public class WebDestinations : IWebDestinations
    {
        readonly Dictionary<string, Uri> m_Pages = new Dictionary<string, Uri>();

        public Uri HomePage { get; set; }
        public Uri BuyNowPage { get; set; }
        public Uri ContactPage { get; set; }
        public Uri VersionHistoryPage { get; set; }
        public Uri DocumentationHomePage { get; set; }
        public Uri DocumentationBasePage { get; set; }
        public Uri ForumPage { get; set; }
        public Uri NewsletterSubscriptionPage { get; set; }
        public Uri FacebookPage { get; set; }
        public Uri YouTubePage { get; set; }

        public void Add(string strKey, Uri Page)
        {
            m_Pages.Add(strKey, Page);
        }

        public Uri Get(string strKey)
        {
            return m_Pages[strKey];
        }
    }

    /// <summary>
    /// A list of recently used files, kept between runs in the application's local data folder and
    /// shown in a split button's drop-down.
    /// </summary>
    public class RecentFilesManager
    {
        const int MaxFiles = 8;

        readonly Action<string> m_Open;
        readonly string m_strListPath;
        readonly List<string> m_Files;
        ToolStripSplitButton m_Button;

        public RecentFilesManager(Action<string> Open, string strName)
        {
            m_Open = Open;
            m_strListPath = Path.Combine(Storage.UserLocalAppDataPath(), strName + ".txt");
            m_Files = File.Exists(m_strListPath) ? File.ReadAllLines(m_strListPath).Where(x => x.Length > 0).ToList() : new List<string>();
        }

        public void AttachUI(ToolStripSplitButton Button)
        {
            m_Button = Button;
            RefreshUI();
        }

        public void AddFilePath(string strPath)
        {
            strPath = Path.GetFullPath(strPath);
            m_Files.Remove(strPath);
            m_Files.Insert(0, strPath);
            if (m_Files.Count > MaxFiles)
                m_Files.RemoveRange(MaxFiles, m_Files.Count - MaxFiles);
            File.WriteAllLines(m_strListPath, m_Files);
            RefreshUI();
        }

        void RefreshUI()
        {
            if (m_Button == null)
                return;

            m_Button.DropDownItems.Clear();
            foreach (string strPath in m_Files)
            {
                m_Button.DropDownItems.Add(new ToolStripMenuItem(strPath, null, (sender, e) => m_Open(strPath)));
            }
        }
    }
}
