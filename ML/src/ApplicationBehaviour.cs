using System;
using System.Xml;
using ZENVAREL.Factory;

namespace ML
{
    /// <summary>
    /// How a published project presents itself: its title and the product version it shipped in.
    /// </summary>
    [CreationId("ML.ApplicationBehaviour")]
    public class ApplicationBehaviour
    {
        public string Title { get; set; }

        public Version Version { get; set; }

        public void Save(XmlWriter Writer)
        {
            Writer.WriteElementString("title", Title ?? string.Empty);
            Writer.WriteElementString("version", Version?.ToString() ?? string.Empty);
        }
    }
}
