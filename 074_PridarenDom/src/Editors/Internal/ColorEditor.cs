using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using Pridaren.Controls.PropertyEditing;

using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Color picker property editor based on the .NET framework's UI type editor.</summary>
    public class ColorEditor : System.Drawing.Design.ColorEditor
    {
        #region EditValue

        /// <summary>
        /// Edits given value, converting between the edited property's type and System.Drawing.Color.
        /// The converison allows the simple color editing dialog to work for any color property
        /// which can convert to or from a .NET System.Drawing.Color object.</summary>
        /// <param name="context">Provides format context, which is an ITypeDescriptorContext interface
        /// that provides a format context that can be used to extract additional information
        /// about the environment this formatter is being invoked from</param>
        /// <param name="provider">Service provider object, typically an IServiceProvider, used to get
        /// an IWindowsFormsEditorService object, which can be used to display UI elements
        /// for selecting the color</param>
        /// <param name="value">Value (usually the Color prior to editing) that is edited</param>
        /// <returns>Edited value</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Both directions use the property's own converter, so it must convert to and from
            // Color.
            TypeConverter converter = context.PropertyDescriptor.Converter;
            // a null value is edited as a transparent color

            object oldVal = value == null ? Color.Transparent : value;
            // The converter must produce a Color, or the cast throws.
            Color oldColor = (Color)converter.ConvertTo(oldVal, typeof(System.Drawing.Color));
            Color newColor = (Color)base.EditValue(context, provider, oldColor);
            // The result is converted back, so the property receives its own type rather than a
            // Color.
            return converter.ConvertFrom(newColor);
        }

        #endregion

        #region PaintValue

        /// <summary>
        /// Paints the Color given the context using the specified rectangle,
        /// converting the type to System.Drawing.Color where necessary.</summary>
        /// <param name="e">PaintValueEventArgs used to implement the painting method</param>
        public override void PaintValue(PaintValueEventArgs e)
        {
            // Color values are painted directly, without going through the converter.
            if (e.Value is Color)
            {
                base.PaintValue(e);
                return;
            }

            TypeConverter converter = e.Context.PropertyDescriptor.Converter;

            // if painting a non-Sysem.Drawing.Color value which cannot be converted to .Net color
            //(such as DisplayColorRef.ColorEvaluator, which doesn't derive from Color), don't do anything
            object o = converter.ConvertTo(e.Value, typeof(System.Drawing.Color));
            if (o is Color)
            {
                Color color = (Color)o;
                base.PaintValue(new PaintValueEventArgs(e.Context, color, e.Graphics, e.Bounds));
            }
        }

        #endregion
    }
}
