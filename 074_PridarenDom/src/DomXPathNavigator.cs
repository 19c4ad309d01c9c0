using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Pridaren.Dom
{
    /// <summary>
    /// DOM version of XPathNavigator so that our DOM data can be manipulated in an XML form</summary>
    public class DomXPathNavigator : XPathNavigator
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="domObject">DomObject</param>
        public DomXPathNavigator(DomObject domObject)
        {
            m_domObject = domObject;
            m_state = State.Element;
            m_nameTable = new NameTable();

            m_prefixes = new Dictionary<string, string>();
            // Prefixes are keyed by namespace URI; Prefix throws KeyNotFoundException for any type
            // namespace not declared in the schema.
            foreach (XmlQualifiedName name in domObject.Collection.Schema.Namespaces)
            {
                m_prefixes[name.Namespace] = name.Name;
            }
        }

        /// <summary>
        /// Copy constructor</summary>
        /// <param name="other">Other object to copy</param>
        private DomXPathNavigator(DomXPathNavigator other)
        {
            m_nameTable = other.m_nameTable;
            m_prefixes = other.m_prefixes;
            // The copy shares the name table and prefix map, and copies only the position.
            MoveTo(other);
        }

        /// <summary>
        /// Gets the internal DomObject referenced by this navigator</summary>
        public DomObject InternalObject
        {
            get { return m_domObject; }
        }

        /// <summary>
        /// Returns a new navigator object with the same position as the current navigator object</summary>
        /// <returns>New navigator object with the same position as the current navigator object</returns>
        public override XPathNavigator Clone()
        {
            return new DomXPathNavigator(this);
        }

        /// <summary>
        /// Gets the base URI for the current node </summary>
        public override string BaseURI
        {
            get
            {
                return m_nameTable.Add(m_domObject.Collection.Schema.TargetNamespace);
            }
        }

        /// <summary>
        /// Gets the namespace Uri for the current node, empty if it is the schema's target namespace</summary>
        public override string NamespaceURI
        {
            get
            {
                string ns = string.Empty;
                switch (m_state)
                {
                    case State.Element:
                        ns = m_domObject.Type.Name.Namespace;
                        break;

                    case State.Attribute:
                        // Index -1 stands for the synthetic xsi:type attribute that
                        // MoveToFirstAttribute adds for derived types.
                        if(m_index < 0)
                            ns = "http://www.w3.org/2001/XMLSchema-instance";
                        else
                            ns = m_domObject.Type.Attributes[m_index].QualifiedName.Namespace;
                        break;
                }

                // The target namespace is reported as empty, so XPath queries can match names
                // without a prefix.
                if (ns == m_domObject.Collection.Schema.TargetNamespace)
                {
                    ns = string.Empty;
                }

                return ns;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the current element has a value</summary>
        public override bool IsEmptyElement
        {
            get
            {
                // This depends only on the type shape and not on actual content or value.
                return m_domObject.Type.Attributes.Length == 0 &&
                    m_domObject.Type.Children.Length == 0;
            }
        }

        /// <summary>
        /// Returns whether two XPath navigators are pointing to the same node</summary>
        /// <param name="other">Other generic XPathNavigator to test against</param>
        /// <returns>Whether or not the other XPathNavigator is pointing to the same node</returns>
        public override bool IsSamePosition(XPathNavigator other)
        {
            var dNav = other as DomXPathNavigator;
            return dNav != null &&
                m_domObject == dNav.m_domObject &&
                m_state == dNav.m_state &&
                m_index == dNav.m_index;
        }

        /// <summary>
        /// Gets the qualified name of the element as per W3C</summary>
        public override string Name
        {
            get
            {
                // Always prefixed, even when Prefix is empty, which gives ":name".
                return Prefix + ":" + LocalName;
            }
        }

        /// <summary>
        /// Gets the local name of the element as per W3C</summary>
        public override string LocalName
        {
            get
            {
                switch(m_state)
                {
                    case State.Element:
                        return m_domObject.MetaElement.Name;

                    case State.Attribute:
                        if (m_index < 0)
                            return "type";

                        return m_domObject.Type.Attributes[m_index].Name;

                    case State.Text:
                        return string.Empty;

                    case State.Namespace:
                        if (m_index < 0)
                            return "xsi";

                        return m_domObject.Collection.Schema.Namespaces[m_index].Name;
                }

                throw new InvalidOperationException("Invalid internal state");
            }
        }

        /// <summary>
        /// Gets the prefix associated with the current node</summary>
        public override string Prefix
        {
            get
            {
                string prefix;
                if (m_state == State.Attribute && m_index < 0)
                    prefix = "xsi";
                else
                    prefix = m_prefixes[m_domObject.Type.Name.Namespace];
                return m_nameTable.Add(prefix);
            }
        }

        /// <summary>
        /// Gets the name table containing element and attribute names</summary>
        public override XmlNameTable NameTable
        {
            get { return m_nameTable; }
        }

        /// <summary>
        /// Gets the type of the current node</summary>
        public override XPathNodeType NodeType
        {
            get
            {
                switch (m_state)
                {
                    case State.Element:
                        return XPathNodeType.Element;

                    case State.Attribute:
                        return XPathNodeType.Attribute;

                    case State.Text:
                        return XPathNodeType.Text;

                    case State.Namespace:
                        return XPathNodeType.Namespace;

                    default:
                        throw new InvalidOperationException("Invalid internal state");
                }
            }
        }

        /// <summary>
        /// Gets the string value of the value of the element as per W3C</summary>
        public override string Value
        {
            get
            {
                switch (m_state)
                {
                    case State.Attribute:
                        if (m_index < 0)
                            return m_domObject.Type.Name.ToString();

                        DomMetaAttribute metaAttr = m_domObject.Type.Attributes[m_index];
                        object attrValue = m_domObject.GetAttribute(metaAttr);
                        if (attrValue != null)
                        {
                            return metaAttr.Type.Convert(attrValue);
                        }
                        break;

                    case State.Text:
                        object value = m_domObject.Value;
                        if (value != null)
                        {
                            return m_domObject.Type.ValueType.Convert(value);
                        }
                        break;

                    case State.Namespace:
                        if (m_index < 0)
                            return "http://www.w3.org/2001/XMLSchema-instance";

                        return m_domObject.Collection.Schema.Namespaces[m_index].Namespace;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Moves the XPathNavigator to the same position as the specified XPathNavigator</summary>
        /// <param name="other">The XPathNavigator positioned on the node that you want to move to </param>
        /// <returns>True if the XPathNavigator successfully moves to the specified XPathNavigator; otherwise false. If false, the position of the XPathNavigator remains unchanged</returns>
        public override bool MoveTo(XPathNavigator other)
        {
            var otherDomNav = other as DomXPathNavigator;
            if (otherDomNav != null)
            {
                m_domObject = otherDomNav.m_domObject;
                m_state = otherDomNav.m_state;
                m_index = otherDomNav.m_index;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves to the node that has an attribute of type ID whose value matches the specified String</summary>
        /// <param name="id">A string representing the ID value of the node to which you want to move</param>
        /// <returns>True if the XPathNavigator is successfully moved; otherwise, false and the position of the XPathNavigator is unchanged</returns>
        public override bool MoveToId(string id)
        {
            DomObject domObj = m_domObject.Collection.FindId(id);
            if (domObj != null)
            {
                m_domObject = domObj;
                m_state = State.Element;
                m_index = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the parent node of the current node</summary>
        /// <returns>True if the XPathNavigator is successfully moved to the parent node of the current node; otherwise, false. If false, the position of the XPathNavigator is unchanged</returns>
        public override bool MoveToParent()
        {
            switch (m_state)
            {
                case State.Element:
                    if (m_domObject.Parent != null)
                    {
                        m_domObject = m_domObject.Parent;
                        return true;
                    }
                    break;

                case State.Attribute:
                case State.Text:
                case State.Namespace:
                    m_state = State.Element;
                    m_index = 0;
                    // Leaving an attribute, text or namespace node always returns to the owning
                    // element.
                    return true;

                default:
                    throw new InvalidOperationException("Invalid internal state");
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the first child node of the current node</summary>
        /// <returns>True if the navigator is successfully moved to the first child node of the current node; otherwise, false and the position of the navigator is unchanged</returns>
        public override bool MoveToFirstChild()
        {
            foreach (var child in m_domObject.Children)
            {
                m_domObject = child;
                m_state = State.Element;
                // The index is reset so IsSamePosition on elements is not affected by an earlier
                // attribute index.
                m_index = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the next sibling node of the current node</summary>
        /// <returns>True if the XPathNavigator is successfully moved to the next sibling node; otherwise, false if there are no more siblings or if the XPathNavigator is positioned on an attribute node</returns>
        public override bool MoveToNext()
        {
            if (m_state == State.Attribute)
                return false;
            DomObject parent = m_domObject.Parent;
            if (parent != null)
            {
                bool bFound = false; // m_domObject was found
                // Siblings are found by a linear scan of the parent's children, so each call costs
                // O(number of siblings).
                foreach (var sibling in parent.Children)
                {
                    if (bFound)
                    {
                        m_domObject = sibling;
                        return true;
                    }
                    if (sibling == m_domObject)
                    {
                        bFound = true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the previous sibling node of the current node</summary>
        /// <returns>True if the XPathNavigator is successfully moved to the previous sibling node; otherwise, false if there is no previous sibling node or if the XPathNavigator is positioned on an attribute node</returns>
        public override bool MoveToPrevious()
        {
            if (m_state == State.Attribute)
                return false;
            DomObject parent = m_domObject.Parent;
            if (parent != null)
            {
                DomObject previous = null;
                foreach (var sibling in parent.Children)
                {
                    if (sibling == m_domObject)
                    {
                        if (previous != null)
                        {
                            m_domObject = previous;
                            return true;
                        }
                        return false;
                    }
                    previous = sibling;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the first attribute (namespace, xml:lang, or xml:space) of the current node</summary>
        /// <returns>True if the XPathNavigator is successfully moved to the first attribute node; false if there are no attributes on the current node or if the navigator was not positioned on an element prior to the move</returns>
        public override bool MoveToFirstAttribute()
        {
            if (m_domObject.Type.Attributes.Length > 0)
            {
                m_state = State.Attribute;

                // Derived types start at -1 to show xsi:type first; the next move goes to
                // attribute 0.
                if (m_domObject.Type != m_domObject.MetaElement.Type)
                    m_index = -1;
                else
                    m_index = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the next attribute</summary>
        /// <returns>True if the XPathNavigator is successfully moved to the next attribute; false if there are no more attributes</returns>
        public override bool MoveToNextAttribute()
        {
            if (m_state != State.Attribute)
            {
                return MoveToFirstAttribute();
            }

            if (m_index + 1 < m_domObject.Type.Attributes.Length)
            {
                ++m_index;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the first namespace node of the current element</summary>
        /// <param name="namespaceScope">An XPathNamespaceScope value describing the namespace scope</param>
        /// <returns>True if the XPathNavigator is successfully moved to the first namespace node; otherwise, false and the position of the XPathNavigator remains unchanged</returns>
        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            // Namespace nodes exist only on the root, as the writer declares them there. Index -1
            // is the xsi entry, followed by the schema's namespaces.
            if (m_domObject.Parent == null)
            {
                m_state = State.Namespace;
                m_index = -1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the XPathNavigator to the next namespace node within the scope defined by the Overload:System.Xml.XPath.XPathNavigator.MoveToFirstNamespace method</summary>
        /// <param name="namespaceScope">An XPathNamespaceScope value describing the namespace scope</param>
        /// <returns>True if the XPathNavigator is successfully moved to the next namespace node within the scope; otherwise, false and the position of the navigator remains unchanged</returns>
        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            if (m_state != State.Namespace)
            {
                return MoveToFirstNamespace(namespaceScope);
            }

            if (m_index + 1 < m_domObject.Collection.Schema.Namespaces.Length)
            {
                ++m_index;
                return true;
            }

            return false;
        }

        private enum State
        {
            Element,
            Attribute,
            Text,
            Namespace,
        }

        private DomObject m_domObject;
        private State m_state;
        private int m_index;

        private XmlNameTable m_nameTable;
        private Dictionary<string, string> m_prefixes;
    }
}
