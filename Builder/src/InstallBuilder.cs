/*
 * Turns the project files listed in the release settings into a Windows Installer package. Build
 * first publishes each project into the output folder. Each .mlpz package there gets publisher
 * data, behaviour, extra data items and policies, and is then signed with the license certificate.
 * The published files are then packed into a cabinet, and the stub MSI is copied. The copy's
 * database is edited in one transaction: product properties, Upgrade rows, directory placeholders,
 * shortcuts, and File, Component and FeatureComponents rows, then finally the embedded cabinet and
 * its Media row. Cabinet entries and File rows share the keys made by CreateFileTableKey, which is
 * how the two are matched.
 */
using System;
using System.Linq;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using ZENVAREL.Factory;
using ZENVAREL.Persistence;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using ZENVAREL.Policy;
using Builder.Storage;

namespace Builder
{
    /// <summary>
    /// Holds the inputs for one build and runs its steps. Source paths are resolved against
    /// SolutionFolder, outputs go to OutputFolder, and all progress and problems are reported
    /// through the IBuildOutput given at construction.
    /// </summary>
    class InstallBuilder
    {
        /// <summary>
        /// Name of the cabinet file written in the output folder. The same name becomes the stream
        /// name in the _Streams table and, with a leading '#', the Media row's Cabinet value, which
        /// marks the cabinet as embedded in the package.
        /// </summary>
        const string ProjectCabinetName = "Projects.cab";
        /// <summary>
        /// Feature that each project-file component is linked to through FeatureComponents.
        /// </summary>
        const string ProductFeatureName = "ProductFeature";
        /// <summary>
        /// Prefix for Registry-table keys made by GuidToIdentifier, so the identifier begins with
        /// letters rather than a GUID digit.
        /// </summary>
        const string RegistryKeyIdentifierPrefix = "reg";
        const string BaseInstallFolderId = "INSTALLDIR";
        /// <summary>
        /// Prefix for Directory-table ids created by AddDestinationFolder, e.g. folder "My
        /// Projects" becomes "mlhMyProjects".
        /// </summary>
        const string DirectoryKeyIdentifierPrefix = "mlh";
        /// <summary>
        /// Fixed name under which the custom license is published, packed and installed, whatever
        /// the source file is called.
        /// </summary>
        const string CustomLicenseFilename = "Custom license agreement.rtf";
        readonly IBuildOutput m_Output;

        public string SolutionFolder { get; }

        public string InstallerStubPath { get; private set; }

        public BuilderLicense License { get; private set; }

        public ReleaseSettings Release { get; private set; }

        /// <summary>
        /// Recomputed on every access from the release settings rather than cached.
        /// </summary>
        public string OutputFolder => Release.ResolveOutputPath(SolutionFolder);

        public string CustomLicensePath { get; private set; }

        /// <summary>
        /// The stub file and solution folder are checked up front. A null or empty path throws
        /// ArgumentNullException, and a missing file or folder throws FileNotFoundException. The
        /// custom license path is optional and unchecked; when it is empty, every license step
        /// later is skipped.
        /// </summary>
        public InstallBuilder(string strSolutionFolder, string strInstallerStubPath, string strCustomLicensePath, BuilderLicense UserLicense, ReleaseSettings Settings, IBuildOutput Output)
        {
            if (string.IsNullOrEmpty(strInstallerStubPath))
                throw new ArgumentNullException("strInstallerStubPath");

            if (!File.Exists(strInstallerStubPath))
                throw new FileNotFoundException(strInstallerStubPath);

            InstallerStubPath = strInstallerStubPath;

            if (string.IsNullOrEmpty(strSolutionFolder)) 
                throw new ArgumentNullException("strSolutionFolder");

            if (!Directory.Exists(strSolutionFolder)) 
                throw new FileNotFoundException(strSolutionFolder);

            SolutionFolder = strSolutionFolder;

            CustomLicensePath = strCustomLicensePath;

            License = UserLicense ?? throw new ArgumentNullException(nameof (UserLicense));

            Release = Settings ?? throw new ArgumentNullException(nameof (Settings));

            m_Output = Output ?? throw new ArgumentNullException(nameof (Output));
        }

        /// <summary>
        /// Maps a source path to the same file name directly inside OutputFolder, dropping its
        /// folders, e.g. "C:\src\Demo.mlpz" becomes OutputFolder\Demo.mlpz.
        /// </summary>
        string GetPublishedProjectPath(string strSourcePath)
        {
            return Path.Combine(OutputFolder, Path.GetFileName(strSourcePath));
        }

