// Stand-in for SQL Server Compact 4.0: hands the work to SQLite (System.Data.SQLite.EF6).
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// The SQLite provider manifest plus the SQL CE store types that code first may name
    /// ([Column(TypeName = "ntext")]): ntext and image. Everything else is asked of SQLite's.
    /// </summary>
    internal sealed class SqlCeProviderManifest : DbXmlEnabledProviderManifest
    {
        private const string ManifestResource = "System.Data.SQLite.SQLiteProviderServices.ProviderManifest.xml";

        public SqlCeProviderManifest(DbProviderManifest sqlite)
            : base(CreateXml())
        {
            SQLite = sqlite;
        }

        /// <summary>SQLite's own manifest, which its SQL generator needs.</summary>
        public DbProviderManifest SQLite { get; private set; }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            switch (storeType.EdmType.Name.ToLowerInvariant())
            {
                case "ntext":
                    return TypeUsage.CreateStringTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.String), true, false);
                case "image":
                    return TypeUsage.CreateBinaryTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Binary), false);
                default:
                    return SQLite.GetEdmType(storeType);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            // Same store type, but this manifest's instance of it.
            TypeUsage sqliteType = SQLite.GetStoreType(edmType);
            PrimitiveType storeType = GetStoreTypes().Single(t => t.Name == sqliteType.EdmType.Name);
            return TypeUsage.Create(storeType, sqliteType.Facets);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            return SQLite.GetInformation(informationType);
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            return SQLite.SupportsEscapingLikeArgument(out escapeCharacter);
        }

        public override string EscapeLikeArgument(string argument)
        {
            return SQLite.EscapeLikeArgument(argument);
        }

        private static XmlReader CreateXml()
        {
            XDocument manifest;
            using (Stream stream = typeof(System.Data.SQLite.EF6.SQLiteProviderFactory).Assembly.GetManifestResourceStream(ManifestResource))
            {
                manifest = XDocument.Load(stream);
            }
            XNamespace ns = manifest.Root.Name.Namespace;
            XElement types = manifest.Root.Element(ns + "Types");
            types.Add(
                new XElement(ns + "Type", new XAttribute("Name", "ntext"), new XAttribute("PrimitiveTypeKind", "String"),
                    new XElement(ns + "FacetDescriptions",
                        new XElement(ns + "MaxLength", new XAttribute("DefaultValue", "1073741823"), new XAttribute("Constant", "true")),
                        new XElement(ns + "Unicode", new XAttribute("DefaultValue", "true"), new XAttribute("Constant", "true")),
                        new XElement(ns + "FixedLength", new XAttribute("DefaultValue", "false"), new XAttribute("Constant", "true")))),
                new XElement(ns + "Type", new XAttribute("Name", "image"), new XAttribute("PrimitiveTypeKind", "Binary"),
                    new XElement(ns + "FacetDescriptions",
                        new XElement(ns + "MaxLength", new XAttribute("DefaultValue", "1073741823"), new XAttribute("Constant", "true")),
                        new XElement(ns + "FixedLength", new XAttribute("DefaultValue", "false"), new XAttribute("Constant", "true")))));
            return XmlReader.Create(new StringReader(manifest.ToString()));
        }
    }
}
