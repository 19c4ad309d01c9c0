/*
 * Presents the entries of an IDictionary as properties in a property grid. GetProperties builds
 * one DictionaryPropertyDescriptor per entry on every call, named by the key's ToString, so the
 * grid sees the keys present at that moment. The descriptors read and write the dictionary
 * directly and ignore the component passed to them. The other ICustomTypeDescriptor members defer
 * to TypeDescriptor for the adapter itself, and the adapter's read-only flag is handed to every
 * descriptor it creates.
 */
using System;
using Pridaren.Editors.PropertyEditing;
using System.ComponentModel;
using System.Collections;

namespace Home.ObjectEditor
{
    /// <summary>
    /// A class for interfacing Dictionary type objects to the property grid.
    /// </summary>
    public class DictionaryPropertyGridAdapter : System.ComponentModel.ICustomTypeDescriptor
    {
        protected IDictionary m_dictionary;
        /// <summary>
        /// An empty attribute collection, shared by every call to GetAttributes.
        /// </summary>
        protected AttributeCollection m_collection = new AttributeCollection();
        protected bool m_readOnly;

        public DictionaryPropertyGridAdapter(IDictionary d)
        {
            m_dictionary = d;
            m_readOnly = false;
        }

        public DictionaryPropertyGridAdapter(IDictionary d, bool readOnly)
        {
            m_dictionary = d;
            m_readOnly = readOnly;
        }

        #region ICustomTypeDescriptor Members

        public AttributeCollection GetAttributes()
        {
            return m_collection;
        }

        public string GetClassName()
        {
            // Passing true for noCustomTypeDesc makes TypeDescriptor build the default description
            // instead of calling back into this ICustomTypeDescriptor, which would recurse; the
            // calls below do the same.
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and every entry is returned.
            return GetProperties();
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            ArrayList properties = new ArrayList();
            // Keys whose ToString results are equal give descriptors with the same name.
            foreach (DictionaryEntry o in m_dictionary)
            {
                properties.Add(new DictionaryPropertyDescriptor(m_dictionary, o.Key, m_readOnly));
            }

            PropertyDescriptor[] props = (PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor));

            return new PropertyDescriptorCollection(props);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The adapter itself (its descriptors ignore the owner): Mono's grid puts the owner in place of the
            // adapter among the objects it shows, and its Refresh would then list the dictionary's own members
            return this;
        }

        #endregion ICustomTypeDescriptor Members
    }

    /// <summary>
    /// Exposes one dictionary entry as a property. The key is fixed, but the value, and so the
    /// reported type, is read from the dictionary on each access.
    /// </summary>
    class DictionaryPropertyDescriptor : PropertyDescriptor
    {
        public object Key { get => m_key; }

        protected IDictionary m_dictionary;
        private object m_key;
        private bool m_readOnly;

        internal DictionaryPropertyDescriptor(IDictionary d, object key)
            : base(key.ToString(), null)
        {
            m_dictionary = d;
            m_key = key;
            m_readOnly = false;
        }

        internal DictionaryPropertyDescriptor(IDictionary d, object key, bool readOnly)
            : base(key.ToString(), null)
        {
            m_dictionary = d;
            m_key = key;
            m_readOnly = readOnly;
        }

        public override object GetEditor(Type editorBaseType)
        {
            return base.GetEditor(editorBaseType);
        }

        public override TypeConverter Converter
        {
            get
            {
                // float[] values are converted with FloatArrayConverter; other types use the
                // converter the base finds for the value's type.
                if (PropertyType == typeof(float[]))
                {
                    return new FloatArrayConverter();
                }
                return base.Converter;
            }
        }

        public override Type PropertyType
        {
            get
            {
                // The reported type is that of the value stored now, so it changes if a value of
                // another type is written. The entry's value must not be null.
                return m_dictionary[m_key].GetType();
            }
        }

        public override void SetValue(object component, object value)
        {
            // Writes straight into the dictionary and ignores the component, as GetValue does.
            m_dictionary[m_key] = value;
        }

        public override object GetValue(object component)
        {
            return m_dictionary[m_key];
        }

        public override bool IsReadOnly
        {
            get
            {
                return m_readOnly;
            }
        }

        public override Type ComponentType
        {
            get
            {
                // No component type is given, because the property lives in the dictionary rather
                // than on a class.
                return null;
            }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
            return;
        }

        /// <summary>
        /// Values cannot be reset, and returning false here means the grid does not show them as
        /// changed from a default.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
