/*
 * Exercises licence loading. A good file fills the licence fields, the checklist, the installer
 * stub list, the recent-licence menu, the registry value and the log. Broken files raise
 * LicenseFaultException with the cause inside it. Expired licences or expired maintenance periods
 * bring up the reminder. Each test writes its licences fresh with TestLicense in the fixture's
 * home folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ML;
using Xunit;

namespace Builder.Tests
{
    [Collection(AppCollection.Name)]
    public class LicenseTests
    {
        readonly AppFixture m_App;

        public LicenseTests(AppFixture App)
        {
            m_App = App;
        }

        [Fact]
        public void LoadedLicenseShowsItsDetailsAndIsRemembered()
        {
            string strPath = TestLicense.Create(m_App.Home);
            m_App.LoadLicense(strPath);

            // The licence path box shows the certificate subject, not the file path.
            Assert.Equal(TestLicense.Subject, m_App.OnUI(() => m_App.Get<TextBox>("txtLicensePath").Text));
            Assert.Equal("Never", m_App.OnUI(() => m_App.Get<TextBox>("txtLicenseExpires").Text));
            Assert.True(m_App.OnUI(() => m_App.Get<CheckedListBox>("clbCheckList").GetItemChecked(0)));
            Assert.True(m_App.OnUI(() => m_App.Get<ToolStripButton>("tsbNew").Enabled));
            Assert.Equal("Standard installer", m_App.OnUI(() => m_App.Get<ComboBox>("cbInstallerStubs").Text));
            // The licence just loaded is first in the Open License drop-down.
            Assert.Equal(strPath, m_App.OnUI(() => m_App.Get<ToolStripSplitButton>("tsbOpenLicense").DropDownItems[0].Text));
            using (RegistryKey Key = ZENVAREL.Persistence.Storage.UserAppDataRegistry(true))
            {
                Assert.Equal(strPath, Key.GetValue("LastLicense"));
            }
            // Flushing makes NLog write any pending entries before the log file is read.
            NLog.LogManager.Flush();
            Assert.Contains("Loaded license. Id = TEST-1", File.ReadAllText(Path.Combine(ZENVAREL.Persistence.Storage.UserLocalAppDataPath(), "Builder.log")));
        }

        [Fact]
        public void BadLicenseFilesAreLicenseFaults()
        {
            string strText = Path.Combine(m_App.Home, "notes.txt");
            File.WriteAllText(strText, "not a licence");
            string strWrongPassword = TestLicense.Create(m_App.Home, strPassword: "another password");

            // Every failure is wrapped in LicenseFaultException. Text that isn't XML gives an
            // XmlException, a missing file gives a FileNotFoundException, and a certificate under
            // another password gives an inner exception whose type isn't fixed here.
            Assert.IsType<System.Xml.XmlException>(Assert.Throws<LicenseFaultException>(() => new BuilderLicense(strText, TestLicense.Password, m_App.Home)).InnerException);
            Assert.IsType<FileNotFoundException>(Assert.Throws<LicenseFaultException>(() => new BuilderLicense(strText + ".missing", TestLicense.Password, m_App.Home)).InnerException);
            Assert.NotNull(Assert.Throws<LicenseFaultException>(() => new BuilderLicense(strWrongPassword, TestLicense.Password, m_App.Home)).InnerException);

            // A good licence is loaded first, so the null check below shows that a failed load
            // drops the earlier licence.
            m_App.LoadLicense(TestLicense.Create(m_App.Home));
            IAsyncResult Loading = m_App.Begin(() => m_App.LoadLicense(strWrongPassword));
            m_App.CloseDialog(m_App.WaitForDialog(), Loading);
            Assert.Null(m_App.OnUI(() => m_App.Get<BuilderLicense>("m_License")));
        }

        /// <summary>
        /// With true, both dates are in the past and the licence-expired reminder appears; with
        /// false, only maintenance has expired. New and Build stay enabled only in the maintenance
        /// case.
        /// </summary>
        [Theory]
        [InlineData(true, "License Expired")]
        [InlineData(false, "Maintenance Period Expired")]
        public void ExpiredLicenseShowsTheReminder(bool bLicenseExpired, string strReminder)
        {
            // A solution is opened first so that Build can be enabled; its state after the
            // reminder then shows what the licence changed.
            m_App.OpenSolution();
            DateTime Past = DateTime.UtcNow.AddDays(-1);
            string strPath = TestLicense.Create(m_App.Home, bLicenseExpired ? Past : (DateTime?)null, Past);

            IAsyncResult Loading = m_App.Begin(() => m_App.LoadLicense(strPath));
            Form Reminder = m_App.WaitForDialog(x => x is frmExpiredReminder);
            Assert.Equal(strReminder, m_App.OnUI(() => Reminder.Text));
            m_App.CloseDialog(Reminder, Loading);

            Assert.Equal(!bLicenseExpired, m_App.OnUI(() => m_App.Get<ToolStripButton>("tsbNew").Enabled));
            Assert.Equal(!bLicenseExpired, m_App.OnUI(() => m_App.Get<Button>("bttnBuildInstaller").Enabled));
        }
    }
}
