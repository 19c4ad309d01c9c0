using System.Xml;
using System.Xml.Schema;

namespace Pridaren.Dom
{
    /// <summary>
    /// A loaded XML schema (one target namespace) whose types are registered in DomSchemaRegistry</summary>
    public class DomSchema
    {
        internal DomSchema(XmlSchema xmlSchema)
        {
            m_xmlSchema = xmlSchema;
        }

        /// <summary>Gets the schema as read</summary>
        public XmlSchema XmlSchema
        {
            get { return m_xmlSchema; }
        }

        /// <summary>Gets the target namespace (empty if none)</summary>
        public string TargetNamespace
        {
            get { return m_xmlSchema.TargetNamespace ?? string.Empty; }
        }

        /// <summary>Gets the prefixes the schema declares (Name is the prefix, Namespace the URI)</summary>
        public XmlQualifiedName[] Namespaces
        {
            get { return m_xmlSchema.Namespaces.ToArray(); }
        }

        /// <summary>Gets the prefix the schema declares for the namespace ("" for the default one), or null</summary>
        public string GetPrefix(string ns)
        {
            foreach (XmlQualifiedName name in Namespaces)
            {
                if (name.Namespace == ns)
                    return name.Name;
            }
            return null;
        }

        /// <summary>Gets the complex type with the given local name in the target namespace, or null</summary>
        public DomComplexType GetComplexType(string name)
        {
            return DomSchemaRegistry.GetComplexType(new XmlQualifiedName(name, TargetNamespace));
        }

        /// <summary>Gets the root element with the given local name in the target namespace, or null</summary>
        public DomMetaElement GetRootElement(string name)
        {
            return DomSchemaRegistry.GetRootElement(new XmlQualifiedName(name, TargetNamespace));
        }

        private readonly XmlSchema m_xmlSchema;
    }
}
