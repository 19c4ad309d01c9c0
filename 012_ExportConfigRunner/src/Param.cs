/*
 * One key/value pair, written as the key and value attributes of a Param element. Both fields
 * start as Global.NotInited, so a key-only Param, or one read without a value attribute, reports
 * NotInited instead of null.
 */
using System.Xml.Serialization;

namespace ExportConfigRunner
{
    /// <summary>
    /// A key value pair
    /// </summary>
    public class Param
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances.
        /// </summary>
        public Param()
        {
        }

        public Param(string key)
        {
            Key = key;
        }

        public Param(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [XmlAttribute("key")]
        public string Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        [XmlAttribute("value")]
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        private string m_key = Global.NotInited;
        private string m_value = Global.NotInited;
    }
} // namespace ExportConfigRunner
