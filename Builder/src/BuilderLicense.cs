/*
 * Reads a developer licence file once, in the constructor, into read-only values: its identity,
 * dates, change flag, signing certificate with private key, and the installer packages it grants.
 * I/O, XML, format and cryptography failures during loading are rethrown as LicenseFaultException
 * with the cause attached. The expiry properties compare against the current UTC time each time
 * they are read, so a long session sees the licence expire without reloading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Builder.Storage;
using ML;

namespace Builder
{
    /// <summary>
    /// A developer licence (.x8lic): XML with root builder-license (attributes id, company,
    /// maintenance-expires, optional license-expires, allow-changes; dates in UTC), a certificate
    /// element holding the base64 PKCS#12 of the developer's signing certificate, and an installer
    /// element (tag, filename, description) for each installer package the licence grants.
    /// </summary>
    public class BuilderLicense
    {
        public BuilderLicense(string strPath, string strPassword, string strLocalAppDataPath)
        {
            try
            {
                // A null XmlResolver keeps the load from fetching external entities or DTDs that
                // the file refers to.
                var Document = new XmlDocument { XmlResolver = null };
                Document.Load(strPath);
                XmlElement Root = Document.DocumentElement;
                if (Root.Name != "builder-license")
                    throw new LicenseFaultException("'" + strPath + "' isn't a developer license.");

                LicenseId = Root.GetAttribute("id");
                CompanyName = Root.GetAttribute("company");
                // A missing maintenance-expires attribute gives an empty string, which
                // XmlConvert.ToDateTime rejects with FormatException; that is reported below as a
                // load failure.
                MaintenanceExpires = ReadDate(Root.GetAttribute("maintenance-expires"));
                // Only license-expires is optional; without it m_LicenseExpires stays null and the
                // licence counts as never expiring.
                if (Root.HasAttribute("license-expires"))
                    m_LicenseExpires = ReadDate(Root.GetAttribute("license-expires"));
                // XmlConvert.ToBoolean accepts only true, false, 1 or 0 and throws FormatException
                // for anything else, an absent attribute included.
                AllowChanges = XmlConvert.ToBoolean(Root.GetAttribute("allow-changes"));

                XmlElement CertificateElement = Root["certificate"] ?? throw new LicenseFaultException("The license holds no certificate.");
                // The PKCS#12 is decrypted with the caller's password, and a wrong password raises
                // CryptographicException, caught below. Exportable allows the private key to be
                // exported later.
                Certificate = new X509Certificate2(Convert.FromBase64String(CertificateElement.InnerText), strPassword, X509KeyStorageFlags.Exportable);
                if (!Certificate.HasPrivateKey)
                    throw new LicenseFaultException("The license certificate has no private key.");

                // Every installer element becomes a stub rooted at the given local app data
                // folder; a missing attribute becomes an empty string.
                Installers = Root.SelectNodes("installer").Cast<XmlElement>()
                    .Select(x => new InstallerStub(x.GetAttribute("tag"), x.GetAttribute("filename"), x.GetAttribute("description"), strLocalAppDataPath))
                    .ToList();
            }
            catch (Exception Error) when (Error is IOException || Error is UnauthorizedAccessException || Error is XmlException || Error is FormatException || Error is CryptographicException)
            {
                // The original exception is kept as the inner exception. Exception types not
                // listed in the filter pass through unwrapped.
                throw new LicenseFaultException("The license couldn't be loaded: " + Error.Message, Error);
            }
        }

        readonly DateTime? m_LicenseExpires;

        public X509Certificate2 Certificate { get; }

        public string CompanyName { get; }

        public string LicenseId { get; }

        public bool DoesLicenseExpire => m_LicenseExpires.HasValue;

        /// <summary>
        /// With no expiry date this reports DateTime.MaxValue, a point that UtcNow never passes.
        /// </summary>
        public DateTime LicenseExpires => m_LicenseExpires ?? DateTime.MaxValue;

        public bool IsLicenseExpired => DoesLicenseExpire && DateTime.UtcNow > LicenseExpires;

        public DateTime MaintenanceExpires { get; }

        public bool IsMaintenanceExpired => DateTime.UtcNow > MaintenanceExpires;

        public bool AllowChanges { get; }

        public List<InstallerStub> Installers { get; }

        static DateTime ReadDate(string strDate)
        {
            // Utc mode converts the parsed time to UTC: a value written as 02:00 with a +02:00
            // offset becomes 00:00 UTC, which lines up with the DateTime.UtcNow comparisons above.
            return XmlConvert.ToDateTime(strDate, XmlDateTimeSerializationMode.Utc);
        }
    }
}
