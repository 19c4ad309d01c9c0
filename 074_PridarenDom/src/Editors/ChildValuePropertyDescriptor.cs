using System;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Defines a property on the TypeDescriptor that is a DomObject Value attribute property</summary>
    public class ChildValuePropertyDescriptor : ValuePropertyDescriptor
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="metaElement">The class meta data element the child property holds.</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        public ChildValuePropertyDescriptor(
            string name,
            DomMetaElement metaElement,
            string category,
            string description,
            bool isReadOnly)
            : this(name, metaElement, category, description, isReadOnly, null, null)
        {
        }

        /// <summary>
        /// Constructor with UI editor and type converter specified</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="metaElement">The class meta data element the child property holds.</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        /// <param name="editor">UI editor for the property</param>
        public ChildValuePropertyDescriptor(
            string name,
            DomMetaElement metaElement,
            string category,
            string description,
            bool isReadOnly,
            object editor)
            : this(name, metaElement, category, description, isReadOnly, editor, null)
        {
        }

        /// <summary>
        /// Constructor with UI editor and type converter specified</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="metaElement">The class meta data element the child property holds.</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        /// <param name="editor">UI editor for the property</param>
        /// <param name="typeConverter">Type converter for the property</param>
        public ChildValuePropertyDescriptor(
            string name,
            DomMetaElement metaElement,
            string category,
            string description,
            bool isReadOnly,
            object editor,
            TypeConverter typeConverter)
            : base(name, metaElement.Type.ValueType, category, description, isReadOnly, editor, typeConverter)
        {
            // The base property type is taken from this element's value type, so the element must
            // not be null.
            m_metaElements = new DomMetaElement[] { metaElement };
        }

        /// <summary>
        /// Constructor with UI editor and type converter specified</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="metaElements">The array of class meta data elements the child property holds. Used for indirect child properties</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        /// <param name="editor">UI editor for the property</param>
        /// <param name="typeConverter">Type converter for the property</param>
        public ChildValuePropertyDescriptor(
            string name,
            DomMetaElement[] metaElements,
            string category,
            string description,
            bool isReadOnly,
            object editor,
            TypeConverter typeConverter)
            : base(name, metaElements[metaElements.Length - 1].Type.ValueType, category, description, isReadOnly, editor, typeConverter)
        {
            // The property type comes from the last element, because the path ends at the object
            // whose value is edited.
            m_metaElements = metaElements;
        }

        /// <summary>
        /// Gets the path of meta elements to traverse to get from a Component to the DomObject</summary>
        public override DomMetaElement[] Path
        {
            get { return m_metaElements; }
        }

        /// <summary>
        /// Gets the DomObject that is the container of this param</summary>
        /// <param name="component">The component that is the presumed owner of this param</param>
        /// <returns>The DomObject that is the container of this param</returns>
        public override DomObject GetDomObject(object component)
        {
            DomObject result;
            if (GetCachedDomObject(component, out result))
            {
                return result;
            }

            result = component as DomObject;
            if (result != null)
            {
                // Each element is one step from the component down to the child that holds the
                // value.
                foreach (DomMetaElement metaElement in m_metaElements)
                {
                    DomMetaElement classElement = result.TryGetClassMetaElement(metaElement);
                    if (classElement == null)
                    {
                        // If the object's type lacks a step, the whole path fails and the result
                        // is null.
                        result = null;
                        break;
                    }
                    else
                    {
                        // The walk moves down one child at a time; a missing child ends the walk
                        // with a null result.
                        result = result.GetChild(classElement);
                        if (result == null)
                        {
                            break;
                        }
                    }
                }

                // Even when the path resolves, the object is rejected unless its value type is the
                // same instance as this descriptor's type.
                if (result != null &&
                    !ReferenceEquals(Type, result.Type.ValueType))
                {
                    result = null;
                }
            }

            // Failures are cached as null as well, so a component that did not resolve is not
            // walked again.
            SetCachedDomObject(component, result);
            return result;
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be a ChildPropertyDescriptor object, have the same value</summary>
        /// <param name="obj">The ChildPropertyDescriptor to compare to</param>
        /// <returns>True iff equal</returns>
        public override bool Equals(object obj)
        {
            ChildValuePropertyDescriptor other = obj as ChildValuePropertyDescriptor;
            // The base check compares Type only; the path comparison below is what tells apart two
            // children that share a value type.
            if (!base.Equals(other))
                return false;

            if (m_metaElements.Length != other.m_metaElements.Length)
                return false;

            for (int i = 0; i < m_metaElements.Length; i++)
            {
                // Elements are compared by reference, so equivalent but distinct meta element
                // instances make the paths unequal.
                if (!ReferenceEquals(m_metaElements[i], other.m_metaElements[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the hash code for this instance</summary>
        /// <returns>Hash code for this instance</returns>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            foreach (DomMetaElement element in m_metaElements)
            {
                // XOR ignores order; equal paths still give equal hashes, which is all Equals
                // requires.
                hash ^= element.GetHashCode();
            }
            return hash;
        }

        private DomMetaElement[] m_metaElements;
    }
}
