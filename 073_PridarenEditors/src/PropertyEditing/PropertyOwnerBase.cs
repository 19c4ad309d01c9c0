using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// The base class for objects that own properties.
    /// </summary>
    [Serializable]
    public abstract class PropertyOwnerBase : IPropertyOwner
    {
        /// <summary>
        /// Initializes a new instance of the PropertyOwnerBase class.
        /// </summary>
        protected PropertyOwnerBase()
        {
        }

        #region Interface: IPropertyOwner

        /// <summary>
        /// Gets a property value by name.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The property value.</returns>
        public object GetProperty(string propertyName)
        {
            // Throws InvalidOperationException for an unknown name before any value is read.
            PropertyDescriptor descriptor = GetDescriptor(propertyName);
            return descriptor.GetValue(this);
        }

        /// <summary>
        /// Sets a property value by name.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="value">The new value.</param>
        /// <exception cref="InvalidOperationException">Thrown if there is no such property.</exception>
        public void SetProperty(string propertyName, object value)
        {
            PropertyDescriptor descriptor = GetDescriptor(propertyName);
            // The current value is read first so the event can report it as the old value.
            object oldValue = descriptor.GetValue(this);
            descriptor.SetValue(this, value);
            // Raised on every set, even when the new value equals the old one.
            OnPropertySet(new PropertySetEventArgs(this, propertyName, oldValue, value));
        }
       
        #endregion

        #region Protected Interface

        /// <summary>
        /// Stores the value and raises OnPropertySet only when it changed. For example, going from
        /// null to null, or from 5 to 5, raises nothing.
        /// </summary>
        protected void SetProperty<T>(string propertyName, ref T data, T newValue)
        {
            T oldValue = data;

            if (oldValue != null || newValue != null)
            {
                // The first test catches a change from null to a value, because calling Equals on
                // a null old value would throw.
                if ((oldValue == null && newValue != null) || !oldValue.Equals(newValue))
                {
                    data = newValue;
                    OnPropertySet(new PropertySetEventArgs(this, propertyName, oldValue, newValue));
                }
            }
        }

        /// <summary>
        /// Must be called by subclasses when a property is set.
        /// </summary>
        /// <param name="e">Arguments indicating the set.</param>
        protected virtual void OnPropertySet(PropertySetEventArgs e)
        {
        }
        #endregion

        #region Private Helpers.
        /// <summary>
        /// Helper used to get a property descriptor based on a property name.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The returned descriptor</returns>
        private PropertyDescriptor GetDescriptor(string propertyName)
        {
            PropertyDescriptorCollection collection;
            Type type = this.GetType();

            // Descriptors for a custom type descriptor can differ between instances, so they are
            // fetched per instance and are never cached.
            if (this is ICustomTypeDescriptor)
            {
                collection = TypeDescriptor.GetProperties(this);
            }
            else if (!m_descriptors.TryGetValue(type, out collection))
            {
                collection = TypeDescriptor.GetProperties(type);
                // The cache is static and has no lock, so filling it from several threads at once
                // can fail.
                m_descriptors.Add(type, collection);
            }

            // Descriptor lookup by name is exact, so a name that differs only in case counts as
            // missing.
            PropertyDescriptor descriptor = collection[propertyName];

            if (descriptor == null)
                throw new InvalidOperationException("No such property");

            return descriptor;
        }

        private static Dictionary<Type, PropertyDescriptorCollection> m_descriptors = new Dictionary<Type, PropertyDescriptorCollection>();
        #endregion
    }
}
