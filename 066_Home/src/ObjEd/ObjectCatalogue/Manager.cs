/*
 * Maintains an object catalogue: an XML collection with one "object" entry per object definition,
 * holding its uuid and its metadata items. The constructor loads the catalogue from the given path
 * or starts an empty one. UpdateObject and Update edit the loaded collection, and Write saves it.
 * CreateEntry builds entries both here and in WriteCatalogueEntry, which writes a single entry
 * file for one object, using annotations from the catalogue-entry schema type to drop some
 * metadata items. UpdateLuaCatalogue separately writes a Lua table from English object names to
 * uuids.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Pridaren.Dom;
using Home.Object.Dom;

namespace Home.Object.ObjectCatalogue
{
    /// <summary>
    /// A class for updating and creating catalogues.
    /// </summary>
    public class Manager
    {
        public Manager(string cataloguePath)
        {
            m_cataloguePath = cataloguePath;
            m_repository = new DomRepository();
            m_annotations = new ObjectAnnotations(DomCatalogueEntry.Type);

            // A file that exists but is not well-formed XML is discarded in favour of a fresh
            // empty catalogue; any other load failure propagates out of the constructor.
            if (System.IO.File.Exists(m_cataloguePath))
            {
                try
                {
                    m_catalogue = m_repository.ReadCollection(new Uri(m_cataloguePath));
                }
                catch (XmlException)
                {
                    Console.Write("Failed to load catalogue, creating a new one.");
                    m_catalogue = new DomCollection( new Uri( m_cataloguePath ), new XmlQualifiedName( "object_catalogue", ms_kObjectCatalogueNamespace ) );
                }
            }
            else
            {
                m_catalogue = new DomCollection( new Uri( m_cataloguePath ), new XmlQualifiedName( "object_catalogue", ms_kObjectCatalogueNamespace ) );
            }
        }

        public void UpdateObject(IObjectDef objdef)
        {
            Uuid uuid = objdef.Uuid;
            ObjectMetadata metadata = objdef.Metadata;

            if ( metadata == null )
            {
                Console.Write( String.Format( "No metadata for object: {0}\n", uuid.ToString() ) );
                return;
            }

            // Entries are matched on their uuid attribute case-insensitively, via ToLower on both
            // sides.
            IList<DomObject> entries = m_catalogue.RootDomObject.GetChildren( "object" );
            DomObject old = null;

            // remove existing entry
            int index = 0;
            // If nothing matches, the loop leaves index equal to entries.Count, so the new entry
            // is appended; otherwise index is the old position. For example, with three entries
            // and a match at 1, the old entry is removed and the new one is inserted at 1, keeping
            // catalogue order.
            for ( index = 0; index < entries.Count; ++index )
            {
                DomObject entry = entries[index];
                if ( ( entry.GetAttribute( "uuid" ) ).ToString().ToLower() == uuid.ToString().ToLower() )
                {
                    // This is the old entry, we'll insert this back in after the update once it has been deleted
                    // and store the index so it can be placed back in the same place
                    old = entry;
                    break;
                }
            }

            if ( old != null )
            {
                // Removal comes before insertion, so the saved index refers to the old entry's
                // slot once it is gone.
                m_catalogue.RootDomObject.RemoveChild( old );
            }

            DomObject newObject = m_catalogue.RootDomObject.CreateChild( "object" );

            CreateEntry(newObject, uuid, metadata);

            m_catalogue.RootDomObject.InsertChild("object", index, newObject);
        }

        public void Update( Uuid[] uuids )
        {
            // Each uuid is handled on its own: a missing object is skipped and a SystemException
            // only prints a warning, so one bad object does not stop the rest.
            foreach ( Uuid uuid in uuids )
            {
                try
                {
                    IObjectDef objdef = ObjectManager.Instance.GetObject( uuid );
                    if ( objdef != null )
                    {
                        UpdateObject( objdef );
                    }
                }
                catch ( SystemException e )
                {
                    Console.Write( String.Format( "Warning: {0} , in Object: {1}\n", e.Message, uuid.ToString() ) );
                }
            }
        }

        /// <summary>
        /// Fills the given DOM object in place and returns it. It sets a uuid attribute, then adds
        /// one child per metadata item, in metadata order, named after the item. Items marked
        /// remove-empty whose value is null or empty are left out, as are items excluded from the
        /// catalogue.
        /// </summary>
        private DomObject CreateEntry( DomObject newObject, Uuid uuid, ObjectMetadata metadata )
        {
            newObject.SetAttribute( "uuid", uuid.ToString() );
            if ( metadata.All.Count > 0 )
            {
                foreach ( ObjectMetadataItem item in metadata.All )
                {
                    if ( m_annotations.RemoveEmpty( item.Name ) == true && ( item.Value == "" || item.Value == null ) )
                    {
                        // Don't add the element. This is a workaround for the fact we can't
                        // remove attributes from a DOM object.
                        continue;
                    }
                    if ( m_annotations.ExcludeFromCatalogue( item.Name ) == true )
                    {
                        // Don't add this element to the catalogue. This is a workaround for data that
                        // needs to be stored in the metadata section but shouldn't be added to the 
                        // catalogue because of the way its used.
                        continue;
                    }

                    // Attributed items also get their attribute name and value set on the child
                    // alongside its text value.
                    if ( item is AttributedObjectMetadataItem )
                    {
                        AttributedObjectMetadataItem attributedItem = (AttributedObjectMetadataItem)item;
                        DomObject child = newObject.CreateChild(attributedItem.Name);
                        child.SetAttribute(attributedItem.AttributeName, attributedItem.AttributeValue);
                        child.Value = attributedItem.Value;
                        newObject.AddChild(attributedItem.Name, child);
                    }
                    else
                    {
                        DomObject child = newObject.CreateChild( item.Name );
                        child.Value = item.Value;
                        newObject.AddChild( item.Name, child );
                    }
                }
            }
            return newObject;
        }

        public void Write()
        {
            m_catalogue.Write( null );
        }

        /// <summary>
        /// Update a catalogue entry for an object def.
        /// </summary>
        public void WriteCatalogueEntry( IObjectDef o )
        {
            Uuid uuid = o.Uuid;
            ObjectMetadata metadata = o.Metadata;

            if ( metadata == null )
            {
                Console.Write( String.Format( "No metadata for object: {0}\n", uuid.ToString() ) );
                return;
            }

            // Resolves the entry filename against the object's URI, giving a separate per-object
            // document with root "object" in the catalogue namespace, filled by the same
            // CreateEntry as the main catalogue.
            Uri uri = new Uri( ObjectManager.Instance.CreateObjectUri( uuid ), ms_kCatalogueEntryFilename );

            DomCollection newCollection = new DomCollection( uri, new XmlQualifiedName( "object", ms_kObjectCatalogueNamespace ) );

            DomObject newObject = newCollection.RootDomObject;

            CreateEntry(newObject, uuid, metadata);
            
            newCollection.Write( null );
        }

        /// <summary>
        /// Needs LuaCataloguePath set first, and overwrites that file with a Lua table objectId
        /// mapping each object's en-GB name to its uuid, e.g. objectId[ "Chair" ] = "&lt;uuid&gt;".
        /// Objects with no Odc or no en-GB data are skipped. When two objects share a name, only
        /// the first uuid in the array is written.
        /// </summary>
        public void UpdateLuaCatalogue( Uuid[] uuids )
        {
            if ( m_luaCataloguePath == null )
            {
                Console.Write( "No lua catalogue path set.\n" );
                return;
            }

            System.IO.TextWriter writer = new System.IO.StreamWriter( m_luaCataloguePath );

            Dictionary<string, bool> added = new Dictionary<string, bool>();

            writer.WriteLine( "objectId = {}" );

            // For each object, add the name for the English language version
            foreach ( Uuid uuid in uuids )
            {
                Odc odc = ObjectManager.GetOdc( uuid );
                if ( odc != null )
                {
                    OdcData odcData = odc.GetLanguageData( "en-GB" );
                    if ( odcData != null )
                    {
                        string name = odcData.Name;                        
                        if(added.ContainsKey( name ) == false )
                        {
                            writer.WriteLine( String.Format( "objectId[ \"{0}\" ] = \"{1}\"", name, uuid.ToString() ) );
                            added[ name ] = true;
                        }
                    }
                }
            }

            writer.Close();
        }
        public string LuaCataloguePath
        {
            get
            {
                return m_luaCataloguePath;
            }
            set
            {
                m_luaCataloguePath = value;
            }
        }

        /// <summary>
        /// XML namespace shared by the main catalogue root and each per-object entry root.
        /// </summary>
        private const string ms_kObjectCatalogueNamespace = "http://home.scedev.net/schema/objectcatalogue";
        private const string ms_kCatalogueEntryFilename   = "catalogueentry.xml";

        /// <summary>
        /// Public view of the per-object entry filename that WriteCatalogueEntry resolves against
        /// each object's URI.
        /// </summary>
        public static string CatalogueEntryFilename
        {
            get
            {
                return ms_kCatalogueEntryFilename;
            }
        }

        private string          m_cataloguePath;
        private string          m_luaCataloguePath;
        /// <summary>
        /// Annotations of the catalogue-entry schema type; CreateEntry consults them for the
        /// remove-empty and exclusion rules.
        /// </summary>
        private ObjectAnnotations     m_annotations;
        private DomCollection   m_catalogue;
        private DomRepository   m_repository;
    }
}
