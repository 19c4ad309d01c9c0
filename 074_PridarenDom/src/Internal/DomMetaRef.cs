using System;
using System.Xml;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Summary description for DomMetaRef.</summary>
    public abstract class DomMetaRef : DomAnnotated
    {
        /// <summary>
        /// The qualified name is fixed at construction; only Mutable and Index can change
        /// afterwards.
        /// </summary>
        public DomMetaRef(XmlQualifiedName qualifiedName, XmlNode[] annotation)
            : base(annotation)
        {
            m_qualifiedName = qualifiedName;
        }

        /// <summary>
        /// Gets the name of this object</summary>
        public string Name
        {
            // Uses the local part only, so two objects in different namespaces can share the same
            // Name.
            get { return m_qualifiedName.Name; }
        }

        /// <summary>
        /// Gets the qualified name of this object</summary>
        public XmlQualifiedName QualifiedName
        {
            get { return m_qualifiedName; }
        }

        /// <summary>
        /// Gets or sets whether this object is mutable (read-only otherwise)</summary>
        public bool Mutable
        {
            get { return m_mutable; }
            set { m_mutable = value; }
        }

        /// <summary>
        /// Gets the index of this object in its schema database. This is a read-only
        /// value controlled internally.</summary>
        internal int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        private XmlQualifiedName m_qualifiedName;
        private bool m_mutable;
        /// <summary>
        /// -1 marks an object that has not yet been given a place in a schema database.
        /// </summary>
        private int m_index = -1;
    }
}
