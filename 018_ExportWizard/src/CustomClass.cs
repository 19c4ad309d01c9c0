/*
 * Presents a list of CustomProperty entries as dynamic properties through ICustomTypeDescriptor,
 * so a consumer asking for properties with an attribute filter gets one descriptor per entry
 * instead of the class's own members. Most other descriptor queries fall back to TypeDescriptor
 * with noCustomTypeDesc set, which returns default metadata rather than calling back into this
 * class. Each CustomProperty reads and writes one entry of a string dictionary that it shares with
 * its creator, so a change made through Value lands directly in that dictionary.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using SetLib;

namespace ExportWizard
{
    /// <summary>
    /// Items live in CollectionBase's List; the indexer casts on read, so every item stored must be
    /// a CustomProperty.
    /// </summary>
    public class CustomClass : CollectionBase, ICustomTypeDescriptor
    {

        public void Add(CustomProperty Value)
        {

            this.List.Add(Value);

        }

        /// <summary>
        /// Matches on Name and removes only the first match; returning right after the Remove keeps
        /// the foreach from moving on through a list it has just changed. Nothing happens when no
        /// name matches.
        /// </summary>
        public void Remove(string Name)
        {

            foreach (CustomProperty prop in this.List)
            {
                if (prop.Name == Name)
                {
                    this.List.Remove(prop);
                    return;
                }
            }

        }

        public CustomProperty this[int index]
        {

            get
            {
                return ((CustomProperty)(this.List[index]));
            }
            set
            {
                this.List[index] = value;
            }
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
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
            // Builds one descriptor per item in list order, and an empty collection gives an empty
            // result. The attribute filter is handed to each descriptor and is not used to drop
            // items.
            PropertyDescriptor[] newProps = new PropertyDescriptor[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                CustomProperty prop = this[i];

                newProps[i] = new CustomPropertyDescriptor(ref prop, attributes);

            }
            return new PropertyDescriptorCollection(newProps);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Unlike the filtered overload, this passes noCustomTypeDesc as true, so it returns
            // the class's reflected properties, not the CustomProperty entries.
            return TypeDescriptor.GetProperties(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The collection itself is reported as the owner of every descriptor it hands out.
            return this;
        }

    }

    /// <summary>
    /// The key picks a slot in a dictionary held by reference, so several properties and the object
    /// that created them all see the same values.
    /// </summary>
    public class CustomProperty
    {
        private Dictionary<string, string> _keyValues;
        private ArgVal _argVal;

        private string _propertyName = string.Empty;

        private string _category = "";
        private string _description = "";
        private string _key = "";

        private string _guiType = "";
        private List<string> _guiArgs = new List<string>();

        public CustomProperty(string sName, Dictionary<string, string> keyValues, string key, string category, string description, string guiType, List<string> guiArgs, ArgVal argval)
        {

            _propertyName = sName;
            _category = category;
            _description = description;
            _keyValues = keyValues;
            _key = key;
            _guiType = guiType;
            _guiArgs = guiArgs;

            _argVal = argval;

        }

        // Determines whether the property is read-only.

        public bool ReadOnly
        {
            get { return false; }
        }

        // Determines whether the property appears in the Properties window.

        public bool Visible
        {
            get { return true; }
        }

        // Returns the name of the property.

        public string Name
        {
            get { return _propertyName; }
        }

        // Returns or sets the value of the property.

        public object Value
        {
            // Throws KeyNotFoundException if the key was never added to the shared dictionary.
            get { return _keyValues[_key]; }
            set
            {
                // Validation runs before the empty check, so an empty string is still validated,
                // and whatever Validate does with bad input happens before any write.
                if (_argVal != null)
                {
                    _argVal.Validate((string)value);
                }

                // An empty string leaves the stored value as it was rather than clearing it.
                if ((string)value == "")
                {
                    return;
                }

                _keyValues[_key] = (string)value;
            }
        }

        // Returns the property category.

        public string Category
        {
            get { return _category; }
        }

        // Returns the property description.

        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Stored and returned as given; for a dropdown, GuiArgs alternates choice key and choice
        /// value.
        /// </summary>
        public string GuiType
        {
            get { return _guiType; }
            set { _guiType = value; }
        }

        public List<string> GuiArgs
        {
            get { return _guiArgs; }
            set { _guiArgs = value; }
        }
    } // End Class CustomProperty
}
