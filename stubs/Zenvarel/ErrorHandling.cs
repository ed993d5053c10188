// Stand-in for the maker's framework (ZENVAREL, Ferret): global error handling and bug reports.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZENVAREL.ErrorHandling;

namespace ZENVAREL.ErrorHandling
{
    /// <summary>
    /// Shows a bug to the user, who may report it.
    /// </summary>
    public interface IBugReporter
    {
        void ReportBug(Exception Error);
    }

    /// <summary>
    /// Shows an error that the user caused or can fix.
    /// </summary>
    public interface IUserErrorReporter
    {
        void ReportError(Exception Error);
    }

    /// <summary>
    /// Sends a bug report to the vendor.
    /// </summary>
    public interface IBugUploader
    {
        bool Send(Exception Error, string strNote);
    }

    public static class GlobalErrorHandler
    {
        static readonly List<Type> s_ErrorExceptions = new List<Type>();
        static readonly List<IBugReporter> s_BugReporters = new List<IBugReporter>();
        static IUserErrorReporter s_UserErrorReporter;
        static bool s_bInitialized;

        /// <summary>
        /// Catches exceptions that reach the top of any thread; with bCatchUIExceptions also those
        /// of the UI thread, which then keeps running.
        /// </summary>
        public static void Initialize(bool bCatchUIExceptions)
        {
            if (s_bInitialized)
                return;
            s_bInitialized = true;

            if (bCatchUIExceptions)
            {
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (sender, e) => Report(e.Exception);
            }
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Report(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Exceptions of this type (or derived from it) go to the user error reporter, not the bug
        /// reporters.
        /// </summary>
        public static void AddErrorException(Type ExceptionType)
        {
            s_ErrorExceptions.Add(ExceptionType);
        }

        public static void AddBugReporter(IBugReporter Reporter)
        {
            s_BugReporters.Add(Reporter);
        }

        public static void SetUserErrorReporter(IUserErrorReporter Reporter)
        {
            s_UserErrorReporter = Reporter;
        }

        public static void Report(Exception Error)
        {
            if (Error == null)
                return;

            if (s_ErrorExceptions.Any(x => x.IsInstanceOfType(Error)))
            {
                s_UserErrorReporter?.ReportError(Error);
            }
            else
            {
                foreach (IBugReporter Reporter in s_BugReporters.ToList())
                {
                    Reporter.ReportBug(Error);
                }
            }
        }
    }
}

namespace ZENVAREL.ServicesModel.ErrorHandling
{
    /// <summary>
    /// Shows the form that Factory makes for a bug, on the UI thread once cross-threading support
    /// is initialized.
    /// </summary>
    public class BugReportUIBinder : IBugReporter
    {
        readonly Func<Exception, Form> m_Factory;
        SynchronizationContext m_UIContext;

        public BugReportUIBinder(Func<Exception, Form> Factory)
        {
            m_Factory = Factory;
        }

        /// <summary>
        /// Call on the UI thread: later reports from other threads are shown on it.
        /// </summary>
        public void InitializeCrossThreadingSupport()
        {
            m_UIContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
        }

        public void ReportBug(Exception Error)
        {
            if (m_UIContext != null && SynchronizationContext.Current != m_UIContext)
            {
                // Send waits for the user, so the report is made before another thread's
                // unhandled exception ends the process.
                m_UIContext.Send(x => Show(Error), null);
            }
            else
            {
                Show(Error);
            }
        }

        void Show(Exception Error)
        {
            using (Form Dlg = m_Factory(Error))
            {
                Dlg.ShowDialog();
            }
        }
    }

    public class UserErrorUIBinder : IUserErrorReporter
    {
        public void ReportError(Exception Error)
        {
            MessageBox.Show(Error.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    public class frmReportBug : Form
    {
        readonly IBugUploader m_Uploader;
        readonly Exception m_Error;
        readonly TextBox txtNote;
        readonly Label lblResult;
        readonly Button bttnSend;

        public frmReportBug(IBugUploader Uploader, Exception Error)
        {
            m_Uploader = Uploader;
            m_Error = Error;

            Text = "Report a problem";
            ClientSize = new Size(480, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;

            var lblWhat = new Label { Text = "Something went wrong: " + Error.GetType().Name + ". Send a report so it can be fixed?", Location = new Point(12, 12), Size = new Size(456, 32) };
            var txtDetails = new TextBox { Text = Error.ToString(), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 48), Size = new Size(456, 150) };
            var lblNote = new Label { Text = "What were you doing? (optional)", Location = new Point(12, 206), AutoSize = true };
            txtNote = new TextBox { Name = "txtNote", Multiline = true, Location = new Point(12, 226), Size = new Size(456, 80) };
            lblResult = new Label { Name = "lblResult", Location = new Point(12, 322), Size = new Size(250, 24) };
            bttnSend = new Button { Name = "bttnSend", Text = "Send", Location = new Point(286, 318), Size = new Size(88, 28) };
            var bttnClose = new Button { Text = "Don't send", Location = new Point(380, 318), Size = new Size(88, 28), DialogResult = DialogResult.Cancel };
            bttnSend.Click += bttnSend_Click;
            Controls.AddRange(new Control[] { lblWhat, txtDetails, lblNote, txtNote, lblResult, bttnSend, bttnClose });
            CancelButton = bttnClose;
        }

        void bttnSend_Click(object sender, EventArgs e)
        {
            bool bSent = m_Uploader.Send(m_Error, txtNote.Text);
            lblResult.Text = bSent ? "The report was sent. Thank you." : "The report couldn't be sent.";
            bttnSend.Enabled = !bSent;
        }
    }
}

namespace Ferret.Services.ErrorReporting
{
    /// <summary>
    /// Sends bug reports to the vendor's bug-report service.
    /// </summary>
    public class FerretBugReporter : IBugUploader
    {
        readonly string m_strVersion;

        public FerretBugReporter(string strVersion)
        {
            m_strVersion = strVersion;
        }

        public bool Send(Exception Error, string strNote)
        {
            Uri Server = ZENVAREL.VendorServer.Address;
            if (Server == null)
                return false;

            var Report = new StringBuilder();
            Report.AppendLine("Program: " + Application.ProductName);
            Report.AppendLine("Version: " + m_strVersion);
            Report.AppendLine("Note: " + strNote);
            Report.AppendLine(Error.ToString());
            try
            {
                using (var Client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    Client.UploadString(new Uri(Server, "bug-report"), Report.ToString());
                }
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
