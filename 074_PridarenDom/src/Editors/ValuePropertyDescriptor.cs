using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Defines a property of DomObjects that is a simple leaf property like Light.Name</summary>
    public class ValuePropertyDescriptor : SimpleTypePropertyDescriptor
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="type">Type of the property</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        public ValuePropertyDescriptor(
            string name,
            DomSimpleType type,
            string category,
            string description,
            bool isReadOnly)
            : base(name, type, category, description, isReadOnly)
        {
        }

        /// <summary>
        /// Constructor with UI editor and type converter specified</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="type">Type of the property</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        /// <param name="editor">UI editor for the property.</param>
        public ValuePropertyDescriptor(
            string name,
            DomSimpleType type,
            string category,
            string description,
            bool isReadOnly,
            object editor)
            : base(name, type, category, description, isReadOnly, editor)
        {
        }

        /// <summary>
        /// Constructor with UI editor and type converter specified</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="type">Type of the property</param>
        /// <param name="category">Category of the property</param>
        /// <param name="description">Description of the property</param>
        /// <param name="isReadOnly">Whether the property is read-only or editable</param>
        /// <param name="editor">UI editor for the property</param>
        /// <param name="typeConverter">Type converter for the property.</param>
        public ValuePropertyDescriptor(
            string name,
            DomSimpleType type,
            string category,
            string description,
            bool isReadOnly,
            object editor,
            TypeConverter typeConverter)
            : base(name, type, category, description, isReadOnly, editor, typeConverter)
        {
        }

        /// <summary>
        /// Gets or sets how the stored value is shown to the user (e.g. radians as degrees); null shows it as stored</summary>
        public DomPropertyTransform PropertyTransform { get; set; }

        /// <summary>
        /// Returns whether resetting an object changes its value</summary>
        /// <param name="component">The component to test for resetting</param>
        /// <returns>Whether resetting the component changes its value</returns>
        public override bool CanResetValue(object component)
        {
            // A read-only property is never offered for reset, whatever its current value.
            if (IsReadOnly)
                return false;

            object currentValue = GetValue(component);
            // A null current value is treated as not resettable rather than being compared with
            // the default.
            if (currentValue == null)
                return false;

            object defaultValue = GetDefaultValue(component);

            // Reset is offered only when the current value differs from the default that
            // ResetValue would write.
            return !currentValue.Equals(defaultValue);
        }

        /// <summary>
        /// Resets the value for component to its default value</summary>
        /// <param name="component">The component with the value to reset</param>
        public override void ResetValue(object component)
        {
            object defaultValue = GetDefaultValue(component);
            SetValue(component, defaultValue);
        }

        /// <summary>
        /// Gets the value of the property</summary>
        /// <param name="component">The component with the property for which to retrieve the value</param>
        /// <returns>The child attribute value</returns>
        public override object GetValue(object component)
        {
            object value = null;
            DomObject domObject = GetDomObject(component);
            if (domObject != null)
            {
                // The value is read from the resolved object itself, not from an attribute on it.
                value = domObject.Value;
                if (PropertyTransform != null)
                    value = PropertyTransform.TransformToUserValue(value);
            }
            else
            {
                // When no matching object is found, the default is shown so that the grid still
                // displays a value.
                value = GetDefaultValue(component);
            }
            return value;
        }

        /// <summary>
        /// Sets the value of the property</summary>
        /// <param name="component">The component with the property for which to set the value</param>
        /// <param name="value">The new value</param>
        public override void SetValue(object component, object value)
        {
            DomObject domObject = GetDomObject(component);
            if (domObject != null)
            {
                // With no matching object, the assignment is silently dropped.
                domObject.Value = PropertyTransform != null ? PropertyTransform.TransformFromUserValue(value) : value;
            }
        }

        /// <summary>
        /// Determines whether this instance and a specified object,
        /// which must also be a ValuePropertyDescriptor object, have the same value</summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>True if equal</returns>
        public override bool Equals(object obj)
        {
            ValuePropertyDescriptor vpd = obj as ValuePropertyDescriptor;
            // Equality depends only on the simple type, so two descriptors with different names
            // but the same type compare equal.
            return vpd != null && Type.Equals(vpd.Type);
        }

        /// <summary>
        /// Returns the hash code for this instance</summary>
        /// <returns>Hash code for this instance</returns>
        public override int GetHashCode()
        {
            // The hash is based on Type, to stay consistent with Equals.
            return Type.GetHashCode();
        }
        /// <summary>
        /// Gets the DomObject that is the container of this param</summary>
        /// <param name="component">The component that is the presumed owner of this param</param>
        /// <returns>The DomObject that is the container of this param</returns>
        public override DomObject GetDomObject(object component)
        {
            DomObject result;
            // The cache is checked first, so a null result that was cached earlier is also
            // returned without recomputing it.
            if (GetCachedDomObject(component, out result))
            {
                return result;
            }

            result = component as DomObject;
            // The object is accepted only if its value type is the very same instance as this
            // descriptor's type.
            if (result != null
                && !ReferenceEquals(Type, result.Type.ValueType))
            {
                result = null;
            }

            SetCachedDomObject(component, result);
            return result;
        }

        /// <summary>
        /// Gets the default value of the attribute</summary>
        /// <param name="component">The parent component for the attribute</param>
        /// <returns>The default value of the attribute</returns>
        private object GetDefaultValue(object component)
        {
            // The type-wide default is used as a fallback. An object's meta element default takes
            // precedence when that meta element is present.
            object value = Type.GetDefault();
            DomObject domObject = GetDomObject(component);
            if (domObject != null && domObject.MetaElement != null)
            {
                value = domObject.MetaElement.DefaultValue;
            }
            return value;
        }
    }
}
