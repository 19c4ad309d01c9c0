using System;
using System.Xml;

namespace Pridaren.Dom
{
    /// <summary>
    /// Summary description for MetaElement.</summary>
    public class DomMetaElement : Internal.DomMetaRef
    {
        /// <summary>
        /// Uses zero to one occurrences, with no default or fixed value.
        /// </summary>
        public DomMetaElement(XmlQualifiedName name, DomComplexType type, XmlNode[] annotation)
            : this(name, type, 0, 1, null, null, annotation)
        {
        }

        /// <summary>
        /// A default or fixed value requires the complex type to carry a simple ValueType;
        /// otherwise the constructor throws ArgumentException.
        /// </summary>
        public DomMetaElement(XmlQualifiedName name, DomComplexType type, int minOccurs, int maxOccurs, string defaultValue, string fixedValue, XmlNode[] annotation)
            : base(name, annotation)
        {
            m_type = type;
            m_minOccurs = minOccurs;
            m_maxOccurs = maxOccurs;

            // Type must not be null here; ValueType is read unconditionally.
            DomSimpleType valueType = m_type.ValueType;
            
            if (defaultValue != null)
            {
                if (valueType == null)
                    throw new ArgumentException("defaultValue, but type.ValueType == null");

                // The conversion happens at construction, so a malformed default string fails now
                // instead of when the element is created.
                m_defaultValue = valueType.Convert(defaultValue);
            }
            
            if (fixedValue != null)
            {
                // This check runs after the default was already converted, so a bad default can
                // throw from Convert before this error is reached.
                if (defaultValue != null)
                    throw new ArgumentException("defaultValue and fixedValue are mutually exclusive");

                if (valueType == null)
                    throw new ArgumentException("fixedValue, but type.ValueType == null");

                m_fixedValue = valueType.Convert(fixedValue);
            }
        }

        /// <summary>
        /// Constructs a union element</summary>
        /// <param name="union">The elements in the union</param>
        /// <param name="minOccurs">Minimum occurances</param>
        /// <param name="maxOccurs">Maximum occurances</param>
        public DomMetaElement(DomMetaElement[] union, int minOccurs, int maxOccurs, XmlNode[] annotation)
            : base(s_unionName, annotation)
        {
            // A union never holds a default or fixed value, so DefaultValue yields only the
            // ValueType default of this base type, or null.
            m_type = DomComplexType.BaseOfAllTypes;
            m_minOccurs = minOccurs;
            m_maxOccurs = maxOccurs;
            m_union = union;
        }

        /// <summary>
        /// Gets and sets the type of element. Ordinarily, this is a read-only property.
        /// The set method is called only when there is a need to map an
        /// auto-generated type to an explicit type.</summary>
        public DomComplexType Type
        {
            get { return m_type; }
            // Replacing the type does not reconvert stored default or fixed values, which were
            // parsed with the previous ValueType.
            internal set { m_type = value; }
        }
        /// <summary>
        /// Gets the minimum number of occurances</summary>
        public int MinOccurs
        {
            get { return m_minOccurs; }
        }
        /// <summary>
        /// Gets the maximum number of occurances</summary>
        public int MaxOccurs
        {
            get { return m_maxOccurs; }
        }

        /// <summary>
        /// Gets the default value
        /// If set to null, returns FixedValue if not null; otherwise, returns Type.GetDefault.</summary>
        public object DefaultValue
        {
            // Unlike an attribute, an element can return null when there is no default, no fixed
            // value and the type has no ValueType.
            get 
            {
                if (m_defaultValue != null)
                    return m_defaultValue;
                if (m_fixedValue != null)
                    return m_fixedValue;

                DomSimpleType valueType = m_type.ValueType;
                if (valueType != null)
                    return valueType.GetDefault();
                
                return null;
            }
        }
        
        public object FixedValue
        {
            get { return m_fixedValue; }
        }

        DomComplexType m_type;
        int m_minOccurs;
        int m_maxOccurs;
        object m_defaultValue;
        object m_fixedValue;
        DomMetaElement[] m_union;

        /// <summary>
        /// One empty name is shared by all union elements; Name returns an empty string for them.
        /// </summary>
        static XmlQualifiedName s_unionName = new XmlQualifiedName();
    }

    /// <summary>
    /// Summary description for ElementAttribute.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class DomMetaElementAttribute : Attribute
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="name">Name of the element</param>
        /// <param name="typeName">Type name</param>
        /// <param name="typeNamespace">Type namespace</param>
        public DomMetaElementAttribute(string name, string typeName, string typeNamespace)
        {
            m_name = name;
            m_typeName = typeName;
            m_typeNamespace = typeNamespace;
        }

        /// <summary>
        /// Gets the name</summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the type name</summary>
        public string TypeName
        {
            get { return m_typeName; }
        }

        /// <summary>
        /// Gets the type namespace</summary>
        public string TypeNamespace
        {
            get { return m_typeNamespace; }
        }

        /// <summary>
        /// Gets and sets the descendant class</summary>
        public string Descendant
        {
            get { return m_descendant; }
            set { m_descendant = value; }
        }

        // Required members
        string m_name;
        string m_typeName;
        string m_typeNamespace;

        // Optional members
        string m_descendant;
    }
}
