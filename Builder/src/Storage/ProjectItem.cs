/*
 * Holds one project of a solution as editable fields, read from and written to XML child elements
 * with matching names, and resolves its paths against a solution folder. The XmlNode constructor
 * and Save mirror each other element by element, so a field added to one must be added to the
 * other. It also yields itself as the data item to store and builds the behaviour record for the
 * published project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZENVAREL.Factory;

namespace Builder.Storage
{
    /// <summary>
    /// A project file of the solution, with its optional policy file and how it is installed.
    /// Paths may be relative to the solution folder.
    /// </summary>
    [CreationId("Builder.ProjectItem")]
    public class ProjectItem
    {
        /// <summary>
        /// Leaves every path and text null and CreateShortcut false until the properties are set.
        /// </summary>
        public ProjectItem()
        {
        }

        public ProjectItem(XmlNode Node)
        {
            // Every element is optional, and a missing one leaves its property null. Save writes
            // empty strings instead, so a reloaded item holds empty values rather than nulls.
            ProjectFileSourcePath = Node["project-file"]?.InnerText;
            PolicyFileSourcePath = Node["policy-file"]?.InnerText;
            DestinationFolder = Node["destination-folder"]?.InnerText;
            // create-shortcut is parsed only when present, and absent means false. A value other
            // than true, false, 1 or 0 throws FormatException.
            CreateShortcut = Node["create-shortcut"] != null && XmlConvert.ToBoolean(Node["create-shortcut"].InnerText);
            Name = Node["name"]?.InnerText;
            Description = Node["description"]?.InnerText;
        }

        public string ProjectFileSourcePath { get; set; }

        public string PolicyFileSourcePath { get; set; }

        public string DestinationFolder { get; set; }

        public bool CreateShortcut { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string GetFullProjectFilePath(string strSolutionFolder)
        {
            // Path.Combine returns the second argument when it is rooted, so an absolute project
            // path is used as it stands; a null path throws ArgumentNullException.
            return Path.Combine(strSolutionFolder, ProjectFileSourcePath);
        }

        public string GetFullPolicyFilePath(string strSolutionFolder)
        {
            // As above, a rooted policy path wins over the solution folder, and a null one throws.
            return Path.Combine(strSolutionFolder, PolicyFileSourcePath);
        }

        /// <summary>
        /// The behaviour the published project carries: this item's name as its title, and the
        /// product version.
        /// </summary>
        public ML.ApplicationBehaviour CreateBehaviour(string strSolutionFolder, Version ProductVersion)
        {
            // The title comes from ToString, so an unnamed item at Projects\App.mlpz is titled
            // App.mlpz.
            return new ML.ApplicationBehaviour { Title = ToString(), Version = ProductVersion };
        }

        public IEnumerable<ProjectItem> GetDataItemsToIncludeInStore()
        {
            // The sequence holds only this item.
            yield return this;
        }

        public void Save(XmlWriter Writer)
        {
            Writer.WriteElementString("project-file", ProjectFileSourcePath ?? string.Empty);
            Writer.WriteElementString("policy-file", PolicyFileSourcePath ?? string.Empty);
            Writer.WriteElementString("destination-folder", DestinationFolder ?? string.Empty);
            Writer.WriteElementString("create-shortcut", XmlConvert.ToString(CreateShortcut));
            Writer.WriteElementString("name", Name ?? string.Empty);
            Writer.WriteElementString("description", Description ?? string.Empty);
        }

        public override string ToString()
        {
            // When Name is null or empty, the title falls back to the file name of the project
            // path, so Tools\Editor.mlpz gives Editor.mlpz.
            return string.IsNullOrEmpty(Name) ? Path.GetFileName(ProjectFileSourcePath) : Name;
        }
    }
}