        /// <summary>
        /// First stage of Build. It clears earlier messages, makes sure the output folder exists,
        /// then copies each project and the optional license there, overwriting files left by
        /// earlier builds.
        /// </summary>
        public void PublishProjectFiles()
        {
            m_Output.ClearMessages();

            string strOutputFolder = OutputFolder;

            if (!Directory.Exists(strOutputFolder))
            {
                m_Output.AddMessage(MessageSeverity.Information, "Creating output folder '" + strOutputFolder + "'");
                
                Directory.CreateDirectory(strOutputFolder);
            }

            // One publisher record is built once here and written into every .mlpz package in the
            // loop below.
            ML.PublisherInformation pubInfo = new ML.PublisherInformation
            {
                Name = Release.Manufacturer,
                ContactEmail = Release.EmailAddress,
                Website = Release.Website
            };

            foreach (var item in Release.ProjectFiles)
            {
                m_Output.AddMessage(MessageSeverity.Information, "Processing '" + item.ProjectFileSourcePath + "'");

                string strProjectSourcePath = ResolveSourcePath(item.ProjectFileSourcePath);
                string strProjectPublishedPath = GetPublishedProjectPath(strProjectSourcePath);
                
                // Edits below apply only to this published copy, so the source project in the
                // solution folder is left as it was.
                File.Copy(strProjectSourcePath, strProjectPublishedPath, true);

                // Only .mlpz files (any letter case) are checked and stamped; other project files
                // are published as plain copies.
                if (string.Equals(Path.GetExtension(strProjectPublishedPath), ".mlpz", StringComparison.OrdinalIgnoreCase))
                {
                    CheckMLPProjectFile(strProjectPublishedPath);

                    UpdateMLPProjectFile(strProjectPublishedPath, pubInfo, item);
                }
            }

            if (!string.IsNullOrEmpty(CustomLicensePath))
            {
                string strSourcePath = ResolveSourcePath(CustomLicensePath);

                // The license is published under CustomLicenseFilename, so the cabinet and
                // installer steps can find it without knowing the source name.
                string strDestinationPath = GetPublishedProjectPath(CustomLicenseFilename);

                File.Copy(strSourcePath, strDestinationPath, true);
            }
        }

        /// <summary>
        /// Opens the package read-only and warns for each visualizer entry whose creation id is on
        /// this list. It only reports and never stops the build.
        /// </summary>
        void CheckMLPProjectFile(string strFilePath)
        {
            List<String> invalidCreationIds = new List<string>();
            invalidCreationIds.Add("VisualizerToolbox");
            invalidCreationIds.Add("SourceManager");
            invalidCreationIds.Add("DocumentationPanel");
            invalidCreationIds.Add("Startup");
            invalidCreationIds.Add("ZENVAREL.XBee.Stats");
            invalidCreationIds.Add("XBeeManager");

            string warningFileName = Path.GetFileName(strFilePath);
            using (ProjectPackage pkg = ProjectPackage.Open(strFilePath, FileMode.Open, FileAccess.Read, useMemoryStreams: false, fallbackToPlainFile: true))
            {
                foreach (var catalogEntry in pkg.GetVisualizersCatalog().Entries)
                {
                    if (invalidCreationIds.Contains(catalogEntry.CreationId))
                    {
                        m_Output.AddMessage(MessageSeverity.Warning, "The " + catalogEntry.CreationId + " in \"" + warningFileName + "\" is not supported. Please remove it from the MegunoLink project file.");
                    }
                }
            }
        }


        /// <summary>
        /// Edits the published package in two write sessions. The first adds settings, publisher
        /// info, behaviour, extra data and policies, then commits them. The second signs the
        /// already committed package with the license certificate, so signing follows all content
        /// changes.
        /// </summary>
        void UpdateMLPProjectFile(string strFilePath, ML.PublisherInformation PubInfo, ProjectItem Item)
        {
            using (var pkg = ProjectPackage.Open(strFilePath, FileMode.Open, FileAccess.ReadWrite, useMemoryStreams: true, fallbackToPlainFile: true))
            {
                var DataStore = pkg.GetDataStoreCatalog();

                WritePackageSettings(pkg, Item);

                WritePublisherInfo(PubInfo, DataStore);

                WriteApplicationBehaviour(Item, DataStore);

                WriteAdditionalDataStoreItems(Item, DataStore);

                WritePolicies(Item, pkg);

                pkg.Commit();
            }

            using (var pkg = ProjectPackage.Open(strFilePath, FileMode.Open, FileAccess.ReadWrite, useMemoryStreams: true, fallbackToPlainFile: true))
            {
                pkg.Sign(License.Certificate, ML.Certificates.SignatureId);

                pkg.Commit();
            }

            using (ProjectPackage pkg = ProjectPackage.Open(strFilePath, FileMode.Open, FileAccess.Read, useMemoryStreams: false, fallbackToPlainFile: true))
            {
            }
        }

