// Stand-in for the maker's framework (ZENVAREL): project policies, checked against the policy schema.
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using ZENVAREL.Persistence;

namespace ZENVAREL.Policy
{
    public static class PolicyManager
    {
        /// <summary>
        /// Validates a policy file against the policy schema, reporting each error and warning with
        /// its line and position. True when there were no errors.
        /// </summary>
        public static bool CheckPolicyFileIsValid(string strPath, Action<XmlSeverityType, int, int, string> Report)
        {
            bool bValid = true;
            var Settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, DtdProcessing = DtdProcessing.Prohibit };
            Settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            using (Stream Schema = typeof(PolicyManager).Assembly.GetManifestResourceStream("ZENVAREL.Policy.PolicySchema.xsd"))
            {
                Settings.Schemas.Add(null, XmlReader.Create(Schema));
            }
            Settings.ValidationEventHandler += (sender, e) =>
            {
                bValid &= e.Severity != XmlSeverityType.Error;
                Report(e.Severity, e.Exception?.LineNumber ?? 0, e.Exception?.LinePosition ?? 0, e.Message);
            };

            try
            {
                using (XmlReader Reader = XmlReader.Create(strPath, Settings))
                {
                    while (Reader.Read())
                    {
                    }
                }
            }
            catch (XmlException Error)
            {
                Report(XmlSeverityType.Error, Error.LineNumber, Error.LinePosition, Error.Message);
                bValid = false;
            }
            return bValid;
        }

        /// <summary>
        /// Stores the policy file in the package.
        /// </summary>
        public static void SetPolicyFile(ProjectPackage Package, string strPath)
        {
            Package.PolicyXml = File.ReadAllText(strPath);
        }
    }
}
