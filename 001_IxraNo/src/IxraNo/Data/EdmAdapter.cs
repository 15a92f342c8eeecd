/*
 * Reads an Entity Framework EDMX file and writes its conceptual, storage and mapping schemas out
 * as separate CSDL, SSDL and MSL files beside it. It loads those three files into a
 * MetadataWorkspace and wraps each conceptual entity type in an EdmAdapter. The workspace and the
 * storage schema namespace are kept in static properties, which Extensions.Relationship reads.
 * LoadEntities must therefore run before any adapter's Properties is read, and a second call
 * replaces that shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IxraNo.Data
{
    public class EdmAdapter : IEntity
    {
        private IEnumerable<Property> relationshipProperties;

        protected System.Data.Entity.Core.Metadata.Edm.EntityType Entity { get; set; }

        public static IEnumerable<IEntity> LoadEntities(string edmxFileName)
        {
            // Only the extension changes, so "Model.edmx" yields "Model.csdl", "Model.ssdl" and
            // "Model.msl" in the same folder, overwriting files of those names.
            string csdlFilename = Path.ChangeExtension(edmxFileName, "csdl");
            string ssdlFilename = Path.ChangeExtension(edmxFileName, "ssdl");
            string mslFilename = Path.ChangeExtension(edmxFileName, "msl");

            var edmxMetadata = System.Xml.Linq.XDocument.Load(edmxFileName);

            // The storage schema's Namespace attribute is kept so association names can later be
            // qualified in the storage space.
            StorageNamespace = WriteSsdlContent(edmxMetadata, ssdlFilename);
            WriteCsdlContent(edmxMetadata, csdlFilename);
            WriteMslContent(edmxMetadata, mslFilename);

            // The workspace is loaded from the three files just written, with no assemblies
            // supplied.
            Workspace = new System.Data.Entity.Core.Metadata.Edm.MetadataWorkspace(new[] { csdlFilename, ssdlFilename, mslFilename }, Enumerable.Empty<System.Reflection.Assembly>());

            // The query is lazy, so every enumeration creates fresh adapters over the same
            // workspace.
            return Workspace.GetItems<System.Data.Entity.Core.Metadata.Edm.EntityType>(System.Data.Entity.Core.Metadata.Edm.DataSpace.CSpace).Select(entity => new EdmAdapter(entity));
        }

        private static void WriteCsdlContent(System.Xml.Linq.XDocument edmxMetadata, string csdlFilename)
        {
            System.Xml.Linq.XNamespace edmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";
            System.Xml.Linq.XNamespace edmNamespace = "http://schemas.microsoft.com/ado/2006/04/edm";

            // UTF-8, the encoding an XML file without a declaration is read back in.
            using (var writer = new System.Xml.XmlTextWriter(csdlFilename, System.Text.Encoding.UTF8))
            {
                // Element returns null for a missing node, so an EDMX without this path fails with
                // NullReferenceException.
                edmxMetadata.Element(edmxNamespace + "Edmx")
                    .Element(edmxNamespace + "Runtime")
                    .Element(edmxNamespace + "ConceptualModels")
                    .Element(edmNamespace + "Schema")
                    .WriteTo(writer);
            }
        }

        private static string WriteSsdlContent(System.Xml.Linq.XDocument edmxMetadata, string ssdlFilename)
        {
            System.Xml.Linq.XNamespace edmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";
            System.Xml.Linq.XNamespace ssdlNamespace = "http://schemas.microsoft.com/ado/2006/04/edm/ssdl";


            System.Xml.Linq.XElement schema = edmxMetadata.Element(edmxNamespace + "Edmx")
                .Element(edmxNamespace + "Runtime")
                .Element(edmxNamespace + "StorageModels")
                .Element(ssdlNamespace + "Schema");
                
            using (var writer = new System.Xml.XmlTextWriter(ssdlFilename, System.Text.Encoding.UTF8))
            {
                schema.WriteTo(writer);
            }

            // A storage Schema without a Namespace attribute fails here after the file has already
            // been written.
            return schema.Attribute("Namespace").Value;
        }

        private static void WriteMslContent(System.Xml.Linq.XDocument edmxMetadata, string mslFilename)
        {
            System.Xml.Linq.XNamespace edmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";
            System.Xml.Linq.XNamespace mslNamespace = "urn:schemas-microsoft-com:windows:storage:mapping:CS";

            using (var writer = new System.Xml.XmlTextWriter(mslFilename, System.Text.Encoding.UTF8))
            {
                edmxMetadata.Element(edmxNamespace + "Edmx")
                    .Element(edmxNamespace + "Runtime")
                    .Element(edmxNamespace + "Mappings")
                    .Element(mslNamespace + "Mapping")
                    .WriteTo(writer);
            }
        }

        public static System.Data.Entity.Core.Metadata.Edm.MetadataWorkspace Workspace { get; private set; }
        
        internal static string StorageNamespace { get; private set; }

        protected EdmAdapter(System.Data.Entity.Core.Metadata.Edm.EntityType entity)
        {
            Entity = entity;
        }

        public string Name
        {
            get { return Entity.Name; }
        }

        protected IEnumerable<Property> RelationshipProperties
        {
            get
            {
                // Computed on first access and cached for this instance.
                if (relationshipProperties == null)
                    relationshipProperties = Entity.Relationships();
                return relationshipProperties;
            }
        }

        public IList<Property> Properties
        {
            // Scalar properties pass their name as both arguments. Union drops repeats according
            // to Property's equality and keeps first-seen order. A new list is built on every
            // read.
            get { return Entity.Properties.Select(property => new Property(property.Name, property.Name)).Union(RelationshipProperties).ToList(); }
        }
    }
}
