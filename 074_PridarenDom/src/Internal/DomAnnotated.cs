using System.Collections.Generic;
using System.Xml;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Base of the schema items that carry annotations: the XML nodes found under the schema's
    /// xs:annotation/xs:appinfo for a type, attribute or element.</summary>
    public abstract class DomAnnotated
    {
        /// <summary>Annotation element naming an attribute of the type (name, value, mutable)</summary>
        public const string AttributeElement = "pridaren.dom.attribute";
        /// <summary>Annotation element naming a child element of the type (name, initValue, mutable)</summary>
        public const string ElementElement = "pridaren.dom.element";
        public const string NameAttribute = "name";
        public const string ValueAttribute = "value";
        public const string MutableAttribute = "mutable";

        protected DomAnnotated(IEnumerable<XmlNode> annotation)
        {
            m_annotation = annotation != null ? new List<XmlNode>(annotation) : new List<XmlNode>();
        }

        /// <summary>Gets the annotation nodes, in schema order</summary>
        public IList<XmlNode> Annotation
        {
            get { return m_annotation; }
        }

        /// <summary>Gets the first annotation whose local name is the given name, or null</summary>
        public virtual XmlNode FindAnnotation(string name)
        {
            foreach (XmlNode annotation in LocalAnnotations(name))
                return annotation;
            return null;
        }

        /// <summary>Gets the given attribute of the first annotation named elementName that has it, or null</summary>
        public virtual string FindAnnotation(string elementName, string attributeName)
        {
            foreach (XmlNode annotation in LocalAnnotations(elementName))
            {
                XmlAttribute attribute = annotation.Attributes != null ? annotation.Attributes[attributeName] : null;
                if (attribute != null)
                    return attribute.Value;
            }
            return null;
        }

        /// <summary>Gets all annotations whose local name is the given name</summary>
        public virtual IEnumerable<XmlNode> FindAnnotations(string elementName)
        {
            return LocalAnnotations(elementName);
        }

        // this item's own annotations only (the base implementations above must not reach a
        // subclass's override, which may add inherited ones)
        private IEnumerable<XmlNode> LocalAnnotations(string elementName)
        {
            foreach (XmlNode annotation in m_annotation)
            {
                if (annotation.LocalName == elementName)
                    yield return annotation;
            }
        }

        /// <summary>Gets the given attribute of every annotation named elementName that has it</summary>
        public virtual IEnumerable<string> FindAnnotations(string elementName, string attributeName)
        {
            foreach (XmlNode annotation in FindAnnotations(elementName))
            {
                XmlAttribute attribute = annotation.Attributes != null ? annotation.Attributes[attributeName] : null;
                if (attribute != null)
                    yield return attribute.Value;
            }
        }

        private readonly List<XmlNode> m_annotation;
    }
}
