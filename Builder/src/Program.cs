/*
 * Starts the Windows Forms builder. It registers an NLog layout renderer and sets the app id, then
 * installs a global error handler whose bug reports open a report form using one shared reporter.
 * Finally it runs the main form until it closes.
 */
using System;
using System.Windows.Forms;
using ZENVAREL.ErrorHandling;
using Ferret.Services.ErrorReporting;
using ZENVAREL.ServicesModel.ErrorHandling;
using NLog.Config;
using ZENVAREL.Services;

namespace Builder
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("InvariantCulture", typeof(InvariantCultureLayoutRendererWrapper));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppServices.SetId("Builder", false);
            GlobalErrorHandler.Initialize(true);
            GlobalErrorHandler.AddErrorException(typeof(NotSupportedException));
            

            FerretBugReporter BugUploader = new FerretBugReporter(Application.ProductVersion);
            // Each reported error gets its own report form, and all of them share the reporter
            // tagged with the application version.
            BugReportUIBinder binder = new BugReportUIBinder((err) => new frmReportBug(BugUploader, err));
            GlobalErrorHandler.AddBugReporter(binder);

            frmMain MainForm = new frmMain();
            binder.InitializeCrossThreadingSupport();

            GlobalErrorHandler.SetUserErrorReporter(new UserErrorUIBinder());

            Application.Run(MainForm);
        }
    }
}
