using System;
using System.Xml;

namespace Pridaren.Dom
{
    /// <summary>
    /// Summary description for MetaAttribute.</summary>
    public class DomMetaAttribute : Internal.DomMetaRef
    {
        /// <summary>
        /// The default and fixed strings are parsed by the type immediately, so a string the type
        /// cannot convert fails here rather than on first use.
        /// </summary>
        public DomMetaAttribute(XmlQualifiedName name, DomSimpleType type, string defaultValue, string fixedValue, bool required, XmlNode[] annotation)
            : base(name, annotation)
        {
            m_type = type;
            
            // Convert runs on the default before the fixed value is checked, so supplying both can
            // fail on a bad default before the mutual exclusion error is raised.
            if (defaultValue != null)
                m_defaultValue = m_type.Convert(defaultValue);
            
            if (fixedValue != null)
            {
                // A fixed value and a default value are mutually exclusive; supplying both throws
                // ArgumentException.
                if (defaultValue != null)
                    throw new ArgumentException("defaultValue and fixedValue are mutually exclusive");

                m_fixedValue = m_type.Convert(fixedValue);
            }

            m_required = required; 
        }

        /// <summary>
        /// Gets and sets the type. Ordinarily, this is a read-only property.
        /// The set method is called only when there is a need to map an
        /// auto-generated type to an explicit type.</summary>
        public DomSimpleType Type
        {
            get { return m_type; }
            // The stored default and fixed values were converted by the previous type and are not
            // reconverted when the type is replaced.
            internal set { m_type = value; }
        }
        /// <summary>
        /// Gets and sets the default value.
        /// If set to null, returns FixedValue if not null; otherwise, returns Type.GetDefault.</summary>
        public object DefaultValue
        {
            // Falls back in order: explicit default, then fixed value, then the type's own
            // default; the result is never null unless the type's default is null.
            get
            {
                if (m_defaultValue != null)
                    return m_defaultValue;
                if (m_fixedValue != null)
                    return m_fixedValue;
                
                return m_type.GetDefault();
            }
            set
            {
                // Null skips validation and clears the explicit default, which brings back the
                // fixed-value or type-default fallback.
                if (value != null)
                    m_type.Validate(value);
                m_defaultValue = value;
            }
        }
        
        public object FixedValue
        {
            get {return m_fixedValue;}
        }

        /// <summary>
        /// Gets the requirement status</summary>
        public bool Required
        {
            get { return m_required; }
        }
        
        DomSimpleType m_type;
        object m_defaultValue;
        object m_fixedValue;
        bool m_required;
    }

    /// <summary>
    /// Summary description for AttributeAttribute.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class DomMetaAttributeAttribute : Attribute
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="name">Name of the attribute</param>
        /// <param name="typeName">Type name</param>
        /// <param name="typeNamespace">Type namespace</param>
        public DomMetaAttributeAttribute(string name, string typeName, string typeNamespace)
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
