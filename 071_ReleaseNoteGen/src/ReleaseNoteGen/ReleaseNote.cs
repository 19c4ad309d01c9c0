/*
 * Represents one release note as an XML element named RELEASE_NOTE, with the description as its
 * text content and area, version, type, date and change number as attributes. ToString turns a
 * note into that bare element with no XML declaration, and Parse reads one back from the start of
 * a string. The same attribute mapping decides how whole lists of notes are stored when they are
 * serialized as a List<ReleaseNote>.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace ReleaseNoteGen
{
    [XmlRoot("RELEASE_NOTE")]
    public class ReleaseNote
    {
        /// <summary>
        /// Defaults are empty strings and the BugFix type; ChangeList stays 0 and NoteDate stays
        /// DateTime.MinValue until they are set.
        /// </summary>
        public ReleaseNote()
        {
            m_Description = string.Empty;
            m_Area = string.Empty;
            m_Version = "";
            m_Type = ReleaseNoteType.BugFix;
        }

        private string m_Description;
        private string m_Area;
        private string m_Version;
        private ReleaseNoteType m_Type;
        private int m_ChangeList;
        private DateTime m_DateTime;

        [XmlText]
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        [XmlAttribute("area")]
        public string Area
        {
            get { return m_Area; }
            set { m_Area = value; }
        }

        [XmlAttribute("ver")]
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        [XmlAttribute("type")]
        public ReleaseNoteType ReleaseType
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        [XmlAttribute("date")]
        public DateTime NoteDate
        {
            get { return m_DateTime; }
            set { m_DateTime = value; }
        }

        [XmlAttribute("changelist")]
       public int ChangeList
        {
            get { return m_ChangeList; }
            set 
            {
                m_ChangeList = value;
            }
        }
        /// <summary>
        /// OmitXmlDeclaration keeps the output to the element alone, so the string can be handed
        /// straight back to Parse.
        /// </summary>
        private string SerializeToXml()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ReleaseNote));
            StringWriter st = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = UTF8Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            XmlWriter w = XmlWriter.Create(st,settings);
            serializer.Serialize(w, this);
            w.Close();
                
            return st.ToString();
        }

        public static ReleaseNote Parse(string text)
        {
            // Find the end of the Release Node
            int endIndex = text.IndexOf("</RELEASE_NOTE>") + "</RELEASE_NOTE>".Length;
            // IndexOf returns -1 when the closing tag is absent, which makes endIndex exactly one
            // less than the tag length, so that value means no tag was found. Only the first
            // closing tag counts, and any text after it is dropped.
            if (endIndex == ("</RELEASE_NOTE>".Length -1 ))
            {
                throw new ArgumentException("Text does not match Release Note.");
            }
            // Extract the release note from the start of the text
            text = text.Substring(0, endIndex);
            // Parse the release node
            XmlSerializer deserializer = new XmlSerializer(typeof(ReleaseNote));
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are refused and no resolver is set, so reading the text cannot pull in external
            // entities or files.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            ReleaseNote parsedReleaseNote = (ReleaseNote)deserializer.Deserialize(XmlReader.Create(new StringReader(text), readerSettings));
            // Return the parsed node
            return parsedReleaseNote;
        }


        public override string ToString()
        {
            return SerializeToXml();
        } 
    }

    /// <summary>
    /// Values are written to the type attribute by name and read back by name, so a name not listed
    /// here makes deserialization throw.
    /// </summary>
    public enum ReleaseNoteType
    {
        BugFix,
        Enhancement,
        Feature,
    }

}
