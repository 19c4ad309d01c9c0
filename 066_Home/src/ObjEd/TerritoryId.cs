/*
 * Pairs an id value with its territory, serialized as element text carrying a territory attribute.
 */
using System.Xml.Serialization;

namespace Home.Object
{
    public class TerritoryId
    {
        private string m_value;
        private string m_territory;

        /// <summary>
        /// Both default to empty strings, so an unset id counts as empty and is left out by
        /// EntitlementData's NonEmpty properties.
        /// </summary>
        public TerritoryId()
        {
            m_value = "";
            m_territory = "";
        }

        public TerritoryId(string value, string territory)
        {
            m_value = value;
            m_territory = territory;
        }

        [XmlAttribute("territory")]
        public string Territory
        {
            get { return m_territory; }
            set { m_territory = value; }
        }

        [XmlText]
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }
}
