using System;
using System.IO;
using ZENVAREL.Update;

namespace Builder.Storage
{
    /// <summary>
    /// An installer package that a licence grants. Installed, it lives in
    /// &lt;local app data&gt;/&lt;tag&gt;/&lt;filename&gt;, with its version in a .version file beside it.
    /// </summary>
    public class InstallerStub
    {
        readonly string m_strLocalAppDataPath;

        public InstallerStub(string strTag, string strFilename, string strDescription, string strLocalAppDataPath)
        {
            Tag = strTag;
            Filename = strFilename;
            Description = strDescription;
            m_strLocalAppDataPath = strLocalAppDataPath;
        }

        public string Tag { get; }

        public string Filename { get; }

        public string Description { get; }

        public string InstalledPath => Path.Combine(m_strLocalAppDataPath, Tag, Filename);

        public string VersionPath => InstalledPath + ".version";

        public bool Installed => File.Exists(InstalledPath);

        /// <summary>
        /// Null when the package isn't installed or its version isn't known.
        /// </summary>
        public Version InstalledVersion => Installed && File.Exists(VersionPath) && Version.TryParse(File.ReadAllText(VersionPath).Trim(), out Version Parsed) ? Parsed : null;

        /// <summary>
        /// The newest version on the server, from the last check; null when unknown.
        /// </summary>
        public UpdateInfo UpdateInfo { get; set; }

        /// <summary>
        /// The server holds a version newer than the installed one, or the package isn't installed.
        /// </summary>
        public bool UpdateAvailable => UpdateInfo != null && (InstalledVersion == null || UpdateInfo.AvailableVersion > InstalledVersion);

        public override string ToString()
        {
            return Description;
        }
    }
}
