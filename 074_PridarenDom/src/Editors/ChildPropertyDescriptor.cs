using System;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Settings property descriptor which generically exposes DomObjects.
    /// Apply to an object by implementing ICustomTypeDescriptor, then filling
    /// the PropertyDescriptorCollection with a ChildPropertyDescriptor for
    /// each object you want to expose to the property grid
    /// </summary>
    public class ChildPropertyDescriptor : DomPropertyDescriptor
    {
        /// <summary>
        /// Constructs with name and description</summary>
        /// <param name="name">Descriptor name and the child object whose data we are going to expose</param>
        /// <param name="metaElement">Meta element that identifies the child object</param>
        /// <param name="category">Category</param>
        /// <param name="description">Description</param>
        /// <param name="isReadOnly">Read-only flag</param>
        public ChildPropertyDescriptor(String name, DomMetaElement metaElement,
            string category, String description, bool isReadOnly)
            : this(name, metaElement, category, description, isReadOnly, null, null) { }

        /// <summary>
        /// Constructs with name, description and editor</summary>
        /// <param name="name">Name</param>
        /// <param name="metaElement">Meta element that identifies the child object</param>
        /// <param name="category">Category</param>
        /// <param name="description">Description</param>
        /// <param name="isReadOnly">Read-only flag</param>
        /// <param name="editor">Editor</param>
        public ChildPropertyDescriptor(String name, DomMetaElement metaElement,
            String category, String description, bool isReadOnly, object editor)
            : this(name, metaElement, category, description, isReadOnly, editor, null) { }

        /// <summary>
        /// Constructs with name, description, editor and type converter</summary>
        /// <param name="name">Descriptor name and the child object whose data we are going to expose</param>
        /// <param name="metaElement">Meta element that identifies the child object</param>
        /// <param name="category">Category</param>
        /// <param name="description">Description</param>
        /// <param name="isReadOnly">Read-only flag</param>
        /// <param name="editor">Editor</param>
        /// <param name="typeConverter">Type converter</param>
        public ChildPropertyDescriptor(String name, DomMetaElement metaElement, String category,
            String description, bool isReadOnly, object editor, TypeConverter typeConverter)
            : base(name, typeof(DomObject), category, description,
                   isReadOnly, editor, typeConverter)
        {
            // The meta element alone decides equality, and its Name finds the child in GetValue.
            m_metaElement = metaElement;
        }

        /// <summary>
        /// Overridden to compare with other descriptors</summary>
        /// <param name="obj">Other object to compare with this one</param>
        /// <returns>True iff equal</returns>
        public override bool Equals(object obj)
        {
            var otherDescriptor = obj as ChildPropertyDescriptor;
            if (otherDescriptor == null)
                return false;

            // Name, category, description and read-only flag are ignored. Two descriptors for the
            // same meta element instance compare equal.
            return m_metaElement == otherDescriptor.m_metaElement;
        }

        /// <summary>
        /// Overridden to get descriptor hash code</summary>
        /// <returns>Descriptor hash code</returns>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            hash ^= m_metaElement.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Gets whether resetting an object changes its value.  Setting can
        /// never be reset
        /// </summary>
        /// <param name="component">Component</param>
        /// <returns>False</returns>
        public override bool CanResetValue(object component)
        {
            // The value is always a child found on the component, so there is no default to go
            // back to.
            return false;
        }

        /// <summary>
        /// Resets value to default, which is impossible for settings, always throws InvalidOperationException</summary>
        /// <param name="component">Component</param>
        public override void ResetValue(object component)
        {
            throw new InvalidOperationException("Can't reset value");
        }

        /// <summary>
        /// Gets value or null if there was an error</summary>
        /// <param name="component">Dom object to get property from</param>
        /// <returns>Value or null if there was an error</returns>
        public override object GetValue(object component)
        {
            // get the dom object to query properties from
            var domObject = component as DomObject;
            // A component that is not a DomObject yields null instead of an exception.
            if (domObject == null)
                return null;

            // get child of dom object with the right name
            domObject = domObject.TryGetChild(m_metaElement.Name);

            // The child is found by the meta element's Name, not by the meta element instance.
            return domObject;
        }

        /// <summary>
        /// Sets value, which is impossible for settings, always throws InvalidOperationException</summary>
        /// <param name="component">Component</param>
        /// <param name="value">Value</param>
        public override void SetValue(object component, object value)
        {
            // This throws whatever isReadOnly was passed to the constructor.
            throw new InvalidOperationException("Can't reset value");
        }

        private DomMetaElement m_metaElement;
    }
}
