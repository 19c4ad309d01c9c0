/*
 * Type converter for a color stored as an Int32 in ARGB form, so a property grid can show and edit
 * it as a Color or as text. Strings and Colors come in and leave as ARGB integers, and integers go
 * out as a Color or as text produced by the standard Color converter.
 */
using System;
using System.Drawing;
using System.Drawing.Design;


using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.ComponentModel;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
	public class IntColorConverter : TypeConverter
	{
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string) || srcType == typeof(Color);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string) || destType == typeof(Color);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A null input converts to null instead of reaching the base converter.
            if (value == null)
            {
                return null;
            }

            if (value is string)
            {
                // The framework's Color converter parses the text, so any form it accepts works;
                // for example "Red" becomes Color.Red, whose ToArgb is -65536 (0xFFFF0000).
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
                Color color = (Color)converter.ConvertFrom(context, culture, value);
                return color.ToArgb();
            }

            if (value is Color)
            {
                Color color = (Color)value;
                return color.ToArgb();
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (value == null)
            {
                return null;
            }

            // A Color input is first reduced to its ARGB integer, so the Int32 branch below
            // handles both input types.
            if (value is Color)
            {
                Color color = (Color)value;
                value = color.ToArgb();
            }

            if (value is Int32)
            {
                if (destType == typeof(string))
                {
                    Color color = Color.FromArgb((Int32)value);
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
                    return converter.ConvertTo(context, culture, color, destType);
                }
                else if (destType == typeof(Color))
                {
                    return Color.FromArgb((Int32)value);
                }
            }

            // Any other value type or target type falls through to the base converter.
            return base.ConvertTo(context, culture, value, destType);
        }
	}
}
