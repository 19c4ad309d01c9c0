/*
 * Restricts a string value to a fixed list of names. EnumUITypeEditor shows the names in a
 * drop-down list box, and EnumTypeConverter offers them as the only standard values. Each class
 * keeps its own names array, which DefineEnum sets and which is empty until set or when set to
 * null. The two arrays are not linked, so each instance needs its own DefineEnum call.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>Edits a value by choosing one of a list of names in a drop-down list</summary>
    public class EnumUITypeEditor : UITypeEditor
    {
        public EnumUITypeEditor()
        {
        }

        public EnumUITypeEditor(string[] names)
        {
            DefineEnum(names);
        }

        /// <summary>Sets the names to choose from (null: none)</summary>
        public void DefineEnum(string[] names)
        {
            m_names = names ?? new string[0];
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider != null ? (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
            // Without the Windows Forms editor service (no provider, or a provider that does not
            // offer it), the value is returned unedited.
            if (service == null)
                return value;
            var list = new ListBox { BorderStyle = BorderStyle.None, IntegralHeight = true };
            list.Items.AddRange(m_names);
            // If the value is not a string or not one of the names, nothing starts selected.
            list.SelectedItem = value as string;
            // A click picks the item and closes the drop-down. DropDownControl blocks until the
            // drop-down closes.
            list.Click += (s, e) => service.CloseDropDown();
            service.DropDownControl(list);
            // If the drop-down closes with nothing selected, the old value is kept.
            return list.SelectedItem ?? value;
        }

        private string[] m_names = new string[0];
    }

    /// <summary>Converts a value that is one of a list of names; the names are its standard values</summary>
    public class EnumTypeConverter : TypeConverter
    {
        /// <summary>Sets the names (null: none)</summary>
        public void DefineEnum(string[] names)
        {
            m_names = names ?? new string[0];
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the grid offers only these names and no free text.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(m_names);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Strings pass through without being checked against the names.
            return value is string ? value : base.ConvertFrom(context, culture, value);
        }

        private string[] m_names = new string[0];
    }
}
