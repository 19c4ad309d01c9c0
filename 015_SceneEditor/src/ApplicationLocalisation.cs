/*
 * Looks up user-facing text in an XML resource of PHRASE elements. Each PHRASE holds LANG children
 * keyed by an ID attribute: the one with ID "REF" names the phrase, and the others carry its text
 * per culture name. A lazily created single instance loads the document once and takes its
 * starting language from the configured current culture. Setting the Language property changes
 * which LANG ID every later lookup tries first.
 */
using System.Xml;

namespace SceneEditor
{
    public class ApplicationLocalisation
    {
        private static ApplicationLocalisation m_instance = null;
        private XmlDocument m_document = null;
        private string m_language = "en-US";

        private ApplicationLocalisation()
        {
            m_instance = this;
            
            m_document = new XmlDocument();
            m_document.LoadXml(Properties.Resources.Localisation);

            // The culture name, such as "en-US", is compared as-is against the LANG ID attributes,
            // so IDs in the resource must be written in the same culture-name form.
            m_language = Home.Core.Config.Instance.CurrentCulture.Name;
        }

        public string GetPhrase(string reference)
        {
            XmlNodeList phraseNodes = m_document.DocumentElement.GetElementsByTagName("PHRASE");
            foreach (XmlNode phraseNode in phraseNodes)
            {
                XmlNode refNode = phraseNode.SelectSingleNode("./LANG[@ID = \"REF\"]");
                // The comparison is exact and case-sensitive, and the first PHRASE whose REF text
                // matches wins, so later duplicates with the same reference are not consulted.
                if (refNode.FirstChild.Value == reference)
                {
                    XmlNode langNode = phraseNode.SelectSingleNode("./LANG[@ID = \"" + Language + "\"]");
                    if (langNode == null)
                    {
                        // If we don't find a localisation for the specific language, default back to the default
                        langNode = phraseNode.SelectSingleNode("./LANG[@ID = \"en-US\"]");
                    }

                    // When neither the chosen language nor "en-US" exists, the loop moves on to
                    // later PHRASE entries before falling through to the unlocalised result.
                    if (langNode != null)
                    {
                        if (langNode.FirstChild != null)
                        {
                            return langNode.FirstChild.Value;
                        }
                        else
                        {
                            // An empty LANG element yields an empty string rather than falling
                            // back to "en-US".
                            return "";
                        }
                    }
                }
            }

            // An unmatched reference such as "Foo" comes back as the "UnlocalisedContent" phrase
            // followed by "Foo"; a missing "UnlocalisedContent" phrase adds nothing.
            if (reference == "UnlocalisedContent")
                return "";
            return GetPhrase("UnlocalisedContent") + reference;
        }

        public static ApplicationLocalisation Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ApplicationLocalisation();
                }
                return m_instance;
            }
        }

        public string Language
        {
            get
            {
                return m_language;
            }
            set
            {
                m_language = value;
            }
        }
    }
}
