// Stand-in for the Windows Installer API's cabinet packer (Microsoft.Deployment.Compression.Cab):
// hands on to Debian's gcab.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.Compression
{
    public class ArchiveException : IOException
    {
        public ArchiveException(string strMessage) : base(strMessage)
        {
        }
    }
}

namespace Microsoft.Deployment.Compression.Cab
{
    public class CabInfo
    {
        readonly string m_strPath;

        public CabInfo(string strPath)
        {
            m_strPath = Path.GetFullPath(strPath);
        }

        /// <summary>
        /// Packs each file of the source folder under its cabinet name, compressed.
        /// </summary>
        public void PackFiles(string strSourceFolder, IList<string> SourceNames, IList<string> CabinetNames)
        {
            string strStaging = Path.Combine(Path.GetTempPath(), "cab-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strStaging);
            try
            {
                // Unlike the library's PackFiles, where a null list of cabinet names means each
                // file keeps its source name, this stub needs CabinetNames and reads it at each
                // index of SourceNames.
                for (int i = 0; i < SourceNames.Count; i++)
                {
                    File.Copy(Path.Combine(strSourceFolder, SourceNames[i]), Path.Combine(strStaging, CabinetNames[i]));
                }

                var Start = new ProcessStartInfo("gcab", "-c -z -n \"" + m_strPath + "\" " + string.Join(" ", CabinetNames.Select(x => "\"" + Path.Combine(strStaging, x) + "\"")))
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                using (Process Gcab = Process.Start(Start))
                {
                    string strErrors = Gcab.StandardError.ReadToEnd();
                    Gcab.WaitForExit();
                    if (Gcab.ExitCode != 0)
                        throw new ArchiveException("Packing '" + m_strPath + "' failed: " + strErrors);
                }
            }
            finally
            {
                Directory.Delete(strStaging, true);
            }
        }
    }
}
