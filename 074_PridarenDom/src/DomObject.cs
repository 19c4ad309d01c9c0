using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using Sce.Atf;
using Pridaren.Collections;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// Represents a node in the Dom object tree. A Dom object is an instance of a
    /// complex Dom type and represents an abstract of an arbitrary domain.</summary>
    public sealed class DomObject : IXPathNavigable
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="type">Complex Dom type</param>
        /// <exception cref="ArgumentNullException">If type is null</exception>
        /// <exception cref="InvalidOperationException">If type is abstract</exception>
        public DomObject(DomComplexType type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            else if (type.IsAbstract)
            {
                throw new InvalidOperationException("Can't instantiate abstract type");
            }

            m_type = type;
            m_data = new object[type.DataLength];
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="metaElement">Child meta element</param>
        public DomObject(DomMetaElement metaElement) : this(metaElement, metaElement.Type)
        {
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <param name="type">Complex Dom type derived from meta element type</param>
        public DomObject(DomMetaElement metaElement, DomComplexType type)
            : this(type)
        {
            if (!metaElement.Type.IsAssignableFrom(m_type))
            {
                throw new InvalidOperationException("Incompatible element type");
            }

            SetMetaElement(metaElement);
        }

        /// <summary>
        /// Gets the Dom complex type of this Dom object</summary>
        public DomComplexType Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Gets the meta element of this Dom object; Null if this is a root instance</summary>
        public DomMetaElement MetaElement
        {
            get { return m_metaElement; }
        }

        /// <summary>
        /// Gets or sets the simple value of this Dom object as an instance of the simple Dom type; 
        /// Null if not assigned</summary>
        public object Value
        {
            get { return GetValue(); }

            set
            {
                DomSimpleType valueType = Type.ValueType;
                if (valueType == null)
                {
                    throw new InvalidOperationException("Dom object can't hold value");
                }

                // The comparison uses the effective value, which includes the type default.
                // Assigning a value equal to the default therefore does nothing, even when no
                // local value is stored.
                object oldValue = GetValue();
                if (valueType.AreEqual(oldValue, value))
                {
                    return;
                }

                // Validation happens before the fixed-value check, so an invalid value throws from
                // Validate even on a fixed element.
                valueType.Validate(value);

                // A meta element with a fixed value locks the value. SetMetaElement already stored
                // that value, and any real change is refused here.
                if (m_metaElement != null && m_metaElement.FixedValue != null)
                {
                    throw new InvalidOperationException("Attribute has fixed value");
                }

                ValueEventArgs e = new ValueEventArgs(this, oldValue, value);

                // Broadcast "change" event from collection if this object is rooted in one
                if (m_collection != null)
                {
                    // Collection handlers run before the store and may replace e.NewValue.
                    m_collection.OnValueChanging(e);
                }

                // See if handler(s) changed the new value, and make change silently               
                SetValue(e.NewValue);

                // Broadcast change to any DOM object listeners depending on value
                OnValueChanged(e);

                // Broadcast "changed" event from collection if this object is rooted in one
                if (m_collection != null)
                {
                    m_collection.OnValueChanged(e);
                }
            }
        }

        /// <summary>
        /// Gets whether the meta element or type of this object has a value that is the default</summary>
        public bool IsValueDefault
        {
            // True when no local value is stored. The Value getter may still return a non-null
            // type default in that case.
            get { return (GetLocalValue() == null); }
        }

        /// <summary>
        /// Sets this element's value to the provided value, but only if IsValueDefault is true</summary>
        /// <param name="value">New value, which may be null</param>
        public void SetValueIfDefault(object value)
        {
            if (IsValueDefault)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Gets the parent of this Dom object, or null if this is a root object</summary>
        public DomObject Parent
        {
            get { return m_parent; }
        }

        /// <summary>
        /// Gets this object's id, or null if not assigned. This is a convenience property that 
        ///  gets whatever attribute created this Dom schema type as an id type, if any attribute
        ///  did indeed express this.
        /// See DomSchemaLoader.Load for more details.</summary>
        public string Id
        {
            get
            {
                if (m_type.IdAttribute != null)
                {
                    // The id slot stores the id as a string. A non-string value gives null, and so
                    // does an unset slot, because the default is not consulted.
                    return (m_data[m_type.IdAttribute.Index] as string);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets whether the object has any child elements</summary>
        public bool HasChildren
        {
            get
            {
                // Stops at the first child, so it never walks every slot.
                foreach (DomObject child in Children)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets an enumerable through all the child DomObjects of this object</summary>
        public IEnumerable<DomObject> Children
        {
            get { return new ChildEnumerator(m_data, m_type.FirstChildIndex); }
        }

        /// <summary>
        /// Gets or sets the state of this object as a flattened array of all the attributes, in order 
        /// by meta element type; the state may also contain the simple value right after the
        /// attributes if the type contains a value type. NOTE: This "state" value is fragile and should only be used
        /// in the context of memento and rolling back if a command fails.</summary>
        public object State
        {
            // Returns a shallow copy of the whole data array: attributes, value slot and
            // child-list slots. Child objects are shared, not copied.
            get { return m_data.Clone(); }

            set
            {
                // The array must come from the State getter of an object with the same type. Its
                // layout is used directly: attribute i at index i, and the simple value at
                // attributes.Length.
                object[] originalData = (object[])value;
                DomMetaAttribute[] attributes = m_type.Attributes;

                // set the value first. This is important for types like a Color
                if (Type.ValueType != null)
                {
                    Value = originalData[attributes.Length];
                }

                // now set the other attributes that were cached
                for (int i = 0; i < attributes.Length; i++)
                {
                    // Each attribute goes through SetAttribute, so unchanged attributes are
                    // skipped and changed ones raise events. Child-list slots in the saved array
                    // are never restored.
                    SetAttribute(attributes[i], originalData[i]);
                }
            }
        }

        /// <summary>
        /// Gets the collection that this object is a root of; may be null if not a root
        /// of any collection</summary>
        public DomCollection Collection
        {
            get { return m_collection; }
        }

        /// <summary>
        /// Gets the repository that this object is in; may be null if not a root
        /// of any repository</summary>
        public DomRepository Repository
        {
            get
            {
                if (m_collection == null)
                {
                    return null;
                }

                return m_collection.Repository;
            }
        }

        /// <summary>
        /// Like GetClassMetaAttribute, but returns null instead of throwing an exception if the
        /// provided meta attribute doesn't exist for this Dom object type</summary>
        /// <param name="metaAttribute">Meta attribute to lookup in this object's complex type</param>
        /// <returns>Internally-cached meta attribute from this object's complex type, or null if not found</returns>
        public DomMetaAttribute TryGetClassMetaAttribute(DomMetaAttribute metaAttribute)
        {
            // This is an identity check on the index slot, in this type or a base type: a type
            // that overrides an inherited default holds its own attribute in that slot, which the
            // inherited one finds. A meta attribute from another type, or one with the same name
            // but a different instance, is not found. The index bound keeps the lookup from
            // throwing for foreign attributes.
            for (DomComplexType type = m_type; metaAttribute != null && type != null && metaAttribute.Index < type.Attributes.Length; type = type.BaseType)
            {
                DomMetaAttribute cachedAttribute = type.Attributes[metaAttribute.Index];
                if (cachedAttribute == metaAttribute)
                {
                    return m_type.Attributes[metaAttribute.Index];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the value of the given attribute or null if the attribute doesn't exist</summary>
        /// <param name="attributeName">Attribute name</param>
        /// <returns>Attribute</returns>
        public object TryGetAttribute(string attributeName)
        {
            DomMetaAttribute metaAttribute = m_type.GetAttribute(attributeName);
            return TryGetAttribute(metaAttribute);
        }

        /// <summary>
        /// Gets the value of the given attribute or null if the attribute doesn't exist
        /// If a meta attribute that is not a part of this DomObject's type is passed in, null is returned rather than an exception</summary>
        /// <param name="metaAttribute">Meta attribute</param>
        /// <returns>Attribute value</returns>
        public object TryGetAttribute(DomMetaAttribute metaAttribute)
        {
            object value = null;
            if (metaAttribute != null)
            {
                DomMetaAttribute classMetaAttribute = TryGetClassMetaAttribute(metaAttribute);
                if (classMetaAttribute != null)
                {                   
                    // A null slot means the attribute holds its default, so the meta attribute's
                    // DefaultValue is returned instead.
                    value = m_data[classMetaAttribute.Index];
                    if (value == null)
                    {
                        value = classMetaAttribute.DefaultValue;
                    }
                }
            }
            return value;
        }
    
        /// <summary>
        /// Gets the value of the given attribute</summary>
        /// <param name="attributeName">Attribute name</param>
        /// <returns>Attribute value</returns>
        /// <exception cref="InvalidOperationException">If attribute doesn't exist for this Dom object type</exception>
        public object GetAttribute(string attributeName)
        {
            DomMetaAttribute metaAttribute = m_type.GetAttribute(attributeName);
            return GetAttribute(metaAttribute);
        }

        /// <summary>
        /// Gets the value of the given attribute</summary>
        /// <param name="metaAttribute">Meta attribute</param>
        /// <returns>Attribute value</returns>
        /// <exception cref="InvalidOperationException">If attribute doesn't exist for this Dom object type</exception>
        public object GetAttribute(DomMetaAttribute metaAttribute)
        {
            // Throws InvalidOperationException for an attribute that is not in this object's type.
            DomMetaAttribute classMetaAttribute = GetClassMetaAttribute(metaAttribute);

            object value = m_data[classMetaAttribute.Index];
            if (value == null)
            {
                return classMetaAttribute.DefaultValue;
            }

            return value;
        }

        /// <summary>
        /// Gets the initial attribute value of the given attribute if the value is different from the
        /// attribute default value or null otherwise</summary>
        /// <param name="metaAttribute">Meta attribute</param>
        /// <returns>Initial attribute value if different from default; otherwise null</returns>
        public object GetAttributeInitialValue(DomMetaAttribute metaAttribute)
        {
            // A root object has no parent annotations to read initial values from.
            if (Parent == null)
            {
                return null;
            }

            return GetAttributeInitialValue(metaAttribute, this, Parent.Type);
        }

        /// <summary>
        /// Gets the initial attribute value for a child dom object</summary>
        /// <param name="metaAttribute">The child meta attribute we are looking for</param>
        /// <param name="child">The child dom object</param>
        /// <param name="parentType">The parent type</param>
        /// <returns>The initial attribute value if there is one defined on the parent type or null</returns>
        private static object GetAttributeInitialValue(DomMetaAttribute metaAttribute, DomObject child, DomComplexType parentType)
        {
            // Initial values are keyed by the child's element name, so a child without a meta
            // element has none.
            if (child.MetaElement == null)
            {
                return null;
            }

            object initialValue = null;

            // this specifies the editor property name
            bool editorSpecified = true;
            string name = parentType.FindAnnotationLocal("pridaren.dom.editors.element", "name");
            if (name == null)
            {
                name = parentType.FindAnnotationLocal("pridaren.dom.element", "name");
                editorSpecified = false;
            }

            // Initial values apply only when the parent's annotation names this child's element.
            if (name == child.MetaElement.Name)
            {
                string pattern = editorSpecified ? "pridaren.dom.editors.element" : "pridaren.dom.element";
                string initValues = parentType.FindAnnotationLocal(pattern, "initValue");
                if (initValues != null)
                {
                    // initValue holds "key=value" pairs separated by ':'. For example,
                    // "width=10:height=4" gives width → "10" and height → "4". Keys are trimmed
                    // but values are not.
                    string[] split = initValues.Split(':');
                    foreach (string initValue in split)
                    {
                        // parse
                        int equals = initValue.IndexOf('=');
                        // Each pair is expected to contain '='. With equals at -1, Substring(0,
                        // -1) throws ArgumentOutOfRangeException.
                        string key = initValue.Substring(0, equals).Trim();
                        string value = initValue.Substring(equals + 1);

                        if (key == metaAttribute.Name)
                        {
                            // The text is converted by the attribute's own type, and the first
                            // matching key wins.
                            initialValue = metaAttribute.Type.Convert(value);
                            break;
                        }
                    }
                }
            }

            return initialValue;
        }

        /// <summary>
        /// Gets child attributes, as an enumeration of pairs of meta attribute and attribute
        /// value, for the attributes that are available for this Dom object.</summary>
        /// <returns>Child attributes</returns>
        public ICollection<Pair<DomMetaAttribute, object>> GetAttributes()
        {
            List<Pair<DomMetaAttribute, object>> attributes = new List<Pair<DomMetaAttribute, object>>();

            foreach (DomMetaAttribute metaAttribute in m_type.Attributes)
            {
                object value = GetAttribute(metaAttribute);
                // GetAttribute has already substituted the default, so this check applies only
                // when DefaultValue is itself null.
                if (value == null)
                {
                    value = metaAttribute.DefaultValue;
                }

                attributes.Add(new Pair<DomMetaAttribute, object>(metaAttribute, value));
            }

            return attributes;
        }

        /// <summary>
        /// Gets whether an attribute is set to its default value, which means its internally-stored
        /// value is null.</summary>
        /// <param name="metaAttribute">Meta attribute</param>
        /// <returns>True iff attribute is set to its default value</returns>
        /// <exception cref="InvalidOperationException">If attribute doesn't exist for this Dom object type</exception>
        public bool IsAttributeSetToDefault(DomMetaAttribute metaAttribute)
        {
            metaAttribute = GetClassMetaAttribute(metaAttribute);

            // return whether attribute is set to its default, which means its internally-stored
            // value is null
            object internallyStoredValue = m_data[metaAttribute.Index];
            return internallyStoredValue == null;
        }

        /// <summary>
        /// Sets this attribute's value to the provided value, but only if IsAttributeSetToDefault is true</summary>
        /// <param name="metaAttribute">Meta attribute to lookup in this Dom object's type</param>
        /// <param name="value">New value, which may be null</param>
        /// <exception cref="InvalidOperationException">If attribute doesn't exist for this Dom object type</exception>
        public void SetAttributeIfDefault(DomMetaAttribute metaAttribute, object value)
        {
            if (IsAttributeSetToDefault(metaAttribute))
            {
                SetAttribute(metaAttribute, value);
            }
        }

        /// <summary>
        /// Sets the value of the given attribute</summary>
        /// <param name="attributeName">Attribute</param>
        /// <param name="value">Attribute value</param>
        /// <exception cref="InvalidOperationException">If attribute doesn't exist for this Dom object type</exception>
        public void SetAttribute(string attributeName, object value)
        {
            DomMetaAttribute metaAttribute = m_type.GetAttribute(attributeName);
            SetAttribute(metaAttribute, value);
        }

        /// <summary>
        /// Sets the value of the given attribute</summary>
        /// <param name="metaAttribute">Meta attribute</param>
        /// <param name="value">Attribute value</param>
        /// <exception cref="InvalidOperationException">If attribute doesn't exist for this Dom object type</exception>
        public void SetAttribute(DomMetaAttribute metaAttribute, object value)
        {
            metaAttribute = GetClassMetaAttribute(metaAttribute);
            // The value is validated before the fixed-value check, so an invalid value throws even
            // on a fixed attribute.
            metaAttribute.Type.Validate(value);

            // A fixed attribute accepts only its fixed value, and only as a no-op. Any other value
            // throws.
            if (metaAttribute.FixedValue != null)
            {
                if (metaAttribute.FixedValue.Equals(value))
                {
                    return;
                }
                else
                {
                    throw new InvalidOperationException("Attribute has fixed value");
                }
            }

            // get the old value
            object oldValue = m_data[metaAttribute.Index];
            if (oldValue == null)
            {
                oldValue = metaAttribute.DefaultValue;
            }

            // if old value = new value then no need to continue
            if (object.Equals(oldValue, value))
            {
                return;
            }

            // ensure value is unique within namer, if there is one
            if (metaAttribute == m_type.IdAttribute && m_collection != null && m_collection.Namer != null)
            {
                string id = string.Empty;
                if (value != null)
                    id = value.ToString();
                // The namer may return a different id than the one requested. That renamed id is
                // the value reported to handlers and stored.
                value = m_collection.Namer.MakeUnique(this, id);
            }

            AttributeEventArgs e = new AttributeEventArgs(this, metaAttribute, oldValue, value);

            // Broadcast "change" event from collection if this object is rooted in one
            if (m_collection != null)
            {
                // Collection handlers run before the store and may replace e.NewValue.
                m_collection.OnAttributeChanging(e);
            }

            // See if handler(s) changed the new value, and make change silently
            m_data[metaAttribute.Index] = e.NewValue;
            
            // special handling for uri attribute
            if (metaAttribute.Type.Type == typeof(DomUri))
            {
                DomUri oldUri = oldValue as DomUri;
                if (oldUri != null)
                    oldUri.SetParent(null, null);

                DomUri newUri = value as DomUri;
                if (newUri != null)
                    newUri.SetParent(this, metaAttribute);
            }

            // Object listeners are notified after the store and before the collection's "changed"
            // event.
            OnAttributeChanged(e);

            // Broadcast change event from collection if this object is rooted in one
            if (m_collection != null)
            {
                m_collection.OnAttributeChanged(e);
            }
        }

        /// <summary>
        /// Records a DomUri that refers to this Dom object</summary>
        /// <param name="reference">Reference</param>
        internal void AddReference(DomUri reference)
        {
            ReferenceList references = GetCachedListener<ReferenceList>(ReferenceListId);
            if (references == null)
            {
                references = new ReferenceList();
                CacheListener(references, ReferenceListId);
            }
            references.AddReference(reference);
        }

        internal void RemoveReference(DomUri reference)
        {
            ReferenceList references = GetCachedListener<ReferenceList>(ReferenceListId);
            if (references != null)
            {
                references.RemoveReference(reference);
            }
        }

        /// <summary>
        /// Gets the DomUris that refer to this Dom object</summary>
        /// <returns>DomUris referring to this Dom object; empty if there are none</returns>
        public IEnumerable<DomUri> GetReferences()
        {
            ReferenceList references = GetCachedListener<ReferenceList>(ReferenceListId);
            if (references != null)
            {
                return references.GetReferences();
            }

            return s_emptyDomUriArray;
        }

        /// <summary>
        /// Gets whether a child type and meta element are compatible for this Dom object to be a parent of</summary>
        /// <param name="childType">Child Dom object type</param>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>True iff provided child type and meta element are compatible
        /// for this Dom object to parent</returns>
        public bool CanParent(DomComplexType childType, DomMetaElement metaElement)
        {
            // check if we have reached the max number of occurrences for this meta element
            if (GetChildList(metaElement).Count == metaElement.MaxOccurs)
            {
                return false;
            }

            // The child's type may be the element's type or a type derived from it.
            if (!metaElement.Type.IsAssignableFrom(childType))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets whether this object can parent the given child</summary>
        /// <param name="child">Child Dom object</param>
        /// <returns>True iff object can parent the given child</returns>
        public bool CanParent(DomObject child)
        {
            // we shouldn't be able to parent a type if we are one of its descendants
            return CanParent(child.Type) && !IsDescendantOf(child);
        }

        /// <summary>
        /// Gets whether this object can parent the given child with the given meta element</summary>
        /// <param name="child">Child Dom object</param>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>True iff object can parent the given child with the given meta element</returns>
        public bool CanParent(DomObject child, DomMetaElement metaElement)
        {
            // we shouldn't be able to parent a type if we are one of its descendants
            return CanParent(child.Type, metaElement) && !IsDescendantOf(child);
        }

        /// <summary>
        /// Gets whether this object is a descendant of the provided child object</summary>
        /// <param name="child">Child</param>
        /// <returns>True iff this object is a descendant of the provided child object</returns>
        public bool IsDescendantOf(DomObject child)
        {
            // The walk starts at this object, so an object counts as a descendant of itself.
            for (DomObject parent = this; parent != null; parent = parent.Parent)
            {
                if (parent == child)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the path from this Dom object to the root Dom object (child to parent)</summary>
        /// <returns>Path of Dom objects from this Dom object to the root Dom object</returns>
        public ICollection<DomObject> GetPath()
        {
            List<DomObject> path = new List<DomObject>();
            for (DomObject node = this; node != null; node = node.Parent)
            {
                path.Add(node);
            }
            // Nodes are collected child first and then reversed, so the result starts at the root
            // and ends at this object.
            path.Reverse();
            return path;
        }

        /// <summary>
        /// Gets whether any meta element of this Dom object's type can parent the provided
        /// child type</summary>
        /// <param name="childType">Child Dom complex type</param>
        /// <returns>True iff some meta element of this Dom object's type is compatible
        /// with the provided child type</returns>
        public bool CanParent(DomComplexType childType)
        {
            // Returns true if any child element slot would accept the type and still has room
            // below its MaxOccurs.
            foreach (DomMetaElement element in m_type.Children)
            {
                if (CanParent(childType, element))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the meta element of this Dom object's type that matches the given name or null if
        /// not found or it exists but it's not compatible with this Dom object</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>Cached meta element from this Dom object's type or null if not found</returns>
        public DomMetaElement TryGetClassMetaElement(DomMetaElement metaElement)
        {
            // The fast path is an identity match at the same index. The index bound keeps a
            // foreign element from throwing.
            if (metaElement != null && metaElement.Index < m_type.Children.Length)
            {
                // do the optimized new type lookup...if successful, it must be compatible
                DomMetaElement cachedElement = m_type.Children[metaElement.Index];
                if (cachedElement == metaElement)
                {
                    return cachedElement;
                }

                // do the name based lookup. we can't really skip this because the type may not be
                // what we think it is (through IsAssignable, we derived types may be used too)
                cachedElement = m_type.GetChild(metaElement.Name);
                if (cachedElement != null && cachedElement.Type.IsAssignableFrom(metaElement.Type))
                {
                    // don't update the index because the type of this may be different and 
                    // hance have a different layout in the children array
                    return cachedElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the first child for the given child name or null if the child doesn't exist</summary>
        /// <param name="childName">Child name</param>
        /// <returns>First child for the given child name or null if the child doesn't exist</returns>
        public DomObject GetChild(string childName)
        {
            return GetChild(m_type.GetChild(childName));
        }

        /// <summary>
        /// Tries to get the first child for the given child name, or returns null if either  
        ///  (a) the child meta element
        ///  (b) the child
        /// do not exist</summary>
        /// <param name="childName">Child name</param>
        /// <returns>First child or null if not found</returns>
        public DomObject TryGetChild(string childName)
        {
            DomMetaElement metaElement = m_type.GetChild(childName);
            if (metaElement == null)
            {
                return null;
            }

            return GetChild(metaElement);
        }

        /// <summary>
        /// Gets the first child for the given child meta element</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>Child or null</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        public DomObject GetChild(DomMetaElement metaElement)
        {
            IList<DomObject> children = GetChildList(metaElement);
            if (children.Count > 0)
            {
                return children[0];
            }

            return null;
        }

        /// <summary>
        /// Gets the list of all children for the given child name</summary>
        /// <param name="childName">Child name</param>
        /// <returns>List of all children for the given child name</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        public IList<DomObject> GetChildren(string childName)
        {
            return GetChildren(m_type.GetChild(childName));
        }

        /// <summary>
        /// Tries to get the list of all children for the given child name, or returns an
        /// empty list if either
        ///  (a) the child meta element
        ///  (b) the children
        /// do not exist</summary>
        /// <param name="childName">Child name</param>
        /// <returns>List of all children or empty list if not found</returns>
        public IList<DomObject> TryGetChildren(string childName)
        {
            DomMetaElement metaElement = m_type.GetChild(childName);
            if (metaElement == null)
            {
                // An unknown element name yields a new empty array. It is read-only, so Add on it
                // throws.
                return new DomObject[0];
            }

            return GetChildren(metaElement);
        }

        /// <summary>
        /// Gets the list of all children for the given child meta element</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>List of all children for the given child meta element</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        public IList<DomObject> GetChildren(DomMetaElement metaElement)
        {
            return GetChildList(metaElement);
        }

        /// <summary>
        /// Creates a child object for the given child name and no children or attributes</summary>
        /// <param name="childName">Child name</param>
        /// <returns>Child object</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        public DomObject CreateChild(string childName)
        {
            DomMetaElement metaElement = m_type.GetChild(childName);
            return CreateChild(metaElement);
        }

        /// <summary>
        /// Creates a child object for the given child meta element and no children</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>Child object</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        public DomObject CreateChild(DomMetaElement metaElement)
        {
            // The child is not attached to this object. Initial values from this object's
            // annotations are applied now, so the child is ready to add later.
            DomObject child = new DomObject(metaElement);
            SetChildAttributesToDefaults(child);

            // this is what schema says; we don't add child because we don't know where
            return child;
        }

        /// <summary>
        /// Gets the first child of the given child name or, if there isn't one, creates it and adds
        ///  it to this object, returning the child</summary>
        /// <param name="childName">Child name</param>
        /// <returns>First child or newly created child if first child was null</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        /// <remarks>This should only be used when code expects the child to not yet exist
        /// and be potentially high overhead, such as rebuilding a surface.</remarks>
        public DomObject GetOrCreateChild(string childName)
        {
            DomMetaElement metaElement = m_type.GetChild(childName);
            return GetOrCreateChild(metaElement);           
        }

        /// <summary>
        /// Gets the first child of the given child meta element or, if there isn't one, creates it and
        /// adds it to this object, returning the child</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <returns>First child or newly created child if first child was null</returns>
        /// <exception cref="InvalidOperationException">If Dom object's type doesn't have the child meta element</exception>
        /// <remarks>This should only be used when code expects the child to not yet exist
        /// and be potentially high overhead, such as rebuilding a surface.</remarks>
        public DomObject GetOrCreateChild(DomMetaElement metaElement)
        {
            IList<DomObject> children = GetChildList(metaElement);
            // The child is created and added only when the element has no children yet. Otherwise
            // the existing first child is returned untouched.
            if (children.Count == 0)
            {
                DomObject newChild = new DomObject(metaElement);
                children.Add(newChild);

                // if we did create a child, we need to set the defaults. set it here; we don't do it for
                // CreateChild since there we add the child programmatically later
                SetChildAttributesToDefaults(newChild);
            }

            return children[0];
        }

        /// <summary>
        /// Adds a child object using the same (inferred) child meta element that was
        /// used to create it</summary>
        /// <param name="childName">Child name</param>
        /// <param name="child">Child object</param>
        /// <exception cref="InvalidOperationException">If child count of meta element
        /// equals or exceeds the maximum allowed by the meta element, or if child
        /// type isn't compatible with this object's child meta element, or if child object
        /// already has a parent</exception>
        /// <see cref="CanParent(DomComplexType, DomMetaElement)"/>
        /// <see cref="DomMetaElement.MaxOccurs"/>
        /// <seealso cref="DomObject.MetaElement"/>
        /// <seealso cref="DomMetaElement.Type"/>
        /// <seealso cref="DomObject.Parent"/>
        public void AddChild(string childName, DomObject child)
        {
            DomMetaElement metaElement = m_type.GetChild(childName);
            AddChild(metaElement, child);
        }

        /// <summary>
        /// Adds a child meta element to this object within the exact same context as
        /// the meta element used to construct the child object originally</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <param name="child">Child object</param>
        /// <exception cref="InvalidOperationException">If child count of meta element
        /// equals or exceeds the maximum allowed by the meta element, or if child
        /// type isn't compatible with this object's child meta element, or if child object
        /// already has a parent</exception>
        /// <seealso cref="CanParent(DomComplexType, DomMetaElement)"/>
        /// <seealso cref="DomMetaElement.MaxOccurs"/>
        /// <seealso cref="DomObject.Parent"/>
        public void AddChild(DomMetaElement metaElement, DomObject child)
        {
            IList<DomObject> children = GetChildList(metaElement);
            children.Add(child);
        }

        /// <summary>
        /// Inserts a child DomObject at a specific index using the same (inferred) child meta element that was
        /// used to create it</summary>
        /// <param name="childName">Child name</param>
        /// <param name="index">The index at which the child is inserted</param>
        /// <param name="child">Child object</param>
        /// <exception cref="InvalidOperationException">If child count of meta element
        /// equals or exceeds the maximum allowed by the meta element, or if child
        /// type isn't compatible with this object's child meta element, or if child object
        /// already has a parent</exception>
        /// <see cref="CanParent(DomComplexType, DomMetaElement)"/>
        /// <see cref="DomMetaElement.MaxOccurs"/>
        /// <seealso cref="DomObject.MetaElement"/>
        /// <seealso cref="DomMetaElement.Type"/>
        /// <seealso cref="DomObject.Parent"/>
        public void InsertChild(string childName, int index, DomObject child)
        {
            DomMetaElement metaElement = m_type.GetChild(childName);
            InsertChild(metaElement, index, child);
        }

        /// <summary>
        /// Inserts a child meta element to this object at a specific index within the exact same context as
        /// the meta element used to construct the child object originally</summary>
        /// <param name="metaElement">Child meta element</param>
        /// <param name="index">The index at which the child is inserted</param>
        /// <param name="child">Child object</param>
        /// <exception cref="InvalidOperationException">If child count of meta element
        /// equals or exceeds the maximum allowed by the meta element, or if child
        /// type isn't compatible with this object's child meta element, or if child object
        /// already has a parent</exception>
        /// <seealso cref="CanParent(DomComplexType, DomMetaElement)"/>
        /// <seealso cref="DomMetaElement.MaxOccurs"/>
        /// <seealso cref="DomObject.Parent"/>
        public void InsertChild(DomMetaElement metaElement, int index, DomObject child)
        {
            IList<DomObject> children = GetChildList(metaElement);
            children.Insert(index, child);
        }

        /// <summary>
        /// Removes a child object using the same (inferred) child meta element that was
        /// used to create it</summary>
        /// <param name="child">Child object</param>
        /// <exception cref="InvalidOperationException">If child isn't actually a child
        /// of this object</exception>
        /// <remarks>The repo will assert if you try to remove root-level instances. This method
        /// just removes the child object, ignoring things like proper dependency handle
        /// and schema checking.
        /// Note that the behavior of RemoveChild is undefined if the child's MetaElement
        /// is changed from the time it is added to the time it is removed.
        /// </remarks>
        public void RemoveChild(DomObject child)
        {
            // The child's own MetaElement selects the list. If it is null, or changed since the
            // child was added, the lookup refers to a different slot or throws.
            IList<DomObject> children = GetChildList(child.MetaElement);
            children.Remove(child);
        }

        /// <summary>
        /// Removes a child object using the same (inferred) child meta element that was
        /// used to create it</summary>
        /// <param name="child">Child object</param>
        /// <exception cref="InvalidOperationException">If child isn't actually a child
        /// of this object</exception>
        /// <remarks>The repo will assert if you try to remove root-level instances. This method
        /// just removes the child object, ignoring things like proper dependency handle
        /// and schema checking.</remarks>
        public void RemoveChild(DomObject child, DomMetaElement metaElement)
        {
            IList<DomObject> children = GetChildList(metaElement);
            children.Remove(child);
        }

        /// <summary>
        /// Gets whether the two DomObjects are equal to each other in type, value, and attribute value</summary>
        /// <param name="obj1">First DomObject to compare</param>
        /// <param name="obj2">Second DomObject to compare</param>
        /// <returns>True iff DomObjects are equal</returns>
        public static bool AreEqual(DomObject obj1, DomObject obj2)
        {
            if (obj1 == null)
            {
                throw new ArgumentNullException("obj1");
            }

            if (obj2 == null)
            {
                throw new ArgumentNullException("obj2");
            }

            DomComplexType c1 = obj1.Type;
            DomComplexType c2 = obj2.Type;

            // Types are compared by reference, so a derived and a base type are never equal.
            if (c1 != c2)
            {
                return false;
            }

            DomSimpleType simpleType = c1.ValueType;
            if (simpleType != null)
            {
                if (!simpleType.AreEqual(obj1.Value, obj2.Value))
                {
                    return false;
                }
            }

            DomMetaAttribute anno;
            for (int a = 0; a < c1.Attributes.Length; a++)
            {
                anno = c1.Attributes[a];
                if (!anno.Type.AreEqual(obj1.GetAttribute(anno), obj2.GetAttribute(anno)))
                {
                    return false;
                }
            }

            // Children are compared in enumeration order, which is slot order and then list order.
            // The same children in a different order are unequal.
            List<DomObject> children1 = new List<DomObject>(obj1.Children);
            List<DomObject> children2 = new List<DomObject>(obj2.Children);

            if (children1.Count != children2.Count)
            {
                return false;
            }

            for (int i = 0; i < children1.Count; i++)
            {
                // The recursion compares whole subtrees, so the cost grows with the size of both
                // trees.
                if (!AreEqual(children1[i], children2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a cloned copy of this DOM object, preserving non-tree references like DomUris
        /// if they are contained within the subtree being cloned</summary>
        /// <returns>Cloned copy of this DOM object</returns>
        public DomObject Clone()
        {
            // first create the clone full of child elements that we create from the original
            Dictionary<DomObject, DomObject> originalToClone = new Dictionary<DomObject, DomObject>();
            // Pass one builds the cloned tree and records every original → clone pair.
            DomObject children = Clone(this, originalToClone);

            // map through all uri attributes that instantiated domObjects if they 
            //  resolved to something inside the original subtree.
            MapClone(children, originalToClone);

            return children;
        }

        /// <summary>
        /// Gets cloned copies of the provided source DOM objects, preserving references and internal structure
        /// between objects</summary>
        /// <param name="domObjects">Source DOM objects</param>
        /// <returns>Cloned copies of the provided source DOM objects</returns>
        public static IList<DomObject> Clone(IList<DomObject> domObjects)
        {
            // first create the clone full of child elements that we create from the original
            Dictionary<DomObject, DomObject> originalToClone = new Dictionary<DomObject, DomObject>();
            List<DomObject> children = new List<DomObject>();

            // All roots share one map, so a reference from one source subtree into another is
            // redirected to the other clone. For two roots A and B where A refers into B, A's
            // clone refers to B's clone.
            foreach (DomObject child in domObjects)
            {
                children.Add(Clone(child, originalToClone));
            }

            foreach (DomObject child in children)
            {
                MapClone(child, originalToClone);
            }

            return children;
        }

        static DomObject Clone(DomObject original, Dictionary<DomObject, DomObject> originalToClone)
        {
            // The clone starts without a meta element or parent. AddChild in the caller supplies
            // them.
            DomObject clone = new DomObject(original.m_type);
            // Add throws on a duplicate key, so the same object appearing twice in the input, or
            // in two inputs where one contains the other, throws ArgumentException.
            originalToClone.Add(original, clone);

            // first, handle attributes
            foreach (DomMetaAttribute anno in original.Type.Attributes)
            {
                object value = original.GetAttribute(anno);
                if (anno.Type.Type == typeof(DomUri))
                {
                    DomUri uri = (DomUri)value;
                    // A relative, unresolved DomUri is resolved on the original so that MapClone
                    // can read the target. An absolute one is left unresolved.
                    if (uri != null && !uri.Resolved && !uri.InternalUri.IsAbsoluteUri)
                    {
                        // fails silently; means broken xml xmlSchema or references.
                        uri.Resolve();
                    }
                }

                // Fixed attributes are skipped because SetAttribute refuses any value but the
                // fixed one. Null values are skipped to leave the default.
                if (value != null && anno.FixedValue == null)
                {
                    clone.SetAttribute(anno, anno.Type.Clone(value));
                }
            }

            // get simple type
            if (original.Type.ValueType != null)
            {
                // set the local value first since the element value may override it
                if (original.MetaElement == null || original.MetaElement.FixedValue == null)
                {
                    clone.Value = original.Type.ValueType.Clone(original.Value);
                }
            }

            // get children (and map child's uri attributes)
            foreach (DomObject child in original.Children)
            {
                DomObject cloneChild = Clone(child, originalToClone);
                // Adding the child assigns its parent and meta element, and applies the element's
                // fixed or default value.
                clone.AddChild(child.MetaElement, cloneChild);
            }

            return clone;
        }

        static void MapClone(DomObject clone, Dictionary<DomObject, DomObject> originalToClone)
        {
            foreach (DomMetaAttribute attr in clone.Type.Attributes)
            {
                if (attr.Type.Type == typeof(DomUri))
                {
                    DomUri uri = (DomUri)clone.GetAttribute(attr);
                    if (uri == null)
                    {
                        continue;
                    }
                    // This reads the DomUri copied onto the clone in pass one, whose
                    // ResolvedObject still points into the original tree.
                    DomObject referenced = uri.ResolvedObject;

                    DomObject referencedClone = null;
                    if (referenced != null)
                    {
                        // A target inside the cloned set maps to its clone.
                        originalToClone.TryGetValue(referenced, out referencedClone);
                    }

                    // A target outside the cloned set keeps pointing at the original object.
                    if (referencedClone == null)
                    {
                        // try to resolve external references to the original
                        referencedClone = referenced;
                    }

                    DomUri newUri;
                    if (referencedClone != null)
                    {
                        // associate with the clone
                        newUri = new DomUri(referencedClone);
                    }
                    else
                    {
                        // leave it alone; dangling set.
                        newUri = uri.Clone();
                    }

                    // A new DomUri is stored even when the target is unchanged, so every DomUri
                    // slot in the clone gets its own instance parented to the clone.
                    clone.SetAttribute(attr, newUri);
                }
            }

            foreach (DomObject child in clone.Children)
            {
                MapClone(child, originalToClone);
            }
        }

        /// <summary>
        /// Given a list of DOM paths, gets the root DOM objects of the given DOM paths; useful 
        /// for copy/paste and drag/drop</summary>
        /// <param name="paths">List of DOM paths</param>
        /// <returns>Root DOM objects of the given DOM paths; useful for copy/paste and drag/drop</returns>
        public static IList<DomObject> GetRootDomObjects(IEnumerable<Path<DomObject>> paths)
        {
            // Every selected leaf starts as a candidate root.
            Set<DomObject> domObjectRoots = new Set<DomObject>();      

            foreach (Path<DomObject> path in paths)
            {
                domObjectRoots.Add(path.Last);       
            }

            // A candidate is dropped when any of its ancestors is also selected. For the paths /a,
            // /a/b and /c the result is {a, c}.
            foreach (Path<DomObject> path in paths)
            {
                // check each parent to see if it was a member of set
                for (DomObject parentDomObject = path.Last.Parent; parentDomObject != null; parentDomObject = parentDomObject.Parent)
                {
                    if (domObjectRoots.Contains(parentDomObject))
                    {
                        // remove the child
                        domObjectRoots.Remove(path.Last);                        
                        break;
                    }
                }
            }

            // The order follows the set's enumeration, not the order of the paths.
            return new List<DomObject>(domObjectRoots);
        }

        /// <summary>
        /// Gets string version of this Dom object; for diagnostics only; XML document is expected
        /// as final format, but this can be useful in many situations, such as during
        /// debugging</summary>
        /// <returns>String version of this Dom object</returns>
        public override string ToString()
        {
            return m_type.ToString();
        }

        /// <summary>
        /// Tests whether the given interface can be created for this DomObject.
        /// Requires the DomInterface method-attribute to search for appropriate
        /// types. See DomInterfaceAttribute for a list of available types.</summary>
        /// <typeparam name="T">DomObject-derived interface type that can be instantiated</typeparam>
        /// <returns>True iff the given interface can be created for this DomObject</returns>
        public bool CanCreateInterface<T>() where T : class
        {
            return DomInterfaceRegistry.CanCreateInterface<T>(this);
        }

        /// <summary>
        /// Gets whether any of the given interface types can be created for this DomObject</summary>
        public bool CanCreateInterface(ICollection<Type> types)
        {
            return DomInterfaceRegistry.CanCreateInterface(this, types);
        }

        /// <summary>
        /// Creates an instance of the interface type for this DomObject.
        /// Requires the DomInterface method-attribute to search for appropriate
        /// types. See DomInterfaceAttribute for a list of available types.
        /// Subsequent calls will return the same interface object acting on the provided DomObject</summary>
        /// <typeparam name="T">DomObject-derived interface type that can be instantiated</typeparam>
        /// <returns>Interface type that can be instantiated on this Dom object</returns>
        /// <exception cref="InvalidOperationException">If interface isn't registered with the DomInterface
        /// method-attribute, or the interface isn't found as an attribute on the Dom schema, or the 
        /// method-attribute is not bound to this Dom object</exception>
        public T CreateInterface<T>() where T : class
        {
            return DomInterfaceRegistry.CreateInterface<T>(this);
        }

        /// <summary>
        /// Returns an enumeration of all interfaces DomObject may represent</summary>
        /// <typeparam name="T">DomObject-derived interface type that can be instantiated</typeparam>
        /// <returns>Enumeration of all interfaces DomObject may represent</returns>
        /// <exception cref="InvalidOperationException">If interface isn't registered with the DomInterface
        /// method-attribute, or the interface isn't found as an attribute on the Dom schema, or the 
        /// method-attribute is not bound to this Dom object</exception>
        public IEnumerable<T> CreateInterfaces<T>() where T : class
        {
            return DomInterfaceRegistry.CreateInterfaces<T>(this);
        }

        /// <summary>
        /// Walks the subtree from the specified DomObject, performing the specified operation on each DomObject encountered</summary>
        /// <param name="subtree">The subtree to perform the operations on</param>
        /// <param name="op">A lambda expression that performs an operation on each DomObject of the subtree</param>
        public static void For(DomObject subtree, DomObjectOperation op)
        {
            // Breadth-first: the op sees each node before any of its children, and siblings before
            // grandchildren. The children are read after op returns, so an op that changes
            // children affects the rest of the walk.
            Queue<DomObject> buffer = new Queue<DomObject>();
            buffer.Enqueue(subtree);
            while (buffer.Count > 0)
            {
                DomObject dom = buffer.Dequeue();
                op(dom);
                foreach (DomObject child in dom.Children)
                {
                    buffer.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Creates and returns a navigator to navigate the contents of this DomObject</summary>
        /// <returns>Navigator for traversing XPath data model of this DomObject</returns>
        public XPathNavigator CreateNavigator()
        {
            return new DomXPathNavigator(this);
        }

        #region Event Members

        /// <summary>
        /// Tells the DomObject to maintain a forwarder for parent events.
        /// This allows child DomObjects to listen to their parent
        /// in the same manner as repository collections.</summary>        
        public void AddParentListener()
        {
            // At most one parent forwarder per object, so repeated calls do not duplicate
            // forwarded events.
            ParentEventForwarder listener = GetCachedListener<ParentEventForwarder>(ParentEventForwarderId);
            if (listener == null)
            {
                listener = new ParentEventForwarder(this);
                this.CacheListener(listener, ParentEventForwarderId);
            }
        }

        /// <summary>
        /// Adds a DomObject that will have events forwarded to it.</summary>
        /// <param name="listener">Listening DomObject</param>
        /// <remarks>The listener is a weak reference</remarks>
        public void AddListener(DomObject listener)
        {
            // A single forwarder holds all external listeners weakly, so a listener that is
            // collected simply stops receiving events.
            ExternalEventForwarder forwarder = GetCachedListener<ExternalEventForwarder>(ExternalEventForwarderId);
            if (forwarder == null)
            {
                forwarder = new ExternalEventForwarder();
                CacheListener(forwarder, ExternalEventForwarderId);
            }
            forwarder.AddListener(listener);
        }

        /// <summary>
        /// Removes a DomObject that would have events forwarded to it.</summary>
        /// <param name="listener">Listening DomObject</param>
        public void RemoveListener(DomObject listener)
        {
            ExternalEventForwarder forwarder = GetCachedListener<ExternalEventForwarder>(ExternalEventForwarderId);
            if (forwarder != null)
            {
                forwarder.RemoveListener(listener);
            }
        }

        #endregion

        internal void SetCollection(DomCollection collection)
        {
            m_collection = collection;
        }

        internal void SetId(string id)
        {
            // This writes the id directly, without the namer, validation or events, and assumes
            // the type has an id attribute.
            m_data[m_type.IdAttribute.Index] = id;
        }

        /// <summary>
        /// Checks type compatibility, MaxOccurs, cycles, and that the child has no parent yet. Each
        /// failure throws InvalidOperationException.
        /// </summary>
        internal void ValidateAdd(DomObject child, DomMetaElement metaElement)
        {
            if (!CanParent(child, metaElement))
            {
                throw new InvalidOperationException("Incompatible child type");
            }

            if (child.Parent != null)
            {
                throw new InvalidOperationException("Child already parented");
            }
        }

        /// <summary>
        /// Gets the child list (the underlying data structure for this child)</summary>
        /// <param name="i">Index</param>
        /// <returns>Child list</returns>
        internal object GetChildListObject(int i)
        {
            // i is the child element's slot number. Child slots start at FirstChildIndex in
            // m_data, after the attributes and the value.
            return m_data[m_type.FirstChildIndex + i];
        }

        /// <summary>
        /// Sets the child list (the underlying data structure for this child)</summary>
        /// <param name="i">Index</param>
        /// <param name="childListObject">Child list</param>
        internal void SetChildListObject(int i, object childListObject)
        {
            m_data[m_type.FirstChildIndex + i] = childListObject;
        }

        /// <summary>
        /// Called with null to detach. SetMetaElement reapplies the element's fixed or default
        /// value on attach.
        /// </summary>
        internal void SetParent(DomObject parent, DomMetaElement metaElement)
        {
            m_parent = parent;
            SetMetaElement(metaElement);
        }

        #region Member Listeners

        /// <summary>
        /// Caches a listener under the given ID, keeping the listeners sorted by ID</summary>
        internal void CacheListener(DomObjectListener listener, int id)
        {
            // The listener list is created lazily, so objects with no listeners carry only a null
            // field.
            if (m_listeners == null)
            {
                m_listeners = new List<ListenerEntry>();
            }

            // The found flag is ignored. A new entry goes at the returned position whether or not
            // an entry with the same Id exists, so the list stays sorted either way.
            int index;
            FindListenerIndex(id, out index);
            m_listeners.Insert(index, new ListenerEntry(listener, id));
        }

        /// <summary>
        /// Interfaces share the sorted listener list with the forwarders and the reference list. An
        /// entry whose listener is not a DomObjectInterface yields null here.
        /// </summary>
        internal DomObjectInterface GetCachedInterface(int id)
        {
            int index;
            if (m_listeners != null && FindListenerIndex(id, out index))
            {
                return m_listeners[index].Listener as DomObjectInterface;
            }
            return null;
        }

        /// <summary>
        /// Binary search over m_listeners, which is kept sorted by ascending Id. On a hit, index is
        /// the matching entry. On a miss, index is the insertion point that keeps the order: for
        /// Ids [3, 7, 20] and a search for 9, the result is false with index 2.
        /// </summary>
        private bool FindListenerIndex(int id, out int index)
        {
            int lo = 0, hi = m_listeners.Count;
            while (lo != hi)
            {
                // lo and hi never exceed m_listeners.Count, so (lo + hi) cannot overflow for any
                // list this class builds.
                int cur = (lo + hi) / 2;
                int id2 = m_listeners[cur].Id;
                if (id2 < id)
                {
                    lo = cur + 1;
                    continue;
                }
                if (id2 > id)
                {
                    hi = cur;
                    continue;
                }
                index = cur;
                return true;
            }
            // When nothing matched, lo == hi. That is the first position whose Id is greater than
            // the one searched for.
            index = lo;
            return false;
        }

        /// <summary>
        /// Gets the cached listener associated with the ID, or null</summary>
        private T GetCachedListener<T>(int id) where T : DomObjectListener
        {
            int index;
            if (m_listeners != null && FindListenerIndex(id, out index))
            {
                // The "as" cast returns null when a different listener kind occupies this Id,
                // rather than throwing.
                return m_listeners[index].Listener as T;
            }
            return null;
        }

        /// <summary>
        /// Notifies the listeners whose IDs accept attribute changes</summary>
        internal void OnAttributeChanged(AttributeEventArgs e)
        {
            if (m_listeners != null)
            {
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    // Bit 0 of a listener's Id selects attribute-change notifications. The
                    // forwarder Ids below are chosen so that their low bits pick the events they
                    // receive.
                    if ((m_listeners[i].Id & DomObjectListener.ReceivesOnAttributeChanged) != 0)
                    {
                        m_listeners[i].Listener.OnAttributeChanged(e);
                    }
                }
            }
        }

        internal void OnValueChanged(ValueEventArgs e)
        {
            if (m_listeners != null)
            {
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    // Bit 1 of the Id selects value-change notifications.
                    if ((m_listeners[i].Id & DomObjectListener.ReceivesOnValueChanged) != 0)
                    {
                        m_listeners[i].Listener.OnValueChanged(e);
                    }
                }
            }
        }

        internal void OnChildInserted(ChildEventArgs e)
        {
            if (m_listeners != null)
            {
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    // Bit 2 of the Id selects child-inserted notifications.
                    if ((m_listeners[i].Id & DomObjectListener.ReceivesOnChildInserted) != 0)
                    {
                        m_listeners[i].Listener.OnChildInserted(e);
                    }
                }
            }
        }

        internal void OnChildRemoved(ChildEventArgs e)
        {
            if (m_listeners != null)
            {
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    // Bit 3 of the Id selects child-removed notifications.
                    if ((m_listeners[i].Id & DomObjectListener.ReceivesOnChildRemoved) != 0)
                    {
                        m_listeners[i].Listener.OnChildRemoved(e);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Changes the type of this object, carrying over attributes, the value and children
        /// that match by name and type name</summary>
        /// <param name="newType">New complex Dom type</param>
        internal void SwitchType(DomComplexType newType)
        {
            // Matching is by attribute or element name and by type name, not by reference. Data
            // with no match in the new type is dropped.
            object[] newData = new object[newType.DataLength];

            foreach (DomMetaAttribute newAttribute in newType.Attributes)
            {
                foreach (DomMetaAttribute oldAttribute in Type.Attributes)
                {
                    if (newAttribute.Name == oldAttribute.Name && newAttribute.Type.Name == oldAttribute.Type.Name)
                    {
                        newData[newAttribute.Index] = m_data[oldAttribute.Index];
                        break;
                    }
                }
            }

            // The local value is carried over only when both types use the same simple type
            // instance. Otherwise the value resets to the default.
            if (newType.ValueType != null && newType.ValueType == Type.ValueType)
            {
                newData[newType.ValueIndex] = GetLocalValue();
            }

            foreach (DomMetaElement newElement in newType.Children)
            {
                foreach (DomMetaElement oldElement in Type.Children)
                {
                    if (newElement.Name == oldElement.Name && newElement.Type.Name == oldElement.Type.Name)
                    {
                        // The child-list object is moved as is. The children keep their old meta
                        // element instances.
                        newData[newType.FirstChildIndex + newElement.Index] = m_data[Type.FirstChildIndex + oldElement.Index];
                        break;
                    }
                }
            }

            // No events are raised and no validation runs. The type and data are swapped together
            // so that indices stay consistent.
            m_type = newType;
            m_data = newData;
        }

        private void SetMetaElement(DomMetaElement metaElement)
        {
            m_metaElement = metaElement;
            if (metaElement != null)
            {
                object localValue = GetLocalValue();
                // A fixed value always overwrites any local value.
                if (metaElement.FixedValue != null)
                {
                    SetValue(metaElement.FixedValue);
                    return;
                }

                // The element's default is stored as a real local value, but only when nothing is
                // set. IsValueDefault is then false.
                if (metaElement.DefaultValue != null && localValue == null)
                {
                    SetValue(metaElement.DefaultValue);
                }
            }
        }

        private DomMetaAttribute GetClassMetaAttribute(DomMetaAttribute metaAttribute)
        {
            DomMetaAttribute classMetaAttribute = TryGetClassMetaAttribute(metaAttribute);
            if (classMetaAttribute == null)
            {
                throw new InvalidOperationException("Invalid attribute");
            }

            return classMetaAttribute;
        }

        private DomMetaElement GetClassMetaElement(DomMetaElement metaElement)
        {
            DomMetaElement classMetaElement = TryGetClassMetaElement(metaElement);
            if (classMetaElement == null)
            {
                throw new InvalidOperationException("Invalid child");
            }

            return classMetaElement;
        }

        /// <summary>
        /// Each call builds a new list view over the data slot. Adding and removing through the
        /// view changes this object. MaxOccurs &gt; 1 gives a multi-child list; otherwise a
        /// single-slot list is used.
        /// </summary>
        private IList<DomObject> GetChildList(DomMetaElement metaElement)
        {
            // Throws InvalidOperationException when this object's type has no such child element.
            DomMetaElement classMetaElement = GetClassMetaElement(metaElement);
            if (classMetaElement.MaxOccurs > 1)
            {
                return new DomLightweightList(this, classMetaElement);
            }

            return new DomSingletonList(this, classMetaElement);
        }

        private object GetValue()
        {
            object value = GetLocalValue();
            // The type default is used only when no local value is stored. A type without a value
            // type yields null.
            if (value == null && m_type.ValueType != null)
            {
                value = m_type.ValueType.GetDefault();
            }

            return value;
        }

        private object GetLocalValue()
        {
            if (m_type.ValueType != null)
            {
                return m_data[m_type.ValueIndex];
            }

            return null;
        }

        /// <summary>
        /// This assumes the type has a value slot. It raises no events and does no validation.
        /// </summary>
        private void SetValue(object value)
        {
            m_data[m_type.ValueIndex] = value;
        }

        private void SetChildAttributesToDefaults(DomObject child)
        {
            foreach (DomMetaAttribute metaAttribute in child.Type.Attributes)
            {
                // Initial values come from this object's type annotations, which act as the
                // parent's annotations for the child.
                object initialValue = GetAttributeInitialValue(metaAttribute, child, Type);
                if (initialValue != null)
                {
                    child.SetAttribute(metaAttribute, initialValue);
                }
            }
        }

        public delegate void DomObjectOperation(DomObject domObject);

        /// <summary>
        /// ChildEnumerator is used by the Children property to enumerate all the
        /// children belonging to a DomObject. It keeps track of whether the values in
        /// the DomObject are lists of children or singleton DomObjects that should
        /// be returned by the enumerator.</summary>
        private class ChildEnumerator : IEnumerable<DomObject>
        {
            /// <summary>
            /// Constructor</summary>
            /// <param name="data">DomObject data</param>
            /// <param name="offset">Offset distinguishing children from attributes</param>
            public ChildEnumerator(object[] data, int offset)
            {
                m_data = data;
                m_offset = offset;
            }

            /// <summary>
            /// IEnumerator implementation to support "foreach", which simply enumerates over the
            /// subset of attributes that are children elements</summary>
            /// <returns>IEnumerator for the 'foreach'</returns>
            public IEnumerator<DomObject> GetEnumerator()
            {
                // identify the offset at which children elements begin
                int i = m_offset;
                // Child slots hold either null (empty), a single DomObject, or a list of children.
                for (; i < m_data.Length; ++i)
                {
                    object obj = m_data[i];
                    if (obj == null)
                    {
                        continue;
                    }

                    if (obj is DomObject)
                    {
                        yield return (DomObject)obj;
                    }
                    else
                    {
                        // Any other non-null object in a child slot is taken as a list. A non-list
                        // object there gives null and throws at foreach.
                        IList<DomObject> children = obj as IList<DomObject>;
                        foreach (DomObject dom in children)
                        {
                            yield return dom;
                        }
                    }
                }
            }

            /// <summary>
            /// IEnumerable implementation to support "foreach", which simply enumerates over the
            /// subset of attributes that are children elements</summary>
            /// <returns>IEnumerator for the 'foreach'</returns>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            // Fields
            private object[] m_data;
            private int m_offset;           // offset distinguishing children from attributes
        }

        /// <summary>
        /// Assists in the forwarding of DomObject events.  Only created if
        /// DomObject.AddParentListener is invoked, so that this DomObject can pass
        /// its events on to its parent even if that parent isn't in a collection.</summary>
        private class ParentEventForwarder : DomObjectListener
        {
            /// <summary>
            /// Constructor</summary>
            /// <param name="domObject">DomObject whose events are forwarded to its parent</param>
            public ParentEventForwarder(DomObject domObject)
            {
                m_domObject = domObject;
            }

            /// <summary>
            /// Forwards the event to the parent, if any</summary>
            /// <param name="e">Event containing a DomObject's attribute data</param>
            protected internal override void OnAttributeChanged(AttributeEventArgs e)
            {
                // The parent is read when the event fires, so forwarding follows re-parenting. A
                // root object stops the forwarding.
                DomObject parent = m_domObject.Parent;
                if (parent != null)
                {
                    parent.OnAttributeChanged(e);
                }
            }

            /// <summary>
            /// Forwards the event to the parent, if any</summary>
            /// <param name="e">Event containing a DomObject's attribute value</param>
            protected internal override void OnValueChanged(ValueEventArgs e)
            {
                DomObject parent = m_domObject.Parent;
                if (parent != null)
                {
                    parent.OnValueChanged(e);
                }
            }

            /// <summary>
            /// Forwards the event to the parent, if any</summary>
            /// <param name="e">Event containing a DomObject's child insertion data</param>
            protected internal override void OnChildInserted(ChildEventArgs e)
            {
                DomObject parent = m_domObject.Parent;
                if (parent != null)
                {
                    parent.OnChildInserted(e);
                }
            }

            /// <summary>
            /// Forwards the event to the parent, if any</summary>
            /// <param name="e">Event containing a DomObject's child removal data</param>
            protected internal override void OnChildRemoved(ChildEventArgs e)
            {
                DomObject parent = m_domObject.Parent;
                if (parent != null)
                {
                    parent.OnChildRemoved(e);
                }
            }

            private DomObject m_domObject;
        }

        /// <summary>
        /// Assists in the forwarding of DomObject events.  Only created if
        /// DomObject.AddListener is invoked, so that DomObjects can listen to
        /// arbitrary events.</summary>
        private class ExternalEventForwarder : DomObjectListener
        {
            /// <summary>
            /// Adds a DomObject that will have events forwarded to it.</summary>
            /// <param name="listener">Listening DomObject</param>
            /// <remarks>The listener is a weak reference</remarks>
            public void AddListener(DomObject listener)
            {
                m_listeners.AddReference(listener);
            }

            /// <summary>
            /// Removes a DomObject that would have events forwarded to it</summary>
            /// <param name="listener">Listening DomObject</param>
            public void RemoveListener(DomObject listener)
            {
                m_listeners.RemoveReference(listener);
            }

            /// <summary>
            /// Forwards the event to all listening DomObjects</summary>
            /// <param name="e">Event containing a DomObject's attribute data</param>
            protected internal override void OnAttributeChanged(AttributeEventArgs e)
            {
                foreach (DomObject listener in m_listeners.GetReferences())
                {
                    listener.OnAttributeChanged(e);
                }
            }

            /// <summary>
            /// Forwards the event to all listening DomObjects</summary>
            /// <param name="e">Event containing a DomObject's attribute value</param>
            protected internal override void OnValueChanged(ValueEventArgs e)
            {
                foreach (DomObject listener in m_listeners.GetReferences())
                {
                    listener.OnValueChanged(e);
                }
            }

            /// <summary>
            /// Forwards the event to all listening DomObjects</summary>
            /// <param name="e">Event containing a DomObject's child insertion data</param>
            protected internal override void OnChildInserted(ChildEventArgs e)
            {
                foreach (DomObject listener in m_listeners.GetReferences())
                {
                    listener.OnChildInserted(e);
                }
            }

            /// <summary>
            /// Forwards the event to all listening DomObjects</summary>
            /// <param name="e">Event containing a DomObject's child removal data</param>
            protected internal override void OnChildRemoved(ChildEventArgs e)
            {
                foreach (DomObject listener in m_listeners.GetReferences())
                {
                    listener.OnChildRemoved(e);
                }
            }

            /// <summary>
            /// Weak references mean that registering a listener does not keep it alive.
            /// </summary>
            private WeakReferenceList<DomObject> m_listeners = new WeakReferenceList<DomObject>();
        }

        /// <summary>
        /// ReferenceList keeps weak references to all DomUris that refer to a
        /// particular DomObject. It is created lazily by a DomObject that has
        /// references, and it does not handle any events.</summary>
        private class ReferenceList : DomObjectListener
        {
            public void AddReference(DomUri reference)
            {
                m_references.AddReference(reference);
            }

            public void RemoveReference(DomUri reference)
            {
                m_references.RemoveReference(reference);
            }

            public IEnumerable<DomUri> GetReferences()
            {
                return m_references.GetReferences();
            }

            /// <summary>
            /// Weak references mean that a DomUri which is no longer used drops out of the list
            /// without an explicit removal.
            /// </summary>
            private WeakReferenceList<DomUri> m_references = new WeakReferenceList<DomUri>();
        }

        private struct ListenerEntry
        {
            public readonly int Id;
            public readonly DomObjectListener Listener;
            public ListenerEntry(DomObjectListener listener, int id)
            {
                this.Listener = listener;
                this.Id = id;
            }
        }

        /// <summary>
        /// int.MaxValue is 0x7FFFFFFF. Its low four bits are all set, so the external forwarder
        /// receives all four event kinds.
        /// </summary>
        internal const int ExternalEventForwarderId = int.MaxValue;
        /// <summary>
        /// int.MaxValue - 16 is 0x7FFFFFEF. The low four bits are still 1111, so the parent
        /// forwarder also receives every event kind. It sorts just below the external forwarder.
        /// </summary>
        internal const int ParentEventForwarderId = int.MaxValue - 16;
        /// <summary>
        /// int.MaxValue - 47 is 0x7FFFFFD0. The low four bits are 0000, so the reference list is
        /// stored among the listeners but never notified.
        /// </summary>
        internal const int ReferenceListId = int.MaxValue - 47;
        internal const int MaxInterfaceId = 0x7fffffc;

        private DomComplexType m_type;
        private DomObject m_parent;
        private DomMetaElement m_metaElement;
        private DomCollection m_collection;
        private object[] m_data;

        private List<ListenerEntry> m_listeners;

        private static object[] s_emptyObjectArray = new object[0];
        private static DomUri[] s_emptyDomUriArray = new DomUri[0];
    }
}
