using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using Pridaren.Controls.PropertyEditing;

using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Type editor used for editing, positioning, and adding or removing child items in a child collection.
    /// Requires child type to implement a PropertyEditor.IPropertyGridItem property that provides
    /// an ICustomTypeDescriptor with the child item's properties.</summary>    
    public class ChildCollectionEditor : CollectionEditor, IAnnotatedParams
    {
        /// <summary>
        /// Constructor</summary>
        public ChildCollectionEditor()
            : base(typeof(System.Collections.IList))
        {
        }

        #region IAnnotatedParams

        /// <summary>
        /// Initializes editor by parsing string parameters</summary>
        /// <param name="parameters">Parameters to parse (namespace, type and display text)</param>
        public void Initialize(string[] parameters)
        {
            // The expected parameters are namespace, complex type name and display text, and fewer
            // than three throws. The type is resolved now, so its schema must already be
            // registered.
            if (parameters.Length >= 3)
            {
                string ns = parameters[0];
                string name = parameters[1];
                if (parameters.Length >= 3)
                    m_displayText = parameters[2];
                DomSchema schema = DomSchemaRegistry.GetSchema(ns);
                m_type = schema.GetComplexType(name);
            }
            else
                throw new ArgumentException("Can't parse parameters");
        }

        #endregion

        #region EditValue

        /// <summary>
        /// Edits the value of a child collection property</summary>
        /// <param name="context">Context</param>
        /// <param name="provider">Provider</param>
        /// <param name="value">Value</param>
        /// <returns>Edited value</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ChildCollectionPropertyDescriptor property = (ChildCollectionPropertyDescriptor)context.PropertyDescriptor;
            return base.EditValue(context, provider, value);
        }

        #endregion

        #region CollectionEditor Overrides

        /// <summary>
        /// Gets child collection item type</summary>
        /// <returns>DOM object</returns>
        protected override Type CreateCollectionItemType()
        {
            // New items added through the editor are DomObjects.
            return typeof(DomObject);
        }

        /// <summary>
        /// Creates a new instance of the specified type</summary>
        /// <param name="itemType">Type of item to create</param>
        /// <returns>New instance of specified item type</returns>
        protected override object CreateInstance(Type itemType)
        {
            // Items can't be created until Initialize has set the child type.
            if (m_type == null)
                throw new InvalidOperationException("Child DomObject type is not set up");
            return new DomObject(m_type);
        }

        /// <summary>
        /// Gets text to display</summary>
        /// <param name="value">Value for which to get display text</param>
        /// <returns>Display text</returns>
        protected override string GetDisplayText(object value)
        {
            // When a display text was given, every item shows that same text.
            if (m_displayText != null)
                return m_displayText;
            else
                return base.GetDisplayText(value);
        }

        /// <summary>
        /// Gets array of items</summary>
        /// <param name="editValue">Edited value</param>
        /// <returns>Items</returns>
        protected override object[] GetItems(object editValue)
        {
            // Items are shown as property wrappers, not as DomObjects, so the editor lists their
            // IEditableProperties. Every element must be a DomObject for the cast to succeed.
            object[] items = base.GetItems(editValue);
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = GetProperties((DomObject)items[i]);
            }
            return items;
        }

        /// <summary>
        /// Gets the objects from instance</summary>
        /// <param name="instance">Edited value</param>
        /// <returns>List of objects referenced by instance</returns>
        protected override System.Collections.IList GetObjectsFromInstance(object instance)
        {
            // New instances are wrapped in the same way as existing items, so the editor's list
            // only ever holds wrappers.
            PropertyCollectionWrapper properties = GetProperties((DomObject)instance);
            return base.GetObjectsFromInstance(properties);
        }

        /// <summary>
        /// Sets edited values given the collection editor's type and an array of values</summary>
        /// <param name="editValue">Edited value</param>
        /// <param name="value">Value</param>
        /// <returns>New edited value</returns>
        protected override object SetItems(object editValue, object[] value)
        {
            // This reverses GetItems. Each wrapper is replaced in place by its owning DomObject
            // before the base stores the list, so every element must be a
            // PropertyCollectionWrapper.
            for (int i = 0; i < value.Length; i++)
            {
                PropertyCollectionWrapper properties = (PropertyCollectionWrapper)value[i];
                value[i] = properties.GetPropertyOwner(null);
            }
            return base.SetItems(editValue, value);
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Gets property collection wrapper based on given DomObject</summary>
        /// <param name="domObject">Schema or user DOM object</param>
        /// <returns>List of property descriptors and DomObject</returns>
        private PropertyCollectionWrapper GetProperties(DomObject domObject)
        {
            // Collect the property descriptors of all IEditableProperties interfaces of the DOM object.
            System.Collections.Generic.List<PropertyDescriptor> properties =
                new System.Collections.Generic.List<PropertyDescriptor>();
            // Descriptors from all interfaces are concatenated in enumeration order. Duplicates
            // are kept.
            System.Collections.Generic.IEnumerable<IEditableProperties> childInterfaces =
                domObject.CreateInterfaces<IEditableProperties>();
            foreach (IEditableProperties childInterface in childInterfaces)
            {
                //get propertydescriptors from all child interfaces
                foreach (PropertyDescriptor propertyDescriptor in childInterface.GetPropertyDescriptors())
                {
                    properties.Add(propertyDescriptor);
                }
            }
            PropertyDescriptor[] pds = new PropertyDescriptor[properties.Count];
            properties.CopyTo(pds, 0);
            PropertyCollectionWrapper PropertyCollection =
                new PropertyCollectionWrapper(pds,
                    domObject);

            return PropertyCollection;
        }

        #endregion

        #region Private Fields

        private DomComplexType m_type;
        private string m_displayText;

        #endregion
    }
}