        /// <summary>
        /// Null, empty and rooted paths come back unchanged. Others are taken as relative to the
        /// solution folder, e.g. "Projects\Demo.mlpz" becomes SolutionFolder\Projects\Demo.mlpz.
        /// </summary>
        string ResolveSourcePath(string strSourceFile)
        {
            if (string.IsNullOrEmpty(strSourceFile))
                return strSourceFile;

            if (Path.IsPathRooted(strSourceFile))
                return strSourceFile;

            return Path.Combine(SolutionFolder, strSourceFile);

        }

        void WritePackageSettings(ProjectPackage pkg, ProjectItem item)
        {
            // Joins company name, product name and project file name with backslashes, e.g.
            // "Company\Product\Demo.mlpz".
            string strCatalogItemPath = License.CompanyName + "\\" + Release.ProductName + "\\" + Path.GetFileName(item.ProjectFileSourcePath);

            var settings = new PackageSettings
            {
                UseSettingsGhost = true,
                GhostPath = strCatalogItemPath
            };

            pkg.Set(settings);
        }

        void WriteApplicationBehaviour(ProjectItem item, Catalog DataStore)
        {
            // A null behaviour means the item has nothing to set, and no data-store entry is
            // written.
            ML.ApplicationBehaviour Behaviour = item.CreateBehaviour(SolutionFolder, Release.ProductVersion);
            if (Behaviour != null)
            {
                CatalogEntry entry = new CatalogEntry("ZENVAREL.Behaviours", typeof(ML.ApplicationBehaviour), null);
                DataStore.AddOrUpdate(entry, PersistentScope.User, Behaviour.Save);
            }
        }

        /// <summary>
        /// Writes each extra data item into the user scope of the store. The item's type must carry
        /// a creation id; otherwise InvalidDataException ends publishing for the whole build.
        /// </summary>
        void WriteAdditionalDataStoreItems(ProjectItem item, Catalog DataStore)
        {
            foreach (var element in item.GetDataItemsToIncludeInStore())
            {
                string creationId = CreationIdAttribute.Find(element.GetType())?.Id;
                if (string.IsNullOrEmpty(creationId))
                {
                    throw new InvalidDataException(element.GetType().Name + " is not creatable");
                }

                // An existing unnamed entry with the same creation id is reused, so the item
                // replaces it instead of adding a second. A new instance id is made only when no
                // such entry exists.
                var entry = DataStore.FindEntriesOfType(creationId).FirstOrDefault(x => x.Name == null);
                if (entry == null)
                {
                    entry = new CatalogEntry(CatalogEntry.CreateNewInstanceId(), creationId, null);
                }

                DataStore.AddOrUpdate(entry, PersistentScope.User, element.Save);
            }
        }

        /// <summary>
        /// Policy problems are reported as errors in the output but do not throw. The package is
        /// still signed and the build goes on without those policies.
        /// </summary>
        void WritePolicies(ProjectItem item, ProjectPackage pkg)
        {
            if (!string.IsNullOrEmpty(item.PolicyFileSourcePath))
            {
                m_Output.AddMessage(MessageSeverity.Information, "Adding policies from '" + item.PolicyFileSourcePath + "'");

                string strPolicySourcePath = ResolveSourcePath(item.PolicyFileSourcePath);
                if (File.Exists(strPolicySourcePath))
                {
                    // XML schema messages found while validating reach the output through
                    // GetErrorReporter.
                    if (PolicyManager.CheckPolicyFileIsValid(strPolicySourcePath, GetErrorReporter()))
                    {
                        PolicyManager.SetPolicyFile(pkg, strPolicySourcePath);
                    }
                    else
                    {
                        m_Output.AddMessage(MessageSeverity.Error, "Policy file '" + strPolicySourcePath + "' isn't valid.");
                    }
                }
                else
                {
                    m_Output.AddMessage(MessageSeverity.Error, "Couldn't find policy file at '" + strPolicySourcePath + "'");
                }
            }
        }

        private Action<XmlSeverityType, int, int, string> GetErrorReporter()
        {
            return (severity, nLine, nPosition, strMessage) =>
                {
                    MessageSeverity kind = severity == XmlSeverityType.Error ? MessageSeverity.Error : MessageSeverity.Warning;
                    string strFinalMsg = string.Format("[{0}, {1}]: {2}", nLine, nPosition, strMessage);
                    m_Output.AddMessage(kind, strFinalMsg);
                };
        }

