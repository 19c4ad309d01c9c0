/*
 * A Dictionary that XmlSerializer can read and write, used for the per-language thumbnail table in
 * ObjectOptionsBase. Each entry is written as an item element holding a key element and a value
 * element. Each of those is filled by its own XmlSerializer for TKey or TValue, and ReadXml
 * expects exactly that layout back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ExportUtils
{
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
       : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region Constructors and Destructors
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(Dictionary<TKey, TValue> source)
        {
            foreach (TKey key in source.Keys)
            {
                this.Add(key, source[key]);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears destination first, so it ends up holding exactly these entries. Reference-type
        /// values end up shared by both dictionaries.
        /// </summary>
        public void SetDictionary(Dictionary<TKey, TValue> destination)
        {
            destination.Clear();
            foreach (TKey key in this.Keys)
            {
                destination.Add(key, this[key]);
            }
        }
        #endregion

        #region IXmlSerializable Members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valuexmlSerializer = new XmlSerializer(typeof(TValue));

            // An empty wrapper such as <Thumbnails /> has no end tag, so after Read moves past it
            // the method must return before the loop.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valuexmlSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws if a key appears twice in the XML.
                this.Add(key, value);

                reader.ReadEndElement();
                // MoveToContent skips whitespace so that the loop test sees the next item or the
                // wrapper's end tag.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// The wrapper element is already open, so only items are written. An en-GB entry becomes
        /// item, then key holding a string element, then value holding an ArrayOfString element.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // The empty namespace mapping keeps xmlns attributes off the key and value contents.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new XmlQualifiedName[] { new XmlQualifiedName("", "") });
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));


            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key, ns);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value, ns);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
