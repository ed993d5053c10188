using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.ServicesModel.ErrorHandling;

namespace Builder.Tests
{
    [Collection(AppCollection.Name)]
    public class ErrorTests
    {
        readonly AppFixture m_App;

        public ErrorTests(AppFixture App)
        {
            m_App = App;
        }

        /// <summary>
        /// Runs Action as the message loop runs an event handler, which hands what it throws to
        /// Application.OnThreadException.
        /// </summary>
        internal static void Dispatch(Action Action)
        {
            // The catch passes the exception to the program's thread exception handler, the same
            // way a throwing event handler would, so that handler's dialog appears.
            try
            {
                Action();
            }
            catch (Exception Error)
            {
                Application.OnThreadException(Error);
            }
        }

        [Fact]
        public void CrashIsReportedToTheServer()
        {
            IAsyncResult Crashing = m_App.Begin(() => Dispatch(() => m_App.Get<ToolStripMenuItem>("mnuDebugCrash").PerformClick()));
            Form Report = m_App.WaitForDialog(x => x is frmReportBug);
            m_App.OnUI(() => Report.Controls["txtNote"].Text = "Pressed Crash");
            m_App.Click(Report, "Send");
            Assert.Equal("The report was sent. Thank you.", m_App.OnUI(() => Report.Controls["lblResult"].Text));
            m_App.CloseDialog(Report, Crashing);

            // Each report is stored as one file under bug-reports; Single also fails if more than
            // one report was stored.
            string strReport = File.ReadAllText(Directory.GetFiles(Path.Combine(m_App.ServerData, "bug-reports")).Single());
            Assert.Contains("System.ArgumentNullException", strReport);
            Assert.Contains("Note: Pressed Crash", strReport);
        }

        [Fact]
        public void NotSupportedIsAPlainError()
        {
            IAsyncResult Failing = m_App.Begin(() => Dispatch(() => throw new NotSupportedException("Not here")));
            Form Message = m_App.WaitForDialog();
            Assert.IsNotType<frmReportBug>(Message);
            m_App.CloseDialog(Message, Failing);
        }
    }
}