        /// <summary>
        /// Uses a fixed entry id, so each package holds a single publisher record that AddOrUpdate
        /// replaces.
        /// </summary>
        static void WritePublisherInfo(ML.PublisherInformation PubInfo, Catalog DataStore)
        {
            CatalogEntry entry = new CatalogEntry("ZENVAREL.PublicationInfo", typeof(ML.PublisherInformation), null);
            DataStore.AddOrUpdate(entry, PersistentScope.User, PubInfo.Save);
        }

        /// <summary>
        /// Runs the build in the order it needs. Publishing must finish before the cabinet is
        /// packed from the output folder, and the installer copy must exist before its database is
        /// edited.
        /// </summary>
        public void Build()
        {
            PublishProjectFiles();

            string strCabPath = Path.Combine(OutputFolder, ProjectCabinetName);
            // The installer is named after the product, e.g. ProductName "Demo" gives "Install
            // Demo.msi"; an earlier file of that name is overwritten.
            string strInstallerPath = CopyInstallerTemplate($"Install {Release.ProductName}.msi");
            CreateCabinetForProjectFiles(strCabPath);
            m_Output.AddMessage(MessageSeverity.Information, "Creating installer");
            UpdateInstallerDatabase(strCabPath, strInstallerPath);

            GC.Collect();
            m_Output.AddMessage(MessageSeverity.Information, "Finished.");
        }

        /// <summary>
        /// Opens the copied MSI in transact mode, so none of the edits below are saved unless
        /// Commit is reached. An exception before that leaves the copy as the unedited stub.
        /// </summary>
        void UpdateInstallerDatabase(string strCabPath, string strInstallerPath)
        {
            using (var db = new Database(strInstallerPath, DatabaseOpenMode.Transact))
            {
                UpdateProductProperties(db);

                UpdateUpgradeTable(db);

                UpdateDirectoryTable(db);

                // The summary RevisionNumber holds the package code; a new braced GUID makes each
                // built package distinct.
                db.SummaryInfo.RevisionNumber = Guid.NewGuid().ToString("B");

                // Shortcut ids count only items that ask for a shortcut, e.g. the second such item
                // gets Shortcut1 even if it is the fifth project.
                int i = 0;
                foreach (var item in Release.ProjectFiles.Where(x=>x.CreateShortcut))
                {
                    AddShortcut(db, i++, item);
                }

                // Adds one File, Component and FeatureComponents row per project, plus one for the
                // license when a license path is set.
                AddProjectFileRecords(db);

                if (!string.IsNullOrEmpty(CustomLicensePath))
                {
                    UpdateCustomLicense(db);                    
                }

                // Record the cabinet after all files have been added.
                StoreProjectCabinet(db, strCabPath);

                db.Commit();
                db.Close();

            }
        }

        /// <summary>
        /// Puts the published license RTF into the text of the CustomLicenseText control and sets
        /// ShowCustomLicense to 1. If the stub lacks that control or property, the UPDATE matches
        /// no rows and changes nothing.
        /// </summary>
        void UpdateCustomLicense(Database db)
        {
            using (TextReader reader = new StreamReader(GetPublishedProjectPath(CustomLicenseFilename)))
            {
                string strCustomLicenseText = reader.ReadToEnd();

                // The text is bound as a parameter, so quotes in the RTF need no escaping.
                string strCommandText = "UPDATE Control SET Text=? WHERE Control='CustomLicenseText'";
                using (var view = db.OpenView(strCommandText))
                {
                    using (var record = new Record(1))
                    {
                        record[1] = strCustomLicenseText;
                        view.Execute(record);
                    }
                }

                strCommandText = "UPDATE Property SET Value=1 WHERE Property='ShowCustomLicense'";
                db.Execute(strCommandText);
            }
        }

