/*
 * Writes licence XML files for the tests, each under a new random name in the given folder, with
 * dates, a change flag, an installer tag and an embedded certificate. Each certificate comes from
 * two openssl runs in a temporary folder. The certificate for the standard password is made once
 * per test run and reused; any other password gets a new certificate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Builder.Tests
{
    /// <summary>
    /// Writes developer licences for the tests, with a signing certificate made by openssl.
    /// </summary>
    static class TestLicense
    {
        /// <summary>
        /// The password the program opens licences with.
        /// </summary>
        public const string Password = "<license-password>";
        public const string Subject = "CN=Test Developer";
        /// <summary>
        /// Lazy puts off the openssl work until a licence first needs it, then shares the result
        /// with every licence that uses Password.
        /// </summary>
        static readonly Lazy<string> s_Certificate = new Lazy<string>(() => MakeCertificate(Password));

        /// <summary>
        /// With no arguments, the licence has no end date, maintenance ends 30 days from now and
        /// changes are allowed. license-expires is written only when a date is given, and the tests
        /// then expect the expiry box to read Never.
        /// </summary>
        public static string Create(string strFolder, DateTime? LicenseExpires = null, DateTime? MaintenanceExpires = null, bool bAllowChanges = true, string strTag = "builder-standard", string strPassword = Password)
        {
            string strPath = Path.Combine(strFolder, Guid.NewGuid().ToString("N") + ".x8lic");
            using (XmlWriter Writer = XmlWriter.Create(strPath))
            {
                Writer.WriteStartElement("builder-license");
                Writer.WriteAttributeString("id", "TEST-1");
                Writer.WriteAttributeString("company", "Acme Tools");
                Writer.WriteAttributeString("maintenance-expires", XmlConvert.ToString(MaintenanceExpires ?? DateTime.UtcNow.AddDays(30), XmlDateTimeSerializationMode.Utc));
                if (LicenseExpires.HasValue)
                    Writer.WriteAttributeString("license-expires", XmlConvert.ToString(LicenseExpires.Value, XmlDateTimeSerializationMode.Utc));
                Writer.WriteAttributeString("allow-changes", XmlConvert.ToString(bAllowChanges));
                // Any other password gets its own certificate, which the program's password can't
                // open; this is how the wrong-password licence is built.
                Writer.WriteElementString("certificate", strPassword == Password ? s_Certificate.Value : MakeCertificate(strPassword));
                Writer.WriteStartElement("installer");
                Writer.WriteAttributeString("tag", strTag);
                Writer.WriteAttributeString("filename", "Installer.msi");
                Writer.WriteAttributeString("description", "Standard installer");
                Writer.WriteEndElement();
                Writer.WriteEndElement();
            }
            return strPath;
        }

        /// <summary>
        /// The base64 PKCS#12 of a new self-signed certificate with its private key, in a form Mono
        /// can import.
        /// </summary>
        static string MakeCertificate(string strPassword)
        {
            // Each call uses a new folder, and finally deletes it with the key even when openssl
            // fails.
            string strFolder = Path.Combine(Path.GetTempPath(), "cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            try
            {
                // The -subj value is the subject with a leading slash; this subject has no comma,
                // so Replace leaves it as it is. -nodes leaves the key unencrypted inside the
                // temporary folder.
                OpenSsl(strFolder, "req -x509 -newkey rsa:2048 -nodes -days 30 -subj \"/" + Subject.Replace(", ", "/") + "\" -keyout key.pem -out cert.pem");
                File.WriteAllText(Path.Combine(strFolder, "password"), strPassword);
                // The password is passed to openssl through a file rather than on the command
                // line, and the SHA1 and 3DES options choose the PKCS#12 encryption the summary
                // says Mono can import.
                OpenSsl(strFolder, "pkcs12 -export -in cert.pem -inkey key.pem -out cert.p12 -passout file:password -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
                return Convert.ToBase64String(File.ReadAllBytes(Path.Combine(strFolder, "cert.p12")));
            }
            finally
            {
                Directory.Delete(strFolder, true);
            }
        }

        static void OpenSsl(string strFolder, string strArguments)
        {
            // Standard error is read to its end before WaitForExit, so that a full pipe can't
            // stall openssl. A nonzero exit code throws with the command and its messages.
            var Start = new ProcessStartInfo("openssl", strArguments) { WorkingDirectory = strFolder, UseShellExecute = false, RedirectStandardError = true };
            using (Process OpenSsl = Process.Start(Start))
            {
                string strErrors = OpenSsl.StandardError.ReadToEnd();
                OpenSsl.WaitForExit();
                if (OpenSsl.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + strArguments + ": " + strErrors);
            }
        }
    }
}
