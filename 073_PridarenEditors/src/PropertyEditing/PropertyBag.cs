using System;
using System.ComponentModel;
using System.Collections.Generic;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Editors.PropertyEditing
{

    /// <summary>
    /// Basic bag of properties suitable for actually editing.
    /// </summary>
    public class PropertyBag : CustomTypeDescriptor, IPropertyOwner
    {
        /// <summary>
        /// Stands in for null inside the dictionary, so a property set to null is still seen as
        /// present in the bag.
        /// </summary>
        private static object m_null = new object();

        /// <summary>
        /// Describes a bag property.
        /// </summary>
        public class BagPropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// The value the property had when this descriptor was built. It fixes PropertyType and
            /// is what ResetValue goes back to.
            /// </summary>
            private object m_initialValue;

            public BagPropertyDescriptor(string name, object value)
                : base(name, null)
            {
                m_initialValue = value;
            }
            
            /// <summary>
            /// Gets the category in which the property should be displayed.
            /// </summary>
            public override string Category
            {
                get { return "Misc"; }
            }

            /// <summary>
            /// Returns whether resetting an object changes its value.
            /// </summary>
            /// <param name="component">The object to test for reset capability.</param>
            /// <returns>true if resetting the component changes its value; otherwise, false.</returns>
            public override bool CanResetValue(object component)
            {
                return true;
            }

            /// <summary>
            /// Gets the type of the component this property is bound to.
            /// </summary>
            public override Type ComponentType
            {
                get { return typeof(PropertyBag); }
            }

            /// <summary>
            /// Gets the description of the property.
            /// </summary>
            public override string Description
            {
                get { return ""; }
            }

            /// <summary>
            /// Gets the type of the property.
            /// </summary>
            public override Type PropertyType
            {
                get
                {
                    // A property whose value was null when the descriptor was built is typed as
                    // object.
                    if (m_initialValue == null)
                        return typeof(object);

                    return m_initialValue.GetType();
                }
            }

            /// <summary>
            /// Gets a value indicating whether this property is read-only.
            /// </summary>
            public override bool IsReadOnly
            {
                get { return false; }
            }
            
            /// <summary>
            /// Resets the property value for this component.
            /// </summary>
            /// <param name="component">The component with the property value that is to be reset.</param>
            public override void ResetValue(object component)
            {
                (component as PropertyBag)[this.Name] = m_initialValue;
            }

            /// <summary>
            /// Determines a value indicating whether the value of this property needs to be persisted.
            /// </summary>
            /// <param name="component">The component with the property to be examined for persistence.</param>
            /// <returns>true if the property should be persisted; otherwise, false.</returns>
            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            public override object GetValue(object component)
            {
                // GetValue and SetValue assume the component is a PropertyBag; any other component
                // gives a null reference when the bag is used.
                return (component as PropertyBag)[this.Name];
            }

            public override void SetValue(object component, object value)
            {
                (component as PropertyBag)[this.Name] = value;
            }
        }

        /// <summary>
        /// Initializes an instance of the PropertyBag class.
        /// </summary>
        public PropertyBag()
        {
        }

        /// <summary>
        /// Adds a new name/value pair to the bag.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <param name="value">The property value.</param>
        public void Add(string name, object value)
        {
            // Duplicate names are rejected here, while the indexer only changes names that already
            // exist.
            if (m_values.ContainsKey(name))
                throw new InvalidOperationException("Property already in bag");

            Set(name, value);
        }

        /// <summary>
        /// Returns/sets the property with a given name.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <returns>The property value.</returns>
        public object this[string name]
        {
            get
            {
                return GetProperty(name);
            }

            set
            {
                SetProperty(name, value);
            }
        }

        public object GetProperty(string propertyName)
        {
            // A stored null is kept as the marker object, so ContainsKey tells a missing name
            // apart from a null value.
            if (!m_values.ContainsKey(propertyName))
                throw new InvalidOperationException("Property not in bag");

            object value = m_values[propertyName];

            // Turns the marker back into null before it is returned.
            if (value == m_null)
                value = null;

            return value;
        }

        public void SetProperty(string propertyName, object value)
        {
            // Because Set stores the marker in place of null, a name that is present never gives
            // null here, so null means the name is not in the bag.
            object oldValue;
            m_values.TryGetValue(propertyName, out oldValue);

            if (oldValue == null)
                throw new InvalidOperationException("Property not in bag");

            Set(propertyName, value);
            // When the previous value was null, the event reports the marker object as OldValue
            // rather than null.
            OnPropertySet(new PropertySetEventArgs(this, propertyName, oldValue, value));
        }

        /// <summary>
        /// Triggered when a property is set.
        /// </summary>
        public event EventHandler<PropertySetEventArgs> PropertySet;

        protected virtual void OnPropertySet(PropertySetEventArgs e)
        {
            var handler = PropertySet;
            
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Returns the object that represents the property.
        /// </summary>
        /// <param name="pd">Can be used to get extended semantics.</param>
        /// <returns>An object or null if the property should not be wrapped.</returns>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Returns a collection of property descriptors for the object represented by this type descriptor.
        /// </summary>
        /// <returns>A PropertyDescriptorCollection that represents the properties for this component instance.</returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            // Descriptors are built new on every call, taking each entry's current value as its
            // initial value.
            PropertyDescriptor[] properties = new PropertyDescriptor[m_values.Count];

            int i = 0;
            foreach (var entry in m_values)
                properties[i++] = new BagPropertyDescriptor(entry.Key, entry.Value);

            return new PropertyDescriptorCollection(properties);
        }

        /// <summary>
        /// Returns a collection of property descriptors for the object represented by this type descriptor.
        /// </summary>
        /// <param name="attributes">An array of attributes to use as a filter.  This can be 0.</param>
        /// <returns>A PropertyDescriptorCollection that represents the properties for this component instance that match the given set of attributes.</returns>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and every property is returned.
            return GetProperties();
        }

        private void Set(string propertyName, object value)
        {
            // Null is stored as the marker so the entry still counts as present.
            if (value == null)
                value = m_null;

            m_values[propertyName] = value;
        }

        private Dictionary<string, object> m_values = new Dictionary<string, object>();
    }
}
