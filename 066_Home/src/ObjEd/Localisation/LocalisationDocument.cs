using System;
using System.Collections.Generic;
using System.Xml;

namespace Home.Object.Localisation
{
    /// <summary>
    /// The localisation of many objects in one file, keyed by uuid, each object's phrases in the
    /// form of its own localisation.xml:
    /// &lt;LOCALISATION&gt;&lt;OBJECT uuid="..."&gt;&lt;PHRASE&gt;&lt;LANG ID="REF"&gt;Chair&lt;/LANG&gt;&lt;LANG ID="en-GB"&gt;...
    /// </summary>
    public class LocalisationDocument
    {
        private readonly Uri m_uri;
        private readonly XmlDocument m_document = new XmlDocument();

        private LocalisationDocument(Uri uri)
        {
            m_uri = uri;
            m_document.AppendChild(m_document.CreateElement("LOCALISATION"));
        }

        /// <summary>An empty document that Write saves to uri.</summary>
        public static LocalisationDocument CreateNew(Uri uri)
        {
            return new LocalisationDocument(uri);
        }

        /// <summary>
        /// Adds a phrase to the object's entry, made on its first phrase: the reference, then
        /// the text in each other language.
        /// </summary>
        public void AddObjectLocalisation(Uuid uuid, string reference, Dictionary<string, string> translations)
        {
            XmlElement obj = (XmlElement)m_document.DocumentElement.SelectSingleNode("OBJECT[@uuid='" + uuid + "']");
            if (obj == null)
            {
                obj = m_document.CreateElement("OBJECT");
                obj.SetAttribute("uuid", uuid.ToString());
                m_document.DocumentElement.AppendChild(obj);
            }

            XmlElement phrase = m_document.CreateElement("PHRASE");
            AddLang(phrase, "REF", reference);
            foreach (KeyValuePair<string, string> translation in translations)
            {
                if (translation.Key != "REF")
                    AddLang(phrase, translation.Key, translation.Value);
            }
            obj.AppendChild(phrase);
        }

        private void AddLang(XmlElement phrase, string language, string text)
        {
            XmlElement lang = m_document.CreateElement("LANG");
            lang.SetAttribute("ID", language);
            lang.InnerText = text;
            phrase.AppendChild(lang);
        }

        public void Write()
        {
            m_document.Save(m_uri.LocalPath);
        }
    }
}
