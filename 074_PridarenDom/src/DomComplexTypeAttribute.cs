using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// This attribute can be applied to string fields defined to hold a dom type's name. 
    /// Types can be referenced through this name, instead of a direct reference</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class DomComplexTypeAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the DomComplexTypeAttribute class using the specified
        /// XML type name and namespace. By default, the type is not mandatory.</summary>
        /// <param name="name">XML type name</param>
        /// <param name="ns">XML namespace</param>
        public DomComplexTypeAttribute(string name, string ns)
        {
            // Neither value is checked; null is stored as given.
            m_name = name;
            m_namespace = ns;
        }

        /// <summary>Gets type name</summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>Gets type namespace</summary>
        public string Namespace
        {
            get { return m_namespace; }
        }

        /// <summary>
        /// Gets and sets descendant name. 
        /// Implementation details: objects declaring this attribute must
        /// implement a property of type string called Descendant that is read when this attribute is used</summary>
        public string Descendant
        {
            // Stored only; this attribute does not read it.
            get { return m_descendant; }
            set { m_descendant = value; }
        }

        /// <summary>
        /// Gets and sets whether this type is mandatory or not</summary>
        public bool Mandatory
        {
            get { return m_mandatory; }
            set { m_mandatory = value; }
        }

        // fields
        private string m_name;
        private string m_namespace;
        private string m_descendant;
        private bool m_mandatory;
    }
}
