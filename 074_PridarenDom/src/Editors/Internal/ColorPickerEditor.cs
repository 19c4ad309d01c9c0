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
    /// Color picker property editor based on the color picker editor provided in the ATF control library.</summary>
    public class ColorPickerEditor : Sce.Atf.Controls.ColorPickerEditor, IAnnotatedParams
    {
        #region IAnnotatedParams

        /// <summary>
        /// Initializes editor by parsing string parameters</summary>
        /// <param name="parameters">Parameters to parse</param>
        public void Initialize(string[] parameters)
        {
            // The optional first parameter sets EnableAlpha from "true" or "false", in any case.
            // Other text makes Boolean.Parse throw FormatException. With no parameters the default
            // is kept.
            if (parameters.Length >= 1)
                EnableAlpha = Boolean.Parse(parameters[0]);
        }

        #endregion

        #region EditValue

        /// <summary>
        /// Edits given value converting between the edited property's type and System.Drawing.Color.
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
            TypeConverter converter = context.PropertyDescriptor.Converter;
            // Unlike ColorEditor, a null value goes straight to the converter. The result must be
            // a Color, or the cast throws.
            Color oldColor = (Color)converter.ConvertTo(value, typeof(System.Drawing.Color));
            Color newColor = (Color)(object)base.EditValue(context, provider, oldColor);
            // The picked Color is converted back to the property's own type.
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
            // Every value, even a Color, goes through the converter. Values that don't convert to
            // a Color are left unpainted.
            TypeConverter converter = e.Context.PropertyDescriptor.Converter;
            object o = converter.ConvertTo(e.Value, typeof(System.Drawing.Color));
            if (o != null && o is Color)
            {
                Color color = (Color)o;
                base.PaintValue(new PaintValueEventArgs(e.Context, color, e.Graphics, e.Bounds));
            }
        }

        #endregion
    }
}
