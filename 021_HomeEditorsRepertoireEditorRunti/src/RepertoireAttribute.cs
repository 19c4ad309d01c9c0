/*
 * Stores a named attribute of a repertoire item whose value is a bool, int, float or string, and
 * converts it to and from an attribute element with name and value children. The two static
 * dictionaries map these types to the type names written in the value's "type" attribute and back.
 * When a string value equals the name, the value element is left out, and Import restores it by
 * using the name as the value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class RepertoireAttribute
    {
        private string m_name;
        private System.Object m_value;
        private Type m_type;

        /// <summary>
        /// These two dictionaries are kept in step by hand. A type added to one but not the other
        /// would export but fail to import, or the reverse.
        /// </summary>
        static Dictionary<Type, string> s_typeAliasDictionary;
        static Dictionary<string, Type> s_aliasTypeDictionary;

        static RepertoireAttribute()
        {
            s_typeAliasDictionary = new Dictionary<Type, string>();
            s_typeAliasDictionary[typeof(bool)] = "boolean";
            s_typeAliasDictionary[typeof(int)] = "integer";
            s_typeAliasDictionary[typeof(float)] = "number";
            s_typeAliasDictionary[typeof(string)] = "string";

            s_aliasTypeDictionary = new Dictionary<string, Type>();
            s_aliasTypeDictionary["boolean"] = typeof(bool);
            s_aliasTypeDictionary["integer"] = typeof(int);
            s_aliasTypeDictionary["number"] = typeof(float);
            s_aliasTypeDictionary["string"] = typeof(string);
        }

        public RepertoireAttribute()
        {
            m_name = null;
            m_value = null;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// The setter also sets Type from the runtime type of the value, so assigning a value must
        /// not be null and overrides any Type set earlier.
        /// </summary>
        public System.Object Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_type = value.GetType();
            }
        }

        public Type Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public void Export( XmlDocument document, XmlNode parent )
        {
            XmlNode valueNode = XmlHelper.CreateAndAddChildElement( document, parent, "attribute" );

            XmlHelper.WriteChildElementInnerText( document, valueNode, "name", m_name );

            // Numbers are formatted with the invariant culture, so 1.5f is written as "1.5" on
            // every machine. bool is not IFormattable and is written as "True" or "False".
            string stringValue = m_value is IFormattable ? ( (IFormattable)m_value ).ToString( null, CultureInfo.InvariantCulture ) : m_value.ToString();

            // A string value equal to the name is omitted, and Import restores it. For example,
            // name "wave" with value "wave" exports only the name element.
            if ( m_type == typeof( string ) )
            {
                if ( String.Compare( stringValue, m_name ) == 0 )
                {
                    return;
                }
            }

            XmlNode newChildNode = XmlHelper.WriteChildElementInnerText( document, valueNode, "value", stringValue );
            // The value element is appended before the type check, so an unsupported type throws
            // after the value has already been written.
            if ( !s_typeAliasDictionary.ContainsKey( m_type ) )
            {
                throw new Exception( "Attributes of type " + m_type.Name + "Are not supported" );
            }
            XmlHelper.AddAttribute( document, newChildNode, "type", s_typeAliasDictionary[m_type] );
        }

        public static RepertoireAttribute Import( XmlNode node, Repertoire repertoire )
        {
            RepertoireAttribute newRepertoireAttribute = new RepertoireAttribute();
            newRepertoireAttribute.Name = XmlHelper.ReadChildElementInnerText("name", node, String.Empty);

            XmlNode valueNode = XmlHelper.GetChildNode(node, "value");
            if( null != valueNode )
            {
                string valueString = valueNode.InnerText;
                System.Object value;
                // A value element without a "type" attribute is read as bool, so untyped text must
                // be "true" or "false" (in any case) to convert.
                Type type = typeof( bool );
                XmlAttribute typeAttribute = valueNode.Attributes[ "type" ];
                if( null != typeAttribute )
                {
                    if ( s_aliasTypeDictionary.ContainsKey( typeAttribute.Value ) )
                    {
                        type = s_aliasTypeDictionary[typeAttribute.Value ];
                    }
                    else
                    {
                        throw new Exception ( "Attributes of type " + typeAttribute.Value + "Are not supported" );
                    }
                }

                // Convert.ChangeType uses the invariant culture, so text such as "1.5" for a number
                // reads the same on every machine; text that does not parse throws.
                value = Convert.ChangeType( valueString, type, CultureInfo.InvariantCulture );

                newRepertoireAttribute.Value = value;

                return newRepertoireAttribute;
            }
            // A missing value element means the value is the name itself, typed as string by the
            // Value setter.
            newRepertoireAttribute.Value = newRepertoireAttribute.Name;
            return newRepertoireAttribute;
        }
    }
}
