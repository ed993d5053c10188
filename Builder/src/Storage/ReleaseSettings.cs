/*
 * Holds a solution's release settings and its list of project items, either created fresh from a
 * licence or read back from the XML that Save writes. The reading constructor first runs the fresh
 * one. The manufacturer from that run stays when the licence forbids changes, and every other
 * field is overwritten even where its element is missing. ResolveOutputPath combines the output
 * setting with a solution folder when the setting is marked relative.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Builder.Storage
{
    /// <summary>
    /// The release settings of a solution and its project items.
    /// </summary>
    public class ReleaseSettings
    {
        /// <summary>
        /// A new release: version 1.0.0, a fresh upgrade code, the licence's company as manufacturer
        /// and an output folder beside the solution.
        /// </summary>
        public ReleaseSettings(BuilderLicense License)
        {
            ProductName = string.Empty;
            ProductVersion = new Version(1, 0, 0);
            // Each fresh settings object gets its own upgrade code; a saved code survives only by
            // being read back.
            UpgradeCode = Guid.NewGuid();
            Manufacturer = License.CompanyName;
            // This is relative because RelativeOutputPath is true below, so for a solution folder
            // C:\Sln it resolves to C:\Sln\Output.
            OutputPath = "Output";
            RelativeOutputPath = true;
            ProjectFiles = new List<ProjectItem>();
        }

        /// <summary>
        /// Reads what Save wrote. When the licence doesn't allow changes, the manufacturer stays the
        /// licence's company.
        /// </summary>
        public ReleaseSettings(BuilderLicense License, XmlNode Node) : this(License)
        {
            // The chained constructor has already run by this point and read License.CompanyName,
            // so a null licence throws NullReferenceException before this check.
            if (Node == null)
                throw new ArgumentNullException(nameof(Node));

            ProductName = Node["product-name"]?.InnerText ?? string.Empty;
            // product-version and upgrade-code are required: a missing element throws
            // NullReferenceException, and a malformed value throws from the Version or Guid
            // constructor.
            ProductVersion = new Version(Node["product-version"].InnerText);
            UpgradeCode = new Guid(Node["upgrade-code"].InnerText);
            if (License.AllowChanges)
                Manufacturer = Node["manufacturer"]?.InnerText;
            EmailAddress = Node["email"]?.InnerText;
            Website = Node["website"]?.InnerText;
            // A missing output-path gives null, not the fresh default of Output; when relative,
            // ResolveOutputPath then yields the solution folder itself.
            OutputPath = Node["output-path"]?.InnerText;
            // An absent element means relative, matching the fresh default.
            RelativeOutputPath = XmlConvert.ToBoolean(Node["relative-output-path"]?.InnerText ?? "true");
            // Only project elements inside projects are read, in document order, which is the
            // order Save writes them in.
            ProjectFiles = Node.SelectNodes("projects/project").Cast<XmlNode>().Select(x => new ProjectItem(x)).ToList();
        }

        public string ProductName { get; set; }

        public Version ProductVersion { get; set; }

        public Guid UpgradeCode { get; set; }

        public string Manufacturer { get; set; }

        public string EmailAddress { get; set; }

        public string Website { get; set; }

        public string OutputPath { get; set; }

        public bool RelativeOutputPath { get; set; }

        public List<ProjectItem> ProjectFiles { get; }

        public string ResolveOutputPath(string strSolutionFolder)
        {
            // For a relative setting, C:\Sln with Output gives C:\Sln\Output, and a rooted
            // OutputPath wins over the folder. For an absolute setting, OutputPath comes back as
            // stored, possibly null.
            return RelativeOutputPath ? Path.Combine(strSolutionFolder, OutputPath ?? string.Empty) : OutputPath;
        }

        public void Save(XmlWriter Writer)
        {
            Writer.WriteElementString("product-name", ProductName ?? string.Empty);
            // ProductVersion must not be null here. Version.ToString writes only the components
            // that were set, so 1.0.0 is written as 1.0.0 and reads back equal.
            Writer.WriteElementString("product-version", ProductVersion.ToString());
            Writer.WriteElementString("upgrade-code", UpgradeCode.ToString());
            Writer.WriteElementString("manufacturer", Manufacturer ?? string.Empty);
            Writer.WriteElementString("email", EmailAddress ?? string.Empty);
            Writer.WriteElementString("website", Website ?? string.Empty);
            Writer.WriteElementString("output-path", OutputPath ?? string.Empty);
            Writer.WriteElementString("relative-output-path", XmlConvert.ToString(RelativeOutputPath));
            // Each item writes its own child elements inside a project element, the shape the
            // reading constructor selects with projects/project.
            Writer.WriteStartElement("projects");
            foreach (ProjectItem Item in ProjectFiles)
            {
                Writer.WriteStartElement("project");
                Item.Save(Writer);
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
        }
    }
}
