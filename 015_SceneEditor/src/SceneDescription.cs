/*
 * XML-serializable description of a scene: a version string, one SdcData entry per language and a
 * list of legal entries. Create fills one empty entry for each language in
 * ObjectManager.SupportedLanguages, GetData finds an entry by its language, and Save writes the
 * whole object through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Home.Object;

namespace SceneEditor
{
    /// <summary>
    /// The serialized root element is named "XML".
    /// </summary>
    [XmlRoot("XML")]
    public class SceneDescription
    {
        // fields
        private string m_version;
        private List<SdcData> m_data;
        private List<LegalData> m_legal = new List<LegalData>();

        // constructor
        public SceneDescription()
        {
            // Starts empty; Create adds the per-language entries.
            m_data = new List<SdcData>();
        }

        public static SceneDescription Create()
        {
            SceneDescription sceneDescription = new SceneDescription();
            foreach (string s in ObjectManager.SupportedLanguages)
            {
                SdcData data = new SdcData();
                data.Language = s;
                sceneDescription.Data.Add(data);
            }
            return sceneDescription;
        }

        /// <summary>
        /// Exact, case-sensitive comparison; the first matching entry wins, and null comes back
        /// when none matches.
        /// </summary>
        public SdcData GetData(string lang)
        {
            foreach (SdcData data in m_data)
            {
                if (lang == data.Language)
                {
                    return data;
                }
            }
            return null;
        }

        [XmlElement("SDC_VERSION")]
        public string Version { get { return m_version; } set { m_version = value; } }

        [XmlElement("LANGUAGE")]
        public List<SdcData> Data { get { return m_data; } set { m_data = value; } }

        [XmlElement("LEGAL")]
        public List<LegalData> Legal { get { return m_legal; } set { m_legal = value; } }

        /// <summary>
        /// Writes the description through an XmlDocument, which encodes entities in attributes.
        /// </summary>
        public void Save(string path)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // The serializer writes into an in-memory document; the using block must end before
            // Save so the writer is closed and its output is in the document.
            using (System.Xml.XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                new XmlSerializer(typeof(SceneDescription)).Serialize(writer, this);
            }
            document.Save(path);
        }
    }
}
