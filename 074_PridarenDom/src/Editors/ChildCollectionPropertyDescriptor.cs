using System;
using System.Collections;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Defines a property on the TypeDescriptor that is a DomObject child collection property like
    /// Material.Textures</summary>
    public class ChildCollectionPropertyDescriptor : DomPropertyDescriptor
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="metaElement">The class meta data element the child property holds.</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        public ChildCollectionPropertyDescriptor(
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
        public ChildCollectionPropertyDescriptor(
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
        public ChildCollectionPropertyDescriptor(
            string name,
            DomMetaElement metaElement,
            string category,
            string description,
            bool isReadOnly,
            object editor,
            System.ComponentModel.TypeConverter typeConverter)
            : base(name, typeof(IList), category, description, isReadOnly, editor, typeConverter)
        {
            // A single meta element is stored as a one-step path, so GetValue treats both
            // constructors the same way.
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
        public ChildCollectionPropertyDescriptor(
            string name,
            DomMetaElement[] metaElements,
            string category,
            string description,
            bool isReadOnly,
            object editor,
            System.ComponentModel.TypeConverter typeConverter)
            : base(name, typeof(IList), category, description, isReadOnly, editor, typeConverter)
        {
            m_metaElements = metaElements;
        }

        /// <summary>
        /// Determines whether this instance and a specified object, which must also be a 
        /// ChildPropertyDescriptor object, have the same value</summary>
        /// <param name="obj">The ChildPropertyDescriptor to compare to</param>
        /// <returns>True iff equal</returns>
        public override bool Equals(object obj)
        {
            ChildCollectionPropertyDescriptor other = obj as ChildCollectionPropertyDescriptor;
            // The base comparison runs first; the path arrays are compared only when it succeeds.
            if (!base.Equals(other))
            {
                return false;
            }
            // Paths of different lengths are never equal, even when one is a prefix of the other.
            if (m_metaElements.Length != other.m_metaElements.Length)
            {
                return false;
            }
            for (int i = 0; i < m_metaElements.Length; i++)
            {
                // Paths are compared step by step in order, so [a, b] and [b, a] are not equal.
                if (m_metaElements[i] != other.m_metaElements[i])
                {
                    return false;
                }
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
                // XOR makes the hash ignore order, but Equals does not, so reordered paths can
                // share a hash. That is allowed, because equal descriptors still produce equal
                // hashes.
                hash ^= element.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Returns whether resetting an object changes its value</summary>
        /// <param name="component">The component to test for resetting</param>
        /// <returns>Whether resetting the component changes its value</returns>
        public override bool CanResetValue(object component)
        {
            // A collection property has no default to return to, so the grid is always told that
            // reset is unavailable.
            return false;
        }

        /// <summary>
        /// Resets the value for component to its default value</summary>
        /// <param name="component">The component with the value to reset</param>
        public override void ResetValue(object component)
        {
            // This matches CanResetValue returning false; callers are expected to check it before
            // calling reset.
            throw new InvalidOperationException("Can't reset value");
        }

        /// <summary>
        /// Gets the value of the property</summary>
        /// <param name="component">The component with the property for which to retrieve the value</param>
        /// <returns>The child attribute value</returns>
        public override object GetValue(object component)
        {
            DomObject domObject = component as DomObject;
            if (domObject == null)
            {
                return null;
            }
            // Every element except the last is followed as a single child. Only the last element
            // is read as a collection. For example, a path [a, b, c] follows child a, then child
            // b, and returns the children of c.
            int last = m_metaElements.Length - 1;
            for (int i = 0; i < last; i++)
            {
                // The descriptor's element is mapped onto the current object's own class element.
                // A null result means the object's type lacks that step, so there is no value.
                DomMetaElement metaElement = domObject.TryGetClassMetaElement(m_metaElements[i]);
                if (metaElement == null)
                {
                    return null;
                }

                domObject = domObject.GetChild(metaElement);
                if (domObject == null)
                {
                    return null;
                }
            }
            // The final step uses the same mapping, applied to the object reached after the loop.
            DomMetaElement last_MetaElement = domObject.TryGetClassMetaElement(m_metaElements[last]);

            if (last_MetaElement == null)
            {
                return null;
            }
            return domObject.GetChildren(last_MetaElement);
        }

        /// <summary>
        /// Sets the value of the property</summary>
        /// <param name="component">The component with the property for which to set the value</param>
        /// <param name="value">The new value</param>
        public override void SetValue(object component, object value)
        {
        }
        private DomMetaElement[] m_metaElements;
    }
}
