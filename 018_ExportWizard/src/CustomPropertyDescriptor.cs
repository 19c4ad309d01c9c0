/*
 * Adapts a CustomProperty to the PropertyDescriptor model, so a property grid on a CustomClass can
 * show it. Name, category, description, read-only flag and visibility come straight from the
 * property, and values are read from and written to the property itself, whatever component the
 * grid passes. A dropdown GuiType swaps in a converter limited to a fixed list of keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ExportWizard
{
    /// <summary>
    /// Shows one CustomProperty in a property grid as a text property; a "dropdown" property
    /// offers its choice keys (the even entries of GuiArgs) to pick from.
    /// </summary>
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        private readonly CustomProperty _property;

        public CustomPropertyDescriptor(ref CustomProperty property, Attribute[] attributes)
            : base(property.Name, attributes)
        {
            _property = property;
        }

        public override Type ComponentType { get { return typeof(CustomClass); } }
        public override bool IsReadOnly { get { return _property.ReadOnly; } }
        public override Type PropertyType { get { return typeof(string); } }
        public override string Category { get { return _property.Category; } }
        public override string Description { get { return _property.Description; } }
        public override bool IsBrowsable { get { return _property.Visible; } }

        public override TypeConverter Converter
        {
            // A new converter is built on each read of Converter, from GuiArgs as it is at that
            // moment.
            get { return _property.GuiType == "dropdown" ? new ChoiceConverter(_property.GuiArgs) : base.Converter; }
        }

        /// <summary>
        /// Reset is not offered, and the value is never marked for serialization.
        /// </summary>
        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return false; }
        public override object GetValue(object component) { return _property.Value; }
        public override void SetValue(object component, object value) { _property.Value = value; }

        private class ChoiceConverter : StringConverter
        {
            private readonly List<string> _keys = new List<string>();

            public ChoiceConverter(List<string> guiArgs)
            {
                // Stepping by two keeps the keys: ["low","0","high","1"] gives "low" and "high",
                // and a list of odd length keeps its last entry as a key.
                for (int i = 0; i < guiArgs.Count; i += 2)
                    _keys.Add(guiArgs[i]);
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            /// <summary>
            /// Exclusive, so the user can only pick one of the keys and cannot type some other
            /// value.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) { return new StandardValuesCollection(_keys); }
        }
    }
}
