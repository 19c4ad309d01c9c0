using System;
using System.ComponentModel;
using System.Drawing.Design;

using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Date and time editor based on the .NET framework's DateTimeEditor, converting
    /// between the edited property's type and System.DateTime where necessary.</summary>
    public class DateTimeEditor : System.ComponentModel.Design.DateTimeEditor
    {
        #region EditValue

        /// <summary>
        /// Edits given value</summary>
        /// <param name="context">Provides format context, which is an ITypeDescriptorContext interface
        ///  that provides a format context that can be used to extract additional information
        ///  about the environment this formatter is being invoked from</param>
        /// <param name="provider">Service provider object, typically an IServiceProvider, used to get
        /// an IWindowsFormsEditorService object, which can be used to display UI elements
        /// for selecting the date</param>
        /// <param name="value">Value prior to editing</param>
        /// <returns>Edited value</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            TypeConverter converter = context.PropertyDescriptor.Converter;
            // value must be non-null. Its runtime type also decides how the edited result is
            // converted back.
            DateTime dateTime = GetDateTime(value, converter);
            DateTime newTime = (DateTime)base.EditValue(context, provider, dateTime);
            // The edited DateTime is handed back as is, or converted to the original value's type.
            return GetValue(newTime, value.GetType(), converter);
        }

        #endregion

        #region PaintValue

        /// <summary>
        /// Paints the value given the painting packet</summary>
        /// <param name="e">Object that contains information about what to paint</param>
        public override void PaintValue(PaintValueEventArgs e)
        {
            TypeConverter converter = e.Context.PropertyDescriptor.Converter;
            // Values that don't convert to a DateTime make the cast in GetDateTime throw while
            // painting.
            DateTime dateTime = GetDateTime(e.Value, converter);           
            base.PaintValue(new PaintValueEventArgs(e.Context, dateTime, e.Graphics, e.Bounds));
        }

        #endregion

        #region Private Helpers

        private DateTime GetDateTime(object value, TypeConverter converter)
        {
            // DateTime values are used directly. Anything else needs a converter that yields a
            // DateTime, or the cast throws.
            if (typeof(DateTime).IsAssignableFrom(value.GetType()))
                return (DateTime)value;
            else
                return (DateTime)converter.ConvertTo(value, typeof(DateTime));
        }

        private object GetValue(DateTime dateTime, Type type, TypeConverter converter)
        {
            // This is true for DateTime and for any type DateTime is assignable to, such as
            // IComparable. Those types receive the DateTime itself.
            if (type.IsAssignableFrom(typeof(DateTime)))
                return dateTime;
            else
                return converter.ConvertFrom(dateTime);
        }

        #endregion       
    }
}
