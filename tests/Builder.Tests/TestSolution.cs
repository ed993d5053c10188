/*
 * Builds test solutions on disk in the form the program opens. RepositoryFolder climbs from the
 * test binaries to the folder that holds stubs, where the installer template lives.
 * InstallTemplate copies that template into local app data with a version file beside it. Create
 * writes the projects, the policy, the licence text and a solution file whose release settings are
 * written by ReleaseSettings.Save.
 */
using System;
using System.IO;
using System.Xml;
using Builder.Storage;

namespace Builder.Tests
{
    /// <summary>
    /// Solution folders for the tests: project files, a policy, a licence text and the solution
    /// file in the layout frmMain saves.
    /// </summary>
    static class TestSolution
    {
        public const string ValidPolicy = "<policies><policy name=\"ReadOnly\" value=\"true\" /></policies>";

        /// <summary>
        /// Starts at the test assembly's folder and climbs one parent at a time until a stubs
        /// folder appears. Past the root, GetDirectoryName returns null and Path.Combine throws.
        /// </summary>
        public static string RepositoryFolder
        {
            get
            {
                string strFolder = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(strFolder, "stubs")))
                    strFolder = Path.GetDirectoryName(strFolder);
                return strFolder;
            }
        }

        public static string TemplatePath => Path.Combine(RepositoryFolder, "stubs", "UpdateServer", "data", "builder-standard", "public", "1.0.0", "Installer.msi");

        /// <summary>
        /// A folder with Demo.mlpz, Data/Second.mlpz (with a policy file, a destination folder and a
        /// shortcut) and License.rtf, and the solution file naming them.
        /// </summary>
        public static string Create(string strHome, BuilderLicense License, string strVisualizer = "Plot", string strPolicy = ValidPolicy)
        {
            // Each call gets its own folder, so a test can delete or add files without touching
            // another test's solution.
            string strFolder = Path.Combine(strHome, "solution-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(strFolder, "Data"));
            WriteProject(Path.Combine(strFolder, "Demo.mlpz"), strVisualizer);
            WriteProject(Path.Combine(strFolder, "Data", "Second.mlpz"), "Plot");
            File.WriteAllText(Path.Combine(strFolder, "Data", "policy.xml"), strPolicy);
            File.WriteAllText(Path.Combine(strFolder, "License.rtf"), @"{\rtf1\ansi Test licence terms}");

            // Only the name, version, email and website are set; the other settings keep whatever
            // ReleaseSettings starts with for this licence.
            var Release = new ReleaseSettings(License)
            {
                ProductName = "Demo Tools",
                ProductVersion = new Version(2, 1, 0),
                EmailAddress = "support@acme.example",
                Website = "https://acme.example/"
            };
            // Paths are relative to the solution folder. The second project's backslash
            // destination folder and its shortcut are what the build tests find in the MSI.
            Release.ProjectFiles.Add(new ProjectItem { ProjectFileSourcePath = "Demo.mlpz", Name = "Demo" });
            Release.ProjectFiles.Add(new ProjectItem
            {
                ProjectFileSourcePath = Path.Combine("Data", "Second.mlpz"),
                PolicyFileSourcePath = Path.Combine("Data", "policy.xml"),
                DestinationFolder = @"Data\Demos",
                CreateShortcut = true,
                Name = "Second demo",
                Description = "The second demo"
            });

            string strSolutionPath = Path.Combine(strFolder, "Demo.mdsx");
            using (XmlWriter Writer = XmlWriter.Create(strSolutionPath))
            {
                // The element names are the ones the program's LoadProject reads, and the
                // installer-stub tag is the same as the tag in TestLicense's default licences.
                Writer.WriteStartElement("evberex-developer-solution");
                Writer.WriteStartElement("release-settings");
                Release.Save(Writer);
                Writer.WriteEndElement();
                Writer.WriteElementString("installer-stub", "builder-standard");
                Writer.WriteElementString("custom-license", "License.rtf");
                Writer.WriteEndElement();
            }
            return strSolutionPath;
        }

        /// <summary>
        /// A plain XML project with one visualizer.
        /// </summary>
        static void WriteProject(string strPath, string strVisualizer)
        {
            // The visualizer's creation-id is the only part that changes, so the build tests can
            // put in an unsupported one such as Startup.
            File.WriteAllText(strPath, "<project><visualizers><entry id=\"v1\" creation-id=\"" + strVisualizer + "\" scope=\"User\" /></visualizers><data-store /></project>");
        }

        /// <summary>
        /// Puts the installer template where an installed package lives.
        /// </summary>
        public static void InstallTemplate(string strVersion = "1.0.0")
        {
            // Overwrites any earlier copy and records strVersion in a side file next to the
            // template.
            string strFolder = Path.Combine(ZENVAREL.Persistence.Storage.UserLocalAppDataPath(), "builder-standard");
            Directory.CreateDirectory(strFolder);
            File.Copy(TemplatePath, Path.Combine(strFolder, "Installer.msi"), true);
            File.WriteAllText(Path.Combine(strFolder, "Installer.msi.version"), strVersion);
        }
    }
}
