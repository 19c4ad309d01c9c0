using System.Xml.Serialization;

namespace AssetPackager
{
    [XmlRoot(ElementName = "Entry")]
    public class ManifestFileEntry
    {
        private string m_Name;
        private Home.Core.Hash.Hash m_Hash;
        private bool m_InBAR;
        private string m_Path;

        /// <summary>Default constructor. Should not be used - only for serialization.</summary>
        public ManifestFileEntry()
        {
            m_Name = string.Empty;
            // Starts with an empty hash so the field is never null before HashString is set during
            // deserialisation.
            m_Hash = new Home.Core.Hash.Hash();
            m_InBAR = false;
        }

        /// <summary>The file name</summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>The file path</summary>
        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        /// <summary>Hash attribute for a ManifestEntry. This is marked XmlIgnore
        /// as it returns a <c>HashLib.Hash</c> class that serialized incorrectly.
        /// To provide the correct value with CRC generations, refer to <c>HashString</c></summary>
        [XmlIgnore]
        internal Home.Core.Hash.Hash HashValue
        {
            get { return m_Hash; }
            set { m_Hash = value; }
        }

        /// <summary>This returnes a string value that results in a correct Hash value to serialize</summary>
        /// <value>checksum string</value>
        [XmlElement("Hash")]
        public string HashString
        {
            get { return m_Hash.ToString(); }
            // A malformed string throws while the manifest loads.
            set { m_Hash = Home.Core.Hash.Hash.Parse(value); }
        }

        /// <summary>Is this entry also a BAR entry?</summary>
        [XmlIgnore]
        public bool InBAR
        {
            get { return m_InBAR; }
            set { m_InBAR = value; }
        }
    }
}
