// Stand-in for the maker's framework (ZENVAREL): storage places, project packages and their catalogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using ZENVAREL.Factory;
using ZENVAREL.Services;

namespace ZENVAREL.Factory
{
    /// <summary>
    /// The id under which a type's instances are recreated from a store.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CreationIdAttribute : Attribute
    {
        public CreationIdAttribute(string strId)
        {
            Id = strId;
        }

        public string Id { get; }

        public static CreationIdAttribute Find(Type Target)
        {
            return (CreationIdAttribute)GetCustomAttribute(Target, typeof(CreationIdAttribute), false);
        }
    }
}

namespace ZENVAREL.Persistence
{
    public static class Storage
    {
        static string Id => AppServices.Id ?? throw new InvalidOperationException("AppServices.SetId hasn't been called.");

        /// <summary>
        /// The application's key under the current user's software key. Read-only, it is null when
        /// the key doesn't exist yet.
        /// </summary>
        public static RegistryKey UserAppDataRegistry(bool bReadOnly)
        {
            string strKey = @"Software\" + Id;
            return bReadOnly ? Registry.CurrentUser.OpenSubKey(strKey) : Registry.CurrentUser.CreateSubKey(strKey);
        }

        /// <summary>
        /// The application's folder in the user's local application data, created if needed.
        /// </summary>
        public static string UserLocalAppDataPath()
        {
            string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Id);
            Directory.CreateDirectory(strPath);
            return strPath;
        }
    }

    public enum PersistentScope
    {
        User,
        Application
    }

    public class PackageSettings
    {
        public bool UseSettingsGhost { get; set; }

        public string GhostPath { get; set; }
    }

    public class CatalogEntry
    {
        public CatalogEntry(string strId, Type EntryType, string strName)
            : this(strId, CreationIdAttribute.Find(EntryType)?.Id ?? throw new ArgumentException(EntryType.Name + " has no creation id"), strName)
        {
        }

        public CatalogEntry(string strId, string strCreationId, string strName)
        {
            Id = strId;
            CreationId = strCreationId;
            Name = strName;
        }

        public static string CreateNewInstanceId()
        {
            return Guid.NewGuid().ToString("N");
        }

        public string Id { get; }

        public string CreationId { get; }

        public string Name { get; }

        public PersistentScope Scope { get; internal set; }

        /// <summary>
        /// The XML the entry's item saved.
        /// </summary>
        public string Data { get; internal set; }
    }

    public class Catalog
    {
        readonly List<CatalogEntry> m_Entries = new List<CatalogEntry>();

        public IReadOnlyList<CatalogEntry> Entries => m_Entries;

        /// <summary>
        /// Stores what Save writes under the entry, replacing an entry with the same id.
        /// </summary>
        public void AddOrUpdate(CatalogEntry Entry, PersistentScope Scope, Action<XmlWriter> Save)
        {
            var Data = new StringBuilder();
            using (XmlWriter Writer = XmlWriter.Create(Data, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
            {
                Save(Writer);
            }
            Entry.Scope = Scope;
            Entry.Data = Data.ToString();

            int nIndex = m_Entries.FindIndex(x => x.Id == Entry.Id);
            if (nIndex >= 0)
                m_Entries[nIndex] = Entry;
            else
                m_Entries.Add(Entry);
        }

        public IEnumerable<CatalogEntry> FindEntriesOfType(string strCreationId)
        {
            return m_Entries.Where(x => x.CreationId == strCreationId);
        }

        internal void Write(XmlWriter Writer, string strElement)
        {
            Writer.WriteStartElement(strElement);
            foreach (CatalogEntry Entry in m_Entries)
            {
                Writer.WriteStartElement("entry");
                Writer.WriteAttributeString("id", Entry.Id);
                Writer.WriteAttributeString("creation-id", Entry.CreationId);
                if (Entry.Name != null)
                    Writer.WriteAttributeString("name", Entry.Name);
                Writer.WriteAttributeString("scope", Entry.Scope.ToString());
                Writer.WriteRaw(Entry.Data ?? string.Empty);
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
        }

        internal void Read(XmlElement Element)
        {
            m_Entries.Clear();
            if (Element == null)
                return;

            foreach (XmlElement EntryElement in Element.SelectNodes("entry"))
            {
                var Entry = new CatalogEntry(EntryElement.GetAttribute("id"), EntryElement.GetAttribute("creation-id"), EntryElement.GetAttributeNode("name")?.Value)
                {
                    Scope = (PersistentScope)Enum.Parse(typeof(PersistentScope), EntryElement.GetAttribute("scope")),
                    Data = EntryElement.InnerXml
                };
                m_Entries.Add(Entry);
            }
        }
    }

    /// <summary>
    /// A project file: a zip package with a part each for the visualizer catalog, the data store
    /// catalog, the package settings, the policy and each signature. A file that isn't a zip may be
    /// read as a plain XML project holding the two catalogs; it is written as a package at Commit.
    /// </summary>
    public sealed class ProjectPackage : IDisposable
    {
        const string VisualizersPart = "/visualizers.xml";
        const string DataStorePart = "/data-store.xml";
        const string SettingsPart = "/settings.xml";
        const string PolicyPart = "/policy.xml";
        const string SignaturePartPrefix = "/signatures/";

        readonly Catalog m_Visualizers = new Catalog();
        readonly Catalog m_DataStore = new Catalog();
        readonly Dictionary<string, byte[]> m_Signatures = new Dictionary<string, byte[]>();
        readonly string m_strPath;
        readonly FileAccess m_Access;
        // Held open for the package's life, unless it was read into memory.
        Stream m_File;
        PackageSettings m_Settings;

        internal string PolicyXml { get; set; }

        ProjectPackage(string strPath, FileAccess Access)
        {
            m_strPath = strPath;
            m_Access = Access;
        }

        public static ProjectPackage Open(string strPath, FileMode Mode, FileAccess Access, bool useMemoryStreams, bool fallbackToPlainFile)
        {
            var Package = new ProjectPackage(strPath, Access);
            Stream File = new FileStream(strPath, Mode, Access, Access == FileAccess.Read ? FileShare.Read : FileShare.None);
            try
            {
                if (useMemoryStreams)
                {
                    var Memory = new MemoryStream();
                    File.CopyTo(Memory);
                    File.Dispose();
                    File = Memory;
                    Memory.Position = 0;
                }
                else
                {
                    Package.m_File = File;
                }
                Package.Load(File, fallbackToPlainFile);
                return Package;
            }
            catch
            {
                File.Dispose();
                throw;
            }
        }

        public Catalog GetVisualizersCatalog()
        {
            return m_Visualizers;
        }

        public Catalog GetDataStoreCatalog()
        {
            return m_DataStore;
        }

        public void Set(PackageSettings Settings)
        {
            m_Settings = Settings;
        }

        /// <summary>
        /// Signs every part but the signatures with the certificate's private key (RSA, SHA-256) and
        /// stores the signature with the certificate under strId.
        /// </summary>
        public void Sign(X509Certificate2 Certificate, string strId)
        {
            byte[] Signature;
            using (RSA Key = Certificate.GetRSAPrivateKey() ?? throw new CryptographicException("The certificate has no RSA private key."))
            {
                Signature = Key.SignData(GetSignedContent(WriteContentParts()), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }

            m_Signatures[strId] = WriteXml(Writer =>
            {
                Writer.WriteStartElement("signature");
                Writer.WriteAttributeString("id", strId);
                Writer.WriteElementString("certificate", Convert.ToBase64String(Certificate.RawData));
                Writer.WriteElementString("value", Convert.ToBase64String(Signature));
                Writer.WriteEndElement();
            });
        }

        /// <summary>
        /// Writes the package to its file. Signatures that no longer match the content are dropped.
        /// </summary>
        public void Commit()
        {
            if (m_Access == FileAccess.Read)
                throw new InvalidOperationException("The package is open read-only.");

            Dictionary<string, byte[]> Parts = WriteContentParts();
            foreach (var Signature in m_Signatures.ToList())
            {
                if (!IsSignatureValid(Signature.Value, Parts))
                    m_Signatures.Remove(Signature.Key);
                else
                    Parts.Add(SignaturePartPrefix + Uri.EscapeDataString(Signature.Key) + ".xml", Signature.Value);
            }

            var Memory = new MemoryStream();
            using (Package Zip = System.IO.Packaging.Package.Open(Memory, FileMode.Create, FileAccess.ReadWrite))
            {
                foreach (var Part in Parts)
                {
                    PackagePart ZipPart = Zip.CreatePart(new Uri(Part.Key, UriKind.Relative), "text/xml", CompressionOption.Normal);
                    using (Stream PartStream = ZipPart.GetStream())
                    {
                        PartStream.Write(Part.Value, 0, Part.Value.Length);
                    }
                }
            }

            if (m_File != null)
            {
                m_File.SetLength(0);
                m_File.Position = 0;
                m_File.Write(Memory.ToArray(), 0, (int)Memory.Length);
                m_File.Flush();
            }
            else
            {
                File.WriteAllBytes(m_strPath, Memory.ToArray());
            }
        }

        public void Dispose()
        {
            m_File?.Dispose();
            m_File = null;
        }

        void Load(Stream Input, bool bFallbackToPlainFile)
        {
            if (Input.Length == 0)
                return;

            int nFirst = Input.ReadByte(), nSecond = Input.ReadByte();
            Input.Position = 0;
            if (nFirst == 'P' && nSecond == 'K')
            {
                LoadPackage(Input);
            }
            else if (bFallbackToPlainFile)
            {
                var Document = new XmlDocument { XmlResolver = null };
                Document.Load(Input);
                m_Visualizers.Read(Document.DocumentElement["visualizers"]);
                m_DataStore.Read(Document.DocumentElement["data-store"]);
            }
            else
            {
                throw new InvalidDataException("'" + m_strPath + "' isn't a project package.");
            }
        }

        void LoadPackage(Stream Input)
        {
            var Parts = new Dictionary<string, byte[]>();
            // Reading a package from a stream Packaging doesn't own needs a stream it may seek in.
            var Copy = new MemoryStream();
            Input.CopyTo(Copy);
            Input.Position = 0;
            using (Package Zip = System.IO.Packaging.Package.Open(Copy, FileMode.Open, FileAccess.Read))
            {
                foreach (PackagePart Part in Zip.GetParts())
                {
                    using (Stream PartStream = Part.GetStream())
                    using (var Bytes = new MemoryStream())
                    {
                        PartStream.CopyTo(Bytes);
                        Parts[Part.Uri.OriginalString] = Bytes.ToArray();
                    }
                }
            }

            var Content = Parts.Where(x => !x.Key.StartsWith(SignaturePartPrefix)).ToDictionary(x => x.Key, x => x.Value);
            foreach (var Part in Parts.Where(x => x.Key.StartsWith(SignaturePartPrefix)))
            {
                if (!IsSignatureValid(Part.Value, Content))
                    throw new InvalidDataException("A signature in '" + m_strPath + "' doesn't match its content.");
                m_Signatures[ReadXml(Part.Value).GetAttribute("id")] = Part.Value;
            }

            m_Visualizers.Read(Parts.TryGetValue(VisualizersPart, out byte[] Visualizers) ? ReadXml(Visualizers) : null);
            m_DataStore.Read(Parts.TryGetValue(DataStorePart, out byte[] DataStore) ? ReadXml(DataStore) : null);
            if (Parts.TryGetValue(SettingsPart, out byte[] SettingsXml))
            {
                XmlElement Settings = ReadXml(SettingsXml);
                m_Settings = new PackageSettings
                {
                    UseSettingsGhost = XmlConvert.ToBoolean(Settings.GetAttribute("use-settings-ghost")),
                    GhostPath = Settings.GetAttribute("ghost-path")
                };
            }
            if (Parts.TryGetValue(PolicyPart, out byte[] Policy))
                PolicyXml = Encoding.UTF8.GetString(Policy);
        }

        Dictionary<string, byte[]> WriteContentParts()
        {
            var Parts = new Dictionary<string, byte[]>
            {
                [VisualizersPart] = WriteXml(Writer => m_Visualizers.Write(Writer, "visualizers")),
                [DataStorePart] = WriteXml(Writer => m_DataStore.Write(Writer, "data-store"))
            };
            if (m_Settings != null)
            {
                Parts[SettingsPart] = WriteXml(Writer =>
                {
                    Writer.WriteStartElement("settings");
                    Writer.WriteAttributeString("use-settings-ghost", XmlConvert.ToString(m_Settings.UseSettingsGhost));
                    Writer.WriteAttributeString("ghost-path", m_Settings.GhostPath ?? string.Empty);
                    Writer.WriteEndElement();
                });
            }
            if (PolicyXml != null)
                Parts[PolicyPart] = Encoding.UTF8.GetBytes(PolicyXml);
            return Parts;
        }

        /// <summary>
        /// What a signature covers: each part's name and content, in the order of the names.
        /// </summary>
        static byte[] GetSignedContent(Dictionary<string, byte[]> Parts)
        {
            var Content = new MemoryStream();
            foreach (var Part in Parts.OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                byte[] Name = Encoding.UTF8.GetBytes(Part.Key + "\n");
                Content.Write(Name, 0, Name.Length);
                Content.Write(Part.Value, 0, Part.Value.Length);
            }
            return Content.ToArray();
        }

        static bool IsSignatureValid(byte[] SignatureXml, Dictionary<string, byte[]> Content)
        {
            XmlElement Signature = ReadXml(SignatureXml);
            var Certificate = new X509Certificate2(Convert.FromBase64String(Signature["certificate"].InnerText));
            using (RSA Key = Certificate.GetRSAPublicKey())
            {
                return Key.VerifyData(GetSignedContent(Content), Convert.FromBase64String(Signature["value"].InnerText), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        static byte[] WriteXml(Action<XmlWriter> Write)
        {
            var Output = new MemoryStream();
            using (XmlWriter Writer = XmlWriter.Create(Output, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                Write(Writer);
            }
            return Output.ToArray();
        }

        static XmlElement ReadXml(byte[] Xml)
        {
            var Document = new XmlDocument { XmlResolver = null };
            Document.Load(new MemoryStream(Xml));
            return Document.DocumentElement;
        }
    }
}
