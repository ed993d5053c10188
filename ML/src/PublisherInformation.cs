/*
 * Holds who published a project and writes it as three XML elements, with null values written as
 * empty strings.
 */
using System.Xml;
using ZENVAREL.Factory;

namespace ML
{
    /// <summary>
    /// Who published a project, stored in the project's data store.
    /// </summary>
    [CreationId("ML.PublisherInformation")]
    public class PublisherInformation
    {
        public string Name { get; set; }

        public string ContactEmail { get; set; }

        public string Website { get; set; }

        /// <summary>
        /// Writes only child elements, so the caller must open and close the enclosing element.
        /// </summary>
        public void Save(XmlWriter Writer)
        {
            Writer.WriteElementString("name", Name ?? string.Empty);
            Writer.WriteElementString("contact-email", ContactEmail ?? string.Empty);
            Writer.WriteElementString("website", Website ?? string.Empty);
        }
    }
}
