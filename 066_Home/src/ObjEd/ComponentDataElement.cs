/*
 * Holds one name/value pair that XmlSerializer writes as an element whose name attribute carries
 * Name and whose text content carries Value.
 */
using System.Xml.Serialization;

namespace Home.Object
{
    public class ComponentDataElement
    {
        private string m_name;
        private string m_value;

        /// <summary>
        /// Lets XmlSerializer create instances; both fields stay null until set.
        /// </summary>
        public ComponentDataElement()
        {
        }

        public ComponentDataElement(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlText]
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }
}
