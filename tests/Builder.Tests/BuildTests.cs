/*
 * Builds installers through the running main window and checks what the build leaves in the
 * solution's Output folder. Each test opens a new solution through the shared fixture and runs the
 * build by calling the button's click handler directly. It then reads the status label, the Build
 * Messages list, the tables of the built MSI through the Windows Installer database API, and the
 * published project packages. All tests in the collection share one program instance, so each test
 * loads its own licence and solution first.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using ZENVAREL.Persistence;

namespace Builder.Tests
{
    /// <summary>
    /// Joining the collection makes these tests reuse the one running program, and xUnit runs the
    /// tests of a collection one after another.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class BuildTests
    {
        readonly AppFixture m_App;

        public BuildTests(AppFixture App)
        {
            m_App = App;
        }

        /// <summary>
        /// Opens a new solution with the given visualizer and policy, requires the build button to
        /// be enabled, then runs the build through its click handler with a null sender. The
        /// returned path is formed as an Output folder beside the solution file.
        /// </summary>
        string Build(string strVisualizer = "Plot", string strPolicy = TestSolution.ValidPolicy)
        {
            string strSolution = m_App.OpenSolution(strVisualizer, strPolicy);
            Assert.True(m_App.OnUI(() => m_App.Get<Button>("bttnBuildInstaller").Enabled));

            m_App.Call("bttnBuildInstaller_Click", null, EventArgs.Empty);
            return Path.Combine(Path.GetDirectoryName(strSolution), "Output");
        }

        /// <summary>
        /// Flattens every row's values into one array in row order, so one row of three columns
        /// gives three entries, as the Shortcut check relies on.
        /// </summary>
        static string[] Query(Database Installer, string strSql)
        {
            return Installer.ExecuteStringQuery(strSql).ToArray();
        }

        [Fact]
        public void BuildWritesTheInstallerAndSignedProjects()
        {
            string strOutput = Build();
            Assert.Equal("Done.", m_App.OnUI(() => m_App.Get<ToolStripStatusLabel>("tsslBuildDone").Text));

            using (var Installer = new Database(Path.Combine(strOutput, "Install Demo Tools.msi"), DatabaseOpenMode.ReadOnly))
            {
                Assert.Equal(new[] { "Demo Tools", "2.1.0", "Acme Tools" }, Query(Installer, "SELECT `Value` FROM `Property` WHERE `Property`='ProductName' OR `Property`='ProductVersion' OR `Property`='Manufacturer'"));
                Assert.Equal(new[] { "Acme Tools", "Demo Tools", "Data", "Demos" }, Query(Installer, "SELECT `DefaultDir` FROM `Directory` WHERE `Directory`='ManufacturerFolder' OR `Directory`='INSTALLDIR' OR `Directory`='mlhData' OR `Directory`='mlhDemos'"));
                // Only files after sequence 1 are read, in sequence order: the two projects, then
                // the custom licence text.
                Assert.Equal(new[] { "prjDemo.mlpz", "prjSecond.mlpz", "prjCustom_license_agreement.rtf" }, Query(Installer, "SELECT `File` FROM `File` WHERE `Sequence` > 1 ORDER BY `Sequence`"));
                Assert.Equal(new[] { "mlhDemos" }, Query(Installer, "SELECT `Directory_` FROM `Component` WHERE `Component`='prjSecond.mlpz'"));
                // The count matches the three files listed above.
                Assert.Equal(3, Query(Installer, "SELECT `Component_` FROM `FeatureComponents` WHERE `Feature_`='ProductFeature' AND `Component_`<>'MainApplication'").Length);
                // One row of three values: the shortcut key, its name in short|long form, and the
                // quoted path of the second project under its destination folder.
                Assert.Equal(new[] { "Shortcut0", "SC0.pro|Second demo", "\"" + Path.Combine(@"Data\Demos", "Second.mlpz") + "\"" }, Query(Installer, "SELECT `Shortcut`, `Name`, `Arguments` FROM `Shortcut`"));
                Assert.Single(Query(Installer, "SELECT `Registry` FROM `Registry` WHERE `Component_`='Shortcut0'"));
                // Disk 2 ends at sequence 4, which covers the three added files after sequence 1.
                // Its cabinet name starts with #, so the cabinet is stored as a stream inside the
                // MSI, and the _Streams query below confirms that stream.
                Assert.Equal(new[] { "4", "#Projects.cab" }, Query(Installer, "SELECT `LastSequence`, `Cabinet` FROM `Media` WHERE `DiskId`=2"));
                Assert.Contains("Test licence terms", Query(Installer, "SELECT `Text` FROM `Control` WHERE `Control`='CustomLicenseText'").Single());
                Assert.Equal(new[] { "Projects.cab" }, Query(Installer, "SELECT `Name` FROM `_Streams` WHERE `Name`='Projects.cab'"));
            }

            // The build also writes each project to Output as a package. The second project is
            // checked here because it carries a policy file.
            string strPublished = Path.Combine(strOutput, "Second.mlpz");
            using (ProjectPackage Published = ProjectPackage.Open(strPublished, FileMode.Open, FileAccess.Read, false, false))
            {
                // The catalog entries are expected in this order, and the second entry carries the
                // project name and the release version.
                Assert.Equal(new[] { "ML.PublisherInformation", "ML.ApplicationBehaviour", "Builder.ProjectItem" }, Published.GetDataStoreCatalog().Entries.Select(x => x.CreationId));
                Assert.Contains("<title>Second demo</title><version>2.1.0</version>", Published.GetDataStoreCatalog().Entries[1].Data);
            }
            // The file is opened again as a plain OPC package so that its parts can be checked by
            // URI: the copied policy, the settings and the signature named by the certificate's
            // signature id.
            using (Package Zip = Package.Open(strPublished, FileMode.Open, FileAccess.Read))
            {
                Assert.True(Zip.PartExists(new Uri("/policy.xml", UriKind.Relative)));
                Assert.True(Zip.PartExists(new Uri("/settings.xml", UriKind.Relative)));
                Assert.True(Zip.PartExists(new Uri("/signatures/" + ML.Certificates.SignatureId + ".xml", UriKind.Relative)));
            }
        }

        [Fact]
        public void UnsupportedVisualizerIsAWarning()
        {
            // A Startup visualizer in Demo.mlpz is reported as a warning but doesn't stop the
            // build.
            Build(strVisualizer: "Startup");
            Assert.Equal("Build succeeded with warnings. See Build Messages.", m_App.OnUI(() => m_App.Get<ToolStripStatusLabel>("tsslBuildDone").Text));
            Assert.Contains("The Startup in \"Demo.mlpz\" is not supported", m_App.OnUI(() => Messages(MessageSeverity.Warning)));
        }

        [Fact]
        public void InvalidPolicyFileFailsTheBuild()
        {
            string strOutput = Build(strPolicy: "<policies><rule /></policies>");
            Assert.Equal("Build failed. See Build Messages.", m_App.OnUI(() => m_App.Get<ToolStripStatusLabel>("tsslBuildDone").Text));
            Assert.Contains("[1, 12]", m_App.OnUI(() => Messages(MessageSeverity.Error)));
            using (Package Zip = Package.Open(Path.Combine(strOutput, "Second.mlpz"), FileMode.Open, FileAccess.Read))
            {
                Assert.False(Zip.PartExists(new Uri("/policy.xml", UriKind.Relative)));
            }
        }

        /// <summary>
        /// Reads the first child control of the output control as a ListView, where each row's Tag
        /// holds its severity and its second column holds the text. Matching rows are joined with
        /// newlines. Call this on the UI thread.
        /// </summary>
        string Messages(MessageSeverity Severity)
        {
            var List = (ListView)m_App.Get<ccOutput>("ccOutput1").Controls[0];
            return string.Join("\n", List.Items.Cast<ListViewItem>().Where(x => (MessageSeverity)x.Tag == Severity).Select(x => x.SubItems[1].Text));
        }
    }
}