        /// <summary>
        /// Replaces the "(Manufacturer)" and "(ProductName)" placeholders in the stub's DefaultDir
        /// values, e.g. "(ProductName)" with product "Demo" becomes "Demo". Rows with no
        /// placeholder are not written back.
        /// </summary>
        private void UpdateDirectoryTable(Database db)
        {
            var Directories = db.ExecuteStringQuery("SELECT Directory, DefaultDir FROM Directory");
            // The query returns a flat list with two strings per row, Directory then DefaultDir,
            // so the loop steps by two; an odd trailing item is ignored.
            for (int i = 0; i + 1 < Directories.Count; i += 2)
            {
                string strDirectory = Directories[i];
                string strDir = Directories[i + 1];

                bool blnRequiresUpdate = false;
                if (strDir.Contains("(Manufacturer)"))
                {
                    strDir = strDir.Replace("(Manufacturer)", Release.Manufacturer);
                    blnRequiresUpdate = true;
                }

                if (strDir.Contains("(ProductName)"))
                {
                    strDir = strDir.Replace("(ProductName)", Release.ProductName);
                    blnRequiresUpdate = true;
                }

                if (blnRequiresUpdate)
                {
                    using (var record = new Record(2))
                    {
                        record[1] = strDir;
                        record[2] = strDirectory;
                        db.Execute("UPDATE Directory SET DefaultDir=? WHERE Directory=?", record);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the stub over any existing file of that name in OutputFolder and returns the new
        /// path.
        /// </summary>
        string CopyInstallerTemplate(string strInstallerName)
        {
            string strDestinationPath = Path.Combine(OutputFolder, strInstallerName);
            File.Copy(InstallerStubPath, strDestinationPath, true);
            return strDestinationPath;
        }

        /// <summary>
        /// Packs the published projects, plus the license if it was published, into a fresh
        /// cabinet. Each file is stored under its File-table key from CreateFileTableKey, which is
        /// how the installer matches cabinet entries to File rows.
        /// </summary>
        void CreateCabinetForProjectFiles(string strCabinetFilePath)
        {
            // Delete the cabinet if it already exists.  
            if (File.Exists(strCabinetFilePath))
            {
                File.Delete(strCabinetFilePath);
            }

            var cabinet = new CabInfo(strCabinetFilePath);
            // File names alone are enough, since publishing put every file directly into
            // OutputFolder. The list follows the same order in which AddProjectFileRecords assigns
            // sequences.
            List<string> fileFullNames = Release.ProjectFiles.Select(x => Path.GetFileName(x.ProjectFileSourcePath)).ToList();
            if (!string.IsNullOrEmpty(CustomLicensePath) && File.Exists(GetPublishedProjectPath(CustomLicenseFilename)))
            {
                fileFullNames.Add(CustomLicenseFilename);
            }
            var fileTableKeys = fileFullNames.Select(x => CreateFileTableKey(x)).ToList();

            cabinet.PackFiles(OutputFolder, fileFullNames, fileTableKeys);
        }

        /// <summary>
        /// Embeds the cabinet as a stream named after its file, "Projects.cab". It then adds a
        /// Media row whose Cabinet value "#Projects.cab" points to that stream and whose
        /// LastSequence is the highest File sequence.
        /// </summary>
        void StoreProjectCabinet(Database db, string strCabinetFilePath)
        {
            // First we store data for the cabinet. This gives us a new data item in the _Streams table. 
            // At the same time, we put a reference to that data in cabView
            Record cabView = new Record(1);
            cabView.SetStream(1, strCabinetFilePath);
            string strCmd = string.Format("INSERT INTO `_Streams` (`Data`,`Name`) VALUES (?,'{0}')", Path.GetFileName(strCabinetFilePath));
            db.Execute(strCmd, cabView);
            cabView.Dispose();
            // Now, using the external cabinet file and the file table, 
            // we create a file table entry for the cabinet itself. Whew!
            int lastSeq = db.ExecuteIntegerQuery("SELECT `Sequence` FROM `File` ORDER BY `Sequence`").Last();
            strCmd = string.Format(@"INSERT INTO `Media` (`DiskId`,`LastSequence`,`Cabinet`) VALUES (2,{0},'#{1}')", lastSeq, ProjectCabinetName);
            db.Execute(strCmd);
        }

        /// <summary>
        /// ProductCode gets a new GUID each build, while UpgradeCode comes from the settings. Every
        /// build is therefore a new product that the Upgrade rows relate to earlier ones through
        /// the shared upgrade code.
        /// </summary>
        private void UpdateProductProperties(Database db)
        {
            UpdateProperty(db, "ProductName", Release.ProductName);
            UpdateProperty(db, "ProductVersion", Release.ProductVersion.ToString());
            UpdateProperty(db, "UpgradeCode", FormatGuidForMSI(Release.UpgradeCode));
            UpdateProperty(db, "Manufacturer", Release.Manufacturer);
            UpdateProperty(db, "ProductCode", FormatGuidForMSI(Guid.NewGuid()));

            string support = Release.Website;
            // The website is preferred; the email is used only when it is empty.
            if (string.IsNullOrEmpty(support))
                support = Release.EmailAddress;

            // ARPHELPLINK is set only when a website or email exists; otherwise the stub's value
            // is kept.
            if (!string.IsNullOrEmpty(support))
            {
                UpdateProperty(db, "ARPHELPLINK", support);
            }
        }

        /// <summary>
        /// The value is bound as a parameter while the property name is placed into the SQL text. A
        /// property missing from the stub is not added, since UPDATE then matches no rows.
        /// </summary>
        void UpdateProperty(Database db, string strPropertyName, string strNewValue)
        {
            string strCmdText = "UPDATE Property SET Value=? WHERE Property='" + strPropertyName + "'";
            using (var view = db.OpenView(strCmdText))
            {
                using (var record = new Record(1))
                {
                    record[1] = strNewValue;
                    view.Execute(record);
                }
            }
        }

        /// <summary>
        /// Links a component to a feature so it installs with that feature; used for project files
        /// and for Start menu shortcuts.
        /// </summary>
        void AddToFeature(Database db, string strFeatureId, string strComponentId)
        {
            var cmd = "INSERT INTO `FeatureComponents` (`Feature_`,`Component_`) VALUES (?,?)";
            using (var record = new Record(2))
            {
                record[1] = strFeatureId;
                record[2] = strComponentId;
                db.Execute(cmd, record);
            }
        }

        /// <summary>
        /// Ids start at 0 and run across the projects and then the license, so each gets a distinct
        /// short name: Prj0, Prj1 and so on.
        /// </summary>
        void AddProjectFileRecords(Database db)
        {
            int nId = 0;
            foreach (var item in Release.ProjectFiles)
            {
                AddProjectFileRecord(db, item.ProjectFileSourcePath, item.DestinationFolder, nId++);
            }

            if (!string.IsNullOrEmpty(CustomLicensePath))
            {
                // The license has no destination folder, so it is installed in INSTALLDIR.
                AddProjectFileRecord(db, CustomLicenseFilename, null, nId++);
            }
        }

        /// <summary>
        /// Each project file becomes one component keyed by its File key, with a fresh component
        /// GUID and the file as its key path. The size is read from the published copy, which must
        /// already exist.
        /// </summary>
        void AddProjectFileRecord(Database db, string strSourcePath, string strDestinationFolder, int nId)
        {
            string strPublishedPath = GetPublishedProjectPath(strSourcePath);

            string strProjectFileKey = CreateFileTableKey(Path.GetFileName(strSourcePath));
            // E.g. "C:\out\My Project.mlpz" with id 0 gives "Prj0.mlz|My Project.mlpz", a
            // short|long name pair.
            string strMixedFileName = CreateMixedFilename(strPublishedPath, "Prj", nId);
            string strComponentKey = strProjectFileKey;

            FileInfo fileInfo = new FileInfo(strPublishedPath);
            long lFileSize = fileInfo.Length;

            Guid gComponentId = Guid.NewGuid();

            string strDestinationFolderId = BaseInstallFolderId;
            if (!string.IsNullOrEmpty(strDestinationFolder))
            {
                strDestinationFolderId = AddDestinationFolder(db, strDestinationFolder);
            }

            AddComponentForProjectItem(db, strComponentKey, gComponentId, strProjectFileKey, strDestinationFolderId);

            AddFileForProjectItem(db, strComponentKey, gComponentId, strProjectFileKey, strMixedFileName, lFileSize);

            AddToFeature(db, ProductFeatureName, strComponentKey);
        }

        /// <summary>
        /// Walks a backslash-separated path and returns the Directory id of its last folder, adding
        /// missing rows. A part in brackets such as "[PersonalFolder]" sets the current parent to
        /// that id directly. Other parts reuse a row with the same long name or get a new "mlh" id.
        /// E.g. "[PersonalFolder]\My Projects" adds mlhMyProjects under PersonalFolder, and an
        /// empty path returns INSTALLDIR.
        /// </summary>
        string AddDestinationFolder(Database db, string strFolder)
        {
            string[] strFolderParts = strFolder.Split('\\');
            string strCurrentFolderId = BaseInstallFolderId;

            IList<string> Directories = db.ExecuteStringQuery("SELECT Directory, DefaultDir FROM Directory");
            Dictionary<string, string> allFolders = new Dictionary<string, string>();
            for (int i = 0; i + 1 < Directories.Count; i += 2)
            {
                string strDirectoryId = Directories[i];
                // DefaultDir may hold "short|long"; splitting at the first '|' and taking the last
                // part gives the long name, or the whole value when there is no '|'.
                string[] strPath = Directories[i + 1].Split(new char[] { '|' }, 2);
                string strName = strPath.Last();
                // Ids that contain a dot are left out of the name lookup.
                if (!strDirectoryId.Contains("."))
                    allFolders[strName] = strDirectoryId;
            }

            foreach (string strLeaf in strFolderParts)
            {
                if (!string.IsNullOrEmpty(strLeaf))
                {
                    if (strLeaf.StartsWith("[") && strLeaf.EndsWith("]"))
                    {
                        strCurrentFolderId = strLeaf.Trim('[', ']');
                    }
                    else
                    {
                        string strNewLeafId;
                        if (!allFolders.TryGetValue(strLeaf, out strNewLeafId))
                        {
                            strNewLeafId = DirectoryKeyIdentifierPrefix + strLeaf.Replace(" ", string.Empty);
                            using (var record = new Record(3))
                            {
                                record[1] = strNewLeafId;
                                record[2] = strCurrentFolderId;
                                record[3] = strLeaf;
                                db.Execute("INSERT INTO Directory (`Directory`,`Directory_Parent`,`DefaultDir`) VALUES (?,?,?)", record);
                            }
                            // Recording the new folder lets a later part with the same name reuse
                            // it within this call.
                            allFolders[strLeaf] = strNewLeafId;
                        }
                        strCurrentFolderId = strNewLeafId;
                    }
                }
            }

            return strCurrentFolderId;
        }

        /// <summary>
        /// Attributes is fixed at 0, and KeyPath names the file's own row, so that file stands for
        /// the component.
        /// </summary>
        void AddComponentForProjectItem(Database db, string strComponentKey, Guid gComponentId, string strFileKey, string strDestinationFolderId)
        {
            string strSql = "INSERT INTO Component (`Component`,`ComponentId`,`Directory_`,`Attributes`,`KeyPath`) VALUES (?,?,?,0,?)";
            using (var record = new Record(4))
            {
                record[1] = strComponentKey;
                record[2] = FormatGuidForMSI(gComponentId);
                record[3] = strDestinationFolderId;
                record[4] = strFileKey;
                db.Execute(strSql, record);
            }
        }

        /// <summary>
        /// Gives the new file the next sequence after the highest existing one, e.g. 41 becomes 42.
        /// An empty File table makes Last throw InvalidOperationException. The product version
        /// fills the Version column.
        /// </summary>
        void AddFileForProjectItem(Database db, string strComponentKey, Guid gComponentId, string strFileKey, string strFileName, long lFileSize)
        {
            string strSql = "SELECT `Sequence` FROM `File` ORDER BY `Sequence`";
            int lastSeq = db.ExecuteIntegerQuery(strSql).Last();
            lastSeq++;

            strSql = "INSERT INTO File (`File`,`Component_`,`FileName`,`FileSize`,`Version`,`Language`,`Attributes`,`Sequence`) VALUES (?,?,?,?,?,0,512,?)";
            using (var view = db.OpenView(strSql))
            {
                using (var record = new Record(6))
                {
                    record[1] = strFileKey; //primary key
                    record[2] = strComponentKey;
                    record[3] = strFileName;
                    record[4] = lFileSize;             //size
                    record[5] = Release.ProductVersion;
                    record[6] = lastSeq;           //sequence
                    view.Execute(record);
                }
            }
        }

        /// <summary>
        /// Removes the stub's Upgrade rows and adds two for the same upgrade code: one with
        /// VersionMax set to this version, setting WIX_UPGRADE_DETECTED, and one with VersionMin
        /// set to it, setting WIX_DOWNGRADE_DETECTED.
        /// </summary>
        void UpdateUpgradeTable(Database db)
        {
            db.Execute("DELETE FROM `Upgrade`");
            db.Execute("INSERT INTO Upgrade (`UpgradeCode`,`VersionMax`,`Attributes`,`ActionProperty`) VALUES " + 
                string.Format(@"('{0}','{1}',1,'WIX_UPGRADE_DETECTED')", FormatGuidForMSI(Release.UpgradeCode), Release.ProductVersion));
            db.Execute("INSERT INTO Upgrade (`UpgradeCode`,`VersionMin`,`Attributes`,`ActionProperty`) VALUES " + 
                string.Format(@"('{0}','{1}',2,'WIX_DOWNGRADE_DETECTED')", FormatGuidForMSI(Release.UpgradeCode), Release.ProductVersion));

        }

        /// <summary>
        /// Each shortcut gets a registry value, a component whose key path is that value, the
        /// Shortcut row and a link to StartMenuEntries. The component and shortcut share the id
        /// ShortcutN.
        /// </summary>
        void AddShortcut(Database db, int nShortcut, ProjectItem Item)
        {
            string strShortcutId = string.Format(@"Shortcut{0}", nShortcut);
            string strShortName = string.Format(@"SC{0}", nShortcut);

            Guid gComponentId = Guid.NewGuid();
            Guid gRegistryKey = Guid.NewGuid();

            CreateShortcutRegistryKey(db, strShortcutId, gRegistryKey, strShortcutId);
            CreateShortcutComponent(db, strShortcutId, gRegistryKey, gComponentId);
            CreateShortcutRecord(db, Item, strShortcutId, strShortName, gComponentId);
            AddToFeature(db, "StartMenuEntries", strShortcutId);
        }

        /// <summary>
        /// The target is the File key MainApplication.exe, and the argument is the project's
        /// install-relative path in quotes, e.g. folder "Examples" and "Demo.mlpz" gives
        /// "Examples\Demo.mlpz" quoted. The Name is "SCn.pro|" plus the item name as a short|long
        /// pair.
        /// </summary>
        void CreateShortcutRecord(Database db, ProjectItem Item, string strShortcutId, string strShortName, Guid gComponentId)
        {
            string strName = strShortName + ".pro|" + Item.Name;
            string strProjectPublishedPath = Path.GetFileName(Item.ProjectFileSourcePath);
            if (!string.IsNullOrEmpty(Item.DestinationFolder))
            {
                strProjectPublishedPath = Path.Combine(Item.DestinationFolder, strProjectPublishedPath);
            }
            
            string cmdText = @"INSERT INTO `Shortcut` (`Shortcut`, `Directory_`, `Name`, `Component_`, `Target`, `Arguments`, `Description`, `Icon_`, `WkDir`) VALUES " + 
                @"(?,'StartMenuFolder',?,?,'[!MainApplication.exe]',?,?,'AppIcon','PersonalFolder')";

            using (var view = db.OpenView(cmdText))
            {
                using (var record = new Record(5))
                {
                    record[1] = strShortcutId; //primary key
                    record[2] = strName;
                    record[3] = strShortcutId; //component
                    record[4] = "\"" + strProjectPublishedPath + "\"";
                    record[5] = Item.Description;
                    view.Execute(record);
                }
            }
        }

        /// <summary>
        /// Writes a registry value named after the shortcut id, with integer value 1 ('#1'), under
        /// a key that ends in a fresh GUID. The row key is that GUID made into an identifier, which
        /// CreateShortcutComponent rebuilds from the same GUID.
        /// </summary>
        void CreateShortcutRegistryKey(Database db, string strId, Guid gRegistryKeyPath, string strComponentName)
        {
            string strKeyPath = @"Software\TorviTor\Host\Shortcut Keys\" + gRegistryKeyPath;
            string strIdentifier = GuidToIdentifier(RegistryKeyIdentifierPrefix, gRegistryKeyPath);

            var creg = string.Format("INSERT INTO `Registry` (`Registry`,`Root`,`Key`,`Name`,`Value`,`Component_`) VALUES ('{0}',1,'{1}','{2}','#1','{3}')", 
                strIdentifier, strKeyPath, strId, strComponentName);
            db.Execute(creg);
        }

        /// <summary>
        /// Adds the shortcut's component in StartMenuFolder with the registry row as its key path.
        /// Both calls must get the same gRegistryKeyPath so the identifiers match.
        /// </summary>
        void CreateShortcutComponent(Database db, string strId, Guid gRegistryKeyPath, Guid gComponentId)
        {
            string strGuid = FormatGuidForMSI(gComponentId);
            string strRegistryId = GuidToIdentifier(RegistryKeyIdentifierPrefix, gRegistryKeyPath);
            var ccmp = string.Format("INSERT INTO Component (`Component`,`ComponentId`,`Directory_`,`Attributes`,`KeyPath`) VALUES ('{0}','{1}','StartMenuFolder',4,'{2}')", strId, strGuid, strRegistryId);
            db.Execute(ccmp);
        }

        /// <summary>
        /// E.g. "My Project.mlpz" gives "prjMy_Project.mlpz"; the same key names the cabinet entry
        /// and the File, Component and FeatureComponents rows.
        /// </summary>
        private string CreateFileTableKey(string strFilename)
        {
            return @"prj" + strFilename.Replace(' ', '_');
        }

        /// <summary>
        /// E.g. path "C:\out\Demo.mlpz", prefix "Prj" and id 3 give "Prj3.mlz|Demo.mlpz".
        /// </summary>
        private string CreateMixedFilename(string strPath, string strPrefix, int nId)
        {
            string strFileName = Path.GetFileName(strPath);
            return string.Format("{0}{1}.mlz|{2}", strPrefix, nId, strFileName);
        }

        /// <summary>
        /// The B format wraps the GUID in braces, and upper-casing gives the
        /// {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX} form written to the MSI columns.
        /// </summary>
        private string FormatGuidForMSI(Guid g)
        {
            const string MSI_PRODUCTCODE_GUID_FORMAT = @"{0:B}";
            string strGuid = String.Format(MSI_PRODUCTCODE_GUID_FORMAT, g);
            return strGuid.ToUpper();

        }
        /// <summary>
        /// The default GUID text is lower-case with dashes; replacing them with '_' and adding the
        /// prefix gives e.g. "reg" followed by xxxxxxxx_xxxx_xxxx_xxxx_xxxxxxxxxxxx.
        /// </summary>
        private string GuidToIdentifier(string strPrefix, Guid g)
        {
            string strId = g.ToString();

            return strPrefix + strId.Replace('-', '_');
        }

    }
}
