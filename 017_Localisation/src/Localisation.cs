/*
 * Defines a five-level object tree for XML serialization: a Localisation holds Regions, each
 * Region holds Tools, each Tool a Dictionary of Pages, and each Page holds Phrases that pair a
 * semantic key with a translation. Each property only wraps a private field, so every list is null
 * until it is assigned or filled by deserialization.
 */
namespace Localisation
{
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Without an XmlRoot attribute, XmlSerializer names the root element after the class,
    /// Localisation, and writes Regions as a wrapper element with one Region child per entry.
    /// </summary>
    public class Localisation {
        
        private List<Region> _regions;

        public List<Region> Regions
        {
            get
            {
                return this._regions;
            }
            set
            {
                this._regions = value;
            }
        }
    }

    public class Region {
        
        private string _name;

        private List<Tool> _tools;

        /// <summary>
        /// Serialized as an attribute instead of a child element; a null name is left out of the
        /// output.
        /// </summary>
        [XmlAttribute("name")]
        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }

        public List<Tool> Tools
        {
            get
            {
                return this._tools;
            }
            set
            {
                this._tools = value;
            }
        }
    }
    
    public class Tool {

        private string _name;

        private List<Page> _dictionary;

        /// <summary>
        /// The name the lookups query as Tool[@name].
        /// </summary>
        [XmlAttribute("name")]
        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }
        
        /// <summary>
        /// The property name, not the type, names the wrapper, so the XML reads Dictionary with
        /// Page children.
        /// </summary>
        public List<Page> Dictionary {
            get {
                return this._dictionary;
            }
            set {
                this._dictionary = value;
            }
        }
    }

    public class Page {
        
        private string _name;
        
        private List<Phrase> _phrases;

        [XmlAttribute("name")]
        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }

        public List<Phrase> Phrases
        {
            get
            {
                return this._phrases;
            }
            set
            {
                this._phrases = value;
            }
        }
    }
    
    public class Phrase {
        
        private string _semantic;
        
        private string _translation;

        [XmlAttribute("semantic")]
        public string Semantic {
            get {
                return this._semantic;
            }
            set {
                this._semantic = value;
            }
        }
        
        /// <summary>
        /// Carries no attribute, so it serializes as a child element holding the translated text,
        /// beside the semantic attribute.
        /// </summary>
        public string Translation {
            get {
                return this._translation;
            }
            set {
                this._translation = value;
            }
        }
    }
}
