using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// A meta-type, which defines the name, base type, attributes and children of the matching
    /// DomObject instances.
    /// Types must be defined from bottom to top, as complex types must exist as defined base
    /// types beforehand.</summary>
    public class DomComplexType : DomType
    {
        /// <summary>
        /// Number of data slots for an instance: all attributes, then one slot for the value if
        /// there is a value type, then one slot per child, inherited ones included. Set by Compile.
        /// </summary>
        internal int DataLength;
        internal int ValueIndex;
        internal int FirstChildIndex;
        
        /// <summary>
        /// Constructor for special types like XmlAnnotation</summary>
        /// <param name="name">Type name</param>
        /// <param name="annotation">Type's annotation</param>
        public DomComplexType(XmlQualifiedName name, IEnumerable<XmlNode> annotation) :
            base(name, annotation)
        {
            // Starts as an empty type derived from the root, so lookups work before Define is
            // called and the static root itself can be built with this constructor.
            m_baseType = s_baseOfAllTypes;
            m_valueType = null;
            m_attributes = s_emptyAttributes;
            m_attributeIndex = StringIndex.EmptyIndex;
            m_children = s_emptyChildren;
            m_childIndex = StringIndex.EmptyIndex;
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="name">Type name</param>
        /// <param name="annotation">Type's annotation</param>
        /// <param name="baseType">Base type</param>
        /// <param name="valueType">Value type</param>
        /// <param name="attributes">List of type's attributes</param>
        /// <param name="children">List of type's children elements</param>
        /// <param name="isAbstract">Whether this is an abstract type</param>
        public DomComplexType(
            XmlQualifiedName name,
            XmlNode[] annotation,
            DomComplexType baseType,
            DomSimpleType valueType,
            IList<DomMetaAttribute> attributes,
            IList<DomMetaElement> children,
            bool isAbstract) :
            this(name, annotation)
        {
            Define(baseType, valueType, attributes, children, isAbstract);
        }

        /// <summary>
        /// Defines a type after creating it</summary>
        /// <param name="baseType">Base type</param>
        /// <param name="valueType">Value type</param>
        /// <param name="attributes">List of type's attributes</param>
        /// <param name="children">List of type's children elements</param>
        /// <param name="isAbstract">Whether this is an abstract type</param>
        /// <remarks>The combination of separate create and define phases allows cyclic type definitions</remarks>
        public void Define(
            DomComplexType baseType, 
            DomSimpleType valueType,
            IList<DomMetaAttribute> attributes, 
            IList<DomMetaElement> children, 
            bool isAbstract)
        {
            // A null base type means the root type, so m_baseType is never null except on the root
            // itself.
            m_baseType = baseType != null ? baseType : s_baseOfAllTypes;
            m_valueType = valueType;
            // Empty or null lists keep the shared empty arrays, which are never written to;
            // Compile later replaces m_attributes and m_children with new merged arrays.
            if (attributes != null && attributes.Count > 0)
            {
                m_attributes = new DomMetaAttribute[attributes.Count];
                attributes.CopyTo(m_attributes, 0);
            }
            if (children != null && children.Count > 0)
            {
                m_children = new DomMetaElement[children.Count];
                children.CopyTo(m_children, 0);
            }

            m_isAbstract = isAbstract;
            // Decided from this type's own lists before Compile merges in inherited attributes and
            // children.
            m_isSimple = (m_attributes.Length == 0 && m_children.Length == 0);

            // Compilation needs the base type's merged attribute and child lists, so a type whose
            // base is not compiled yet waits in the base's queue and is compiled when the base is.
            // This lets types be defined in any order within a cycle of create and define calls.
            if (!m_baseType.m_isCompiled)
                m_baseType.m_uncompiledSubTypes.Add(this);
            else
                Compile();
        }

        /// <summary>
        /// Gets base type</summary>
        public DomComplexType BaseType
        {
            get { return m_baseType; }
        }

        /// <summary>
        /// Gets base type so that derived types can access s_baseOfAllTypes</summary>
        public static DomComplexType BaseOfAllTypes
        {
            get { return s_baseOfAllTypes; }
        }

        /// <summary>
        /// Gets value type</summary>
        public DomSimpleType ValueType
        {
            get { return m_valueType; }
        }

        /// <summary>
        /// Gets an array of all attributes</summary>
        public DomMetaAttribute[] Attributes
        {
            get { return m_attributes; }
        }

        /// <summary>
        /// Gets optional Id attribute, which must be unique within its container</summary>
        public DomMetaAttribute IdAttribute
        {
            get { return m_idAttribute; }
        }

        /// <summary>
        /// Gets and sets the name of the default ID attribute. If explicitly set to null, it defines
        /// there being no default ID attribute.</summary>
        public static string DefaultIdAttribute
        {
            get { return s_defaultIdAttribute; }
            set { s_defaultIdAttribute = value; }
        }


        /// <summary>
        /// Gets an array of all child elements</summary>
        public DomMetaElement[] Children
        {
            get { return m_children; }
        }

        /// <summary>
        /// Gets the number of attributes that must be defined including those inherited from
        /// base types</summary>
        public int RequiredAttributes
        {
            get { return m_requiredAttributes; }
        }

        /// <summary>
        /// Gets whether this is an abstract type</summary>
        public bool IsAbstract
        {
            get { return m_isAbstract; }
        }

        /// <summary>
        /// Gets whether this is a simple type, i.e. with no attributes or children</summary>
        public bool IsSimple
        {
            get { return m_isSimple; }
        }

        /// <summary>
        /// Checks type matching</summary>
        /// <param name="type">Type to compare with this type</param>
        /// <returns>True iff type is the same as this type or a subtype</returns>
        public bool IsAssignableFrom(DomComplexType type)
        {
            // Walks up the base chain, which ends at the root whose base type is null; a null
            // argument returns false.
            for (DomComplexType current = type; current != null; current = current.BaseType)
            {
                if (this == current)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks interface registration</summary>
        /// <returns>True iff T is registered</returns>
        public bool HasRegisteredInterface<T>() where T : class
        {
            return DomInterfaceRegistry.HasRegisteredInterface<T>(this);
        }

        /// <summary>
        /// Gets an attribute by name</summary>
        /// <param name="name">Attribute name</param>
        /// <returns>Attribute or null if it doesn't exist</returns>
        public DomMetaAttribute GetAttribute(string name)
        {
            int index = m_attributeIndex.FindIndex(name);
            if (index < 0)
                return null;
            return m_attributes[index];
        }

        /// <summary>
        /// Sets the id attribute by name</summary>
        /// <param name="idAttribute">Id attribute name</param>
        public void SetIdAttribute(string idAttribute)
        {
            m_idAttribute = GetAttribute(idAttribute);
        }

        /// <summary>
        /// Gets a child element by name</summary>
        /// <param name="name">Child element name</param>
        /// <returns>Child element or null if it doesn't exist</returns>
        public DomMetaElement GetChild(string name)
        {
            int index = m_childIndex.FindIndex(name);
            if (index < 0)
                return null;
            return m_children[index];
        }
        
        /// <summary>
        /// Get a nested descendant child element based upon a path of child element names.
        /// </summary>
        /// <param name="elementPath">A colon delimited path of child element names.</param>
        /// <returns>The child element or null if it doesn't exist.</returns>
        public DomMetaElement GetDescendant(string elementPath)
        {
            DomMetaElement element = null;
            DomComplexType type = this;
            // Splits on ':', so "a:b" finds child "a" and then child "b" of a's type. An unknown
            // name at any step returns null; an empty path looks up a child named "".
            string[] names = elementPath.Split(':');
            foreach (string childName in names)
            {
                element = type.GetChild(childName);
                if (element == null)
                    break;
                type = element.Type;
            }    
            return element;        
        }
        
        /// <summary>
        /// Looks only at this type's own annotations, not inherited ones.
        /// </summary>
        public XmlNode FindAnnotationLocal(string name)
        {
            return base.FindAnnotation(name);
        }
        
        public string FindAnnotationLocal(string elementName, string attributeName)
        {
            return base.FindAnnotation(elementName, attributeName);
        }

        #region DomType members

        /// <summary>
        /// Finds the annotation on this type or inherited by this type, for a given element name</summary>
        /// <param name="name">XmlElement name of annotation</param>
        /// <returns>Annotation element or null if not defined</returns>
        public override XmlNode FindAnnotation(string name)
        {
            // Returns the first cached match, which comes from the most derived type that has one.
            foreach (XmlNode annotation in FindAnnotations(name))
                return annotation;
            return null;
        }

        /// <summary>
        /// Finds the annotation attribute value on this type or inherited by this type, for 
        /// given element and attribute names. Returns first one found, so it obscures inherited ones</summary>
        /// <param name="elementName">XmlElement name of annotation</param>
        /// <param name="attributeName">XmlAttribute name of annotation</param>
        /// <returns>Annotation attribute value or null if not defined</returns>
        public override string FindAnnotation(string elementName, string attributeName)
        {
            foreach (XmlNode annotation in FindAnnotations(elementName))
            {
                XmlAttribute attr = annotation.Attributes[attributeName];
                if (attr != null)
                    return attr.Value;
            }
            return null;
        }

        /// <summary>
        /// Gets the annotations on this type and all inherited ones, for a given element name</summary>
        /// <param name="elementName">XmlElement name of annotation</param>
        /// <returns>IEnumerable of matching annotations. Can be empty but not null.</returns>
        public override IEnumerable<XmlNode> FindAnnotations(string elementName)
        {
            List<XmlNode> cachedAnnotations;
            // The cache is filled on first use per name and never cleared, so annotations added to
            // this type or a base type afterwards are not seen for a name already looked up.
            if (!m_cachedAnnotations.TryGetValue(elementName, out cachedAnnotations))
            {
                cachedAnnotations = CreateCachedAnnotations(elementName);
                m_cachedAnnotations.Add(elementName, cachedAnnotations);
            }
            return cachedAnnotations;
        }

        /// <summary>
        /// Gets the annotation attribute values on this type and all inherited ones, for 
        /// given element and attribute names</summary>
        /// <param name="elementName">XmlElement name of annotation</param>
        /// <param name="attributeName">XmlAttribute name of annotation</param>
        /// <returns>IEnumerable of matching annotation values. Can be empty but not null.</returns>
        public override IEnumerable<string> FindAnnotations(string elementName, string attributeName)
        {
            foreach (XmlNode annotation in FindAnnotations(elementName))
            {
                XmlAttribute attribute = annotation.Attributes[attributeName];
                if (attribute != null)
                    yield return attribute.Value;
            }
        }

        public override string ToString()
        {
            return Name.ToString();
        }

        #endregion DomType members

        #region Remapping

        /// <summary>
        /// Remaps type references in this complex type, itself, its attributes and its children</summary>
        /// <param name="typeMap">Dictionary mapping old types to new ones</param>
        /// <remarks>Operates on all base types equally, so any inherited types pointing to this one would
        /// need to be remapped too</remarks>
        public void Remap(Dictionary<DomType, DomType> typeMap)
        {
            DomType newType;
            // Only this type's own references change; base types are not walked. A mapped value
            // that is not the expected kind becomes null through the 'as' cast.
            if (typeMap.TryGetValue(m_baseType, out newType))
                m_baseType = newType as DomComplexType;
            if (m_valueType != null && typeMap.TryGetValue(m_valueType, out newType))
                m_valueType = newType as DomSimpleType;

            foreach (DomMetaAttribute attr in m_attributes)
            {
                if (typeMap.TryGetValue(attr.Type, out newType))
                    attr.Type = newType as DomSimpleType;
            }

            foreach (DomMetaElement child in m_children)
            {
                if (typeMap.TryGetValue(child.Type, out newType))
                    child.Type = newType as DomComplexType;
            }
        }

        #endregion Remapping

        #region Private methods

        /// <summary>
        /// Merges inherited attributes and children with this type's own. Runs once, and then
        /// compiles any subtypes that were waiting on this type.
        /// </summary>
        private void Compile()
        {
            if (!m_isCompiled)
            {
                List<DomMetaAttribute> allAttributes = new List<DomMetaAttribute>(m_baseType.Attributes);
                m_requiredAttributes = m_baseType.RequiredAttributes;
                // New attributes are numbered after the base type's, so an inherited attribute
                // keeps the same index in every subtype.
                int attrIndex = m_baseType.Attributes.Length;
                foreach (DomMetaAttribute attribute in m_attributes)
                {
                    // An attribute with the same name as an inherited one adds no slot; it can
                    // only override the default value, and then takes the inherited slot.
                    DomMetaAttribute found = m_baseType.GetAttribute(attribute.Name);
                    if (found == null)
                    {
                        attribute.Index = attrIndex++;
                        allAttributes.Add(attribute);
                        if (attribute.Required)
                            m_requiredAttributes++;
                    }
                    else if (found.DefaultValue != attribute.DefaultValue)
                    {
                        // override default value
                        int index = allAttributes.FindIndex(attr => attr.Name == attribute.Name);
                        // This type's own attribute object replaces the shared inherited one, so
                        // the base type and its other subtypes keep their default.
                        attribute.Index = index;
                        allAttributes[index] = attribute;
                    }
                }
                m_attributes = allAttributes.ToArray();
                m_attributeIndex = new StringIndex(m_attributes);
                // Runs after the merged index is built, so an inherited attribute with the default
                // id name can become the id attribute. A name that is not found leaves no id
                // attribute.
                SetIdAttribute(s_defaultIdAttribute);
                
                List<DomMetaElement> allChildren = new List<DomMetaElement>(m_baseType.Children);
                int childIndex = m_baseType.Children.Length;
                foreach (DomMetaElement child in m_children)
                {
                    // A child with the same name as an inherited one is dropped and the inherited
                    // one is used.
                    if (m_baseType.GetChild(child.Name) == null)
                    {
                        child.Index = childIndex++;
                        allChildren.Add(child);
                    }
                }
                m_children = allChildren.ToArray();
                m_childIndex = new StringIndex(m_children);

                // Data layout is all attributes, inherited ones first, then value, then all
                // children. For example 3 attributes, a value type and 2 children give ValueIndex
                // 3, FirstChildIndex 4 and DataLength 6; with no value type ValueIndex stays -1
                // and FirstChildIndex is 3.
                int dataIndex = m_attributes.Length;
                ValueIndex = -1;
                if (m_valueType != null)
                {
                    ValueIndex = dataIndex;
                    dataIndex++;
                }
                FirstChildIndex = dataIndex;
                dataIndex += m_children.Length;
                DataLength = dataIndex;
                // Marked compiled before the waiting subtypes compile, because they read this
                // type's merged lists and check m_isCompiled.
                m_isCompiled = true;
                
                ParseAnnotation();
                foreach (DomComplexType type in m_uncompiledSubTypes)
                    type.Compile();
                // Set to null after use, since compiled types never queue subtypes again.
                m_uncompiledSubTypes = null;
            }
        }

        private void ParseAnnotation()
        {
            // Handles attribute and element annotations that mark items mutable, and a name of the
            // form "child:constraint" that attaches the annotation's value to that child as an
            // xPathExpression attribute node.
            foreach (XmlNode annot in Annotation)
            {
                if (annot.Name == AttributeElement)
                {
                    DomMetaElement constrainer = null;
                    DomMetaAttribute constrainee = null;
                    string constraintXPath = null;
                    bool isMutable = false;
                    foreach (XmlAttribute attr in annot.Attributes)
                    {
                        if (attr.Name == NameAttribute)
                        {
                            string[] pathParts = attr.Value.Split(':');
                            // "x:constraint" refers to child x; any other name, including one with
                            // a colon, is looked up as an attribute by its full text.
                            if (pathParts.Length > 1 && pathParts[1] == "constraint")
                            {
                                constrainer = GetChild(pathParts[0]);
                            }
                            else
                            {
                                constrainee = GetAttribute(attr.Value);
                            }
                        }
                        else if (attr.Name == ValueAttribute)
                        {
                            constraintXPath = attr.Value;
                        }
                        else if (attr.Name == MutableAttribute)
                        {
                            // Only "true" in any letter case counts; a missing or other value
                            // leaves the item not mutable.
                            isMutable = string.Equals(attr.Value, "true", StringComparison.OrdinalIgnoreCase);
                        }
                    }
                    
                    if (constrainee != null)
                        constrainee.Mutable = isMutable;
                    
                    if (constrainer != null)
                    {
                        XmlNode constraintAnnotation = annot.OwnerDocument.CreateNode(XmlNodeType.Attribute, "xPathExpression", string.Empty);
                        constraintAnnotation.Value = constraintXPath;
                        constrainer.Annotation.Add(constraintAnnotation);
                    }
                }
                else if (annot.Name == ElementElement)
                {
                    DomMetaElement element = null;
                    bool isMutable = false;
                    foreach (XmlAttribute attr in annot.Attributes)
                    {
                        if (attr.Name == NameAttribute)
                        {
                            element = GetChild(attr.Value);
                        }
                        else if (attr.Name == MutableAttribute)
                        {
                            isMutable = string.Equals(attr.Value, "true", StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    if (element != null)
                        element.Mutable = isMutable;
                }
            }
        }

        private List<XmlNode> CreateCachedAnnotations(string elementName)
        {
            List<XmlNode> allAnnotations = new List<XmlNode>();
            // collected from this type up through its base types, so the most derived ones come first
            for (DomComplexType type = this; type != null; type = type.m_baseType)
            {
                foreach (XmlNode annotation in type.Annotation)
                {
                    if (annotation.LocalName == elementName)
                        allAnnotations.Add(annotation);
                }
            }
            return allAnnotations;
        }

        #endregion Private methods

        #region Private StringIndex class
        private class StringIndex
        {
            /// <summary>
            /// Shared by all types that have not compiled their own attribute or child index;
            /// FindIndex on it always returns -1.
            /// </summary>
            public static readonly StringIndex EmptyIndex = new StringIndex(new DomMetaRef[0]);

            private struct StringInfo : IComparable<StringInfo>
            {
                public string String;
                public int Index;

                //consructors
                public StringInfo(string s, int index)
                {
                    String = s;
                    Index = index;
                }

                // overrides
                public int CompareTo(StringInfo other)
                {
                    // Uses culture-sensitive string comparison, and FindIndex uses the same
                    // comparison, so the sort order and the search agree.
                    return String.CompareTo(other.String);
                }
            }
            // constructors

            // builds a sorted index of the names of the given meta elements
            public StringIndex(ICollection<DomMetaRef> domMetaRefs)
            {
                m_strings = new StringInfo[domMetaRefs.Count];
                int index = 0;
                foreach (DomMetaRef meta in domMetaRefs)
                {
                    // Keeps the original position so a search on the sorted names still returns
                    // the index into the unsorted array.
                    m_strings[index] = new StringInfo(meta.Name, index);
                    index++;
                }
                Array.Sort(m_strings);
            }

            // Binary search
            public int FindIndex(string searchString)
            {
                int low = 0;
                int high = m_strings.Length;
                // Searches the half-open range [low, high); returns -1 when the range is empty.
                // With duplicate names any one of them may be found.
                while (low != high)
                {
                    int mid = (low + high) / 2;
                    int result = m_strings[mid].String.CompareTo(searchString);
                    if (result < 0)
                    {
                        low = mid + 1;
                    }
                    else if (result > 0)
                    {
                        high = mid;
                    }
                    else
                    {
                        return m_strings[mid].Index;
                    }
                }
                return -1;
            }

            private StringInfo[] m_strings;
        }
        #endregion StringIndex class

        #region Private members

        // fields
        private DomComplexType m_baseType;
        private DomSimpleType m_valueType;
        private DomMetaAttribute[] m_attributes; // array of attributes and their matching data types
        private StringIndex m_attributeIndex;    // index of index-names of attributes
        private DomMetaElement[] m_children;     // array of child elements and their matching child types
        private StringIndex m_childIndex;        // index of index-names of child elements
        private int m_requiredAttributes;  // number of required attributes
        private DomMetaAttribute m_idAttribute;   // the id attribute or null
        private bool m_isAbstract;
        private bool m_isSimple;

        private List<DomComplexType> m_uncompiledSubTypes = new List<DomComplexType>();
        private Dictionary<string, List<XmlNode>> m_cachedAnnotations = new Dictionary<string, List<XmlNode>>();

        private bool m_isCompiled;

        private static DomComplexType s_baseOfAllTypes;

        private static DomMetaAttribute[] s_emptyAttributes;
        private static DomMetaElement[] s_emptyChildren;
        
        /// <summary>
        /// Name of the type attribute that controls default ID behavior. If set to null,
        /// there is no default ID behavior</summary>
        private static string s_defaultIdAttribute;

        /// <summary>
        /// Runs before any type exists, so the root can be built with the special constructor,
        /// which reads the empty arrays and the empty index.
        /// </summary>
        static DomComplexType()
        {
            s_defaultIdAttribute = NameAttribute;

            s_emptyAttributes = new DomMetaAttribute[0];
            s_emptyChildren = new DomMetaElement[0];
            
            s_baseOfAllTypes = new DomComplexType(new XmlQualifiedName("object", "Pridaren.Dom"), new XmlNode[0]);
            // Unset after construction because the constructor set the root's base to
            // s_baseOfAllTypes, which was still null then anyway; null here ends every walk up the
            // base chain.
            s_baseOfAllTypes.m_baseType = null; // by definition
            // Marked compiled so types deriving from the root compile at once in Define instead of
            // waiting.
            s_baseOfAllTypes.m_isCompiled = true;
        }

        #endregion Private members
    }
}
