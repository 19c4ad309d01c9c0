using System.Collections.Generic;
using System.Xml;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// A named Dom type, simple (DomSimpleType) or complex (DomComplexType), read from a schema</summary>
    public abstract class DomType : DomAnnotated
    {
        protected DomType(XmlQualifiedName name, IEnumerable<XmlNode> annotation)
            : base(annotation)
        {
            m_name = name;
        }

        /// <summary>Gets the qualified name of the type</summary>
        public XmlQualifiedName Name
        {
            get { return m_name; }
        }

        public override string ToString()
        {
            return m_name.ToString();
        }

        private readonly XmlQualifiedName m_name;
    }
}
