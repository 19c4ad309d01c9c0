/*
 * Reads the editor annotations attached to a schema complex type and keeps them as name lists and
 * lookup tables that other code queries by element name. The constructor does all the work in one
 * pass over the annotation nodes. It matches each node by name and records its "element" attribute
 * (for metadata, its "category" attribute), skipping nodes that lack the required attributes.
 * After construction the lookups are plain membership tests. The exposed collections are the
 * internal ones themselves, so caller edits change later results.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Internal;

namespace Home.Object
{
    /// <summary>
    /// The ObjectAnnotations walks over the annotation nodes provided as part of
    /// schema and stores them in a form that's accessible at runtime.
    /// </summary>
    public partial class ObjectAnnotations
    {
        public ObjectAnnotations(DomComplexType type)
        {
            m_type                      = type;
            m_localised                 = new List<string>();
            m_enumerations              = new Dictionary<string,string[]>();
            m_propertyDetails           = new Dictionary<string, PropertyDetails>();
            m_filenames                 = new List<string>();
            m_metadata                  = new List<string>();
            m_resources                 = new List<string>();
            m_odcData                   = new List<string>();
            m_excludeFromCatalogue      = new List<string>();
            m_removeEmpty               = new List<string>();

            // Node names differ between branches, so each annotation lands in at most one
            // collection; lists keep duplicates and order of appearance.
            foreach(System.Xml.XmlNode node in ((DomAnnotated)type).Annotation)
            {
                if(node.Name == "objecteditor.localised" && node.Attributes["element"] != null)
                {
                    m_localised.Add( node.Attributes["element"].Value );
                }
                // Values are comma-separated with empty parts dropped, e.g. "a,,b" gives
                // ["a","b"]; Dictionary.Add throws if the same element is declared twice, which
                // aborts construction.
                if(node.Name == "objecteditor.enum" && node.Attributes["element"] != null && node.Attributes["values"] != null)
                {
                    string[] enumerations = node.Attributes["values"].Value.Split(new string[]{ "," }, StringSplitOptions.RemoveEmptyEntries);

                    m_enumerations.Add( node.Attributes["element"].Value, enumerations );
                }
                if(node.Name == "objecteditor.path" && node.Attributes["element"] != null)
                {
                    m_filenames.Add( node.Attributes["element"].Value );
                }
                if(node.Name == "objecteditor.metadata" && node.Attributes["category"] != null)
                {
                    m_metadata.Add( node.Attributes["category"].Value );
                }            
                // Only the first property annotation for an element is kept, because the
                // ContainsKey check ignores later ones; an absent category is stored as null.
                if(node.Name == "objecteditor.property" && node.Attributes["element"] != null && m_propertyDetails.ContainsKey(node.Attributes["element"].Value) == false)
                {
                    string category = null;
                    if ( node.Attributes[ "category" ] != null )
                    {
                        category = node.Attributes[ "category" ].Value;
                    }
                    m_propertyDetails.Add( node.Attributes[ "element" ].Value, new PropertyDetails( category ) );
                }
                if(node.Name == "objecteditor.resource" && node.Attributes["element"] != null)
                {
                    m_resources.Add( node.Attributes["element"].Value );
                }
                if(node.Name == "home.objed.remove_empty" && node.Attributes["element"] != null)
                {
                    m_removeEmpty.Add( node.Attributes["element"].Value );
                }
                // Exclusion applies only when the file attribute is exactly "catalogue"; other
                // file values are ignored.
                if(node.Name == "home.objed.exclude" && node.Attributes["element"] != null && node.Attributes["file"] != null && node.Attributes["file"].Value == "catalogue")
                {
                    m_excludeFromCatalogue.Add( node.Attributes["element"].Value );
                }
                if ( node.Name == "home.objed.odcdata" && node.Attributes[ "element" ] != null )
                {
                    m_odcData.Add( node.Attributes[ "element" ].Value );
                }
            }
        }

        public bool IsLocalised( string name )
        {
            return m_localised.Contains( name );
        }

        public bool IsEnumeration( string name )
        {
            return m_enumerations.ContainsKey( name );
        }

        public bool IsFilename( string name )
        {
            return m_filenames.Contains( name );
        }

        public bool IsResource( string name )
        {
            return m_resources.Contains( name );
        }

        public bool RemoveEmpty( string name )
        {
            return m_removeEmpty.Contains( name );
        }

        public bool ExcludeFromCatalogue( string name )
        {
            return m_excludeFromCatalogue.Contains( name );
        }

        /// <summary>
        /// Only the part before " : " is looked up, e.g. "colour : red" checks "colour". Unknown
        /// elements fall back to "Misc", while a known property without a category returns null.
        /// The element must contain text other than the separator, because an empty split leaves no
        /// first part.
        /// </summary>
        public string GetCategory( string element )
        {
            string[] elements = element.Split( new string[] { " : " }, StringSplitOptions.RemoveEmptyEntries );
            if ( m_propertyDetails.ContainsKey( elements[ 0 ] ) )
            {
                return m_propertyDetails[ elements[ 0 ] ].Category;
            }
            return "Misc";
        }
        /// <summary>
        /// Returns the internal dictionary, so changes made by callers alter later IsEnumeration
        /// results.
        /// </summary>
        public Dictionary<string,string[]> Enumerations
        {
            get
            {
                return m_enumerations;
            }
        }
        public List<string> Metadata
        {
            get
            {
                return m_metadata;
            }
        }

        public List<string> Resources
        {
            get
            {
                return m_resources;
            }
        }

        public List<string> OdcData
        {
            get
            {
                return m_odcData;
            }
        }

        /// <summary>
        /// Element names per annotation kind, filled by the constructor and queried with Contains.
        /// </summary>
        private List<string>                    m_localised;
        private List<string>                    m_filenames;
        private List<string>                    m_metadata;
        private List<string>                    m_resources;
        private List<string>                    m_excludeFromCatalogue;
        private List<string>                    m_removeEmpty;
        private List<string>                    m_odcData;
        private Dictionary<string,string[]>     m_enumerations;
        private Dictionary<string,PropertyDetails> m_propertyDetails;
    }

    /// <summary>
    /// Per-element settings from a property annotation, holding just the category, which may be
    /// null.
    /// </summary>
    internal class PropertyDetails
    {
        internal PropertyDetails( string category )
        {
            m_category = category;
        }
        internal string Category
        {
            get
            {
                return m_category;
            }
        }
        private string m_category;
    }
}
