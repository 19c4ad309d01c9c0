/*
 * Type converters that let a property grid show and edit float arrays as text. FloatArrayConverter
 * writes each element multiplied by ScaleFactor, separated by spaces. It reads text by splitting
 * on spaces, commas or semicolons and dividing each number by ScaleFactor.
 * UniformFloatArrayConverter shows only the first element and turns one typed number into an array
 * of that number, sized like the property's current value. Both use the invariant culture whatever
 * culture is passed, so a dot is always the decimal separator.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>Shows an array of floats as one line of numbers ("1 2.5 0"), each times ScaleFactor, and reads it back</summary>
    public class FloatArrayConverter : TypeConverter
    {
        /// <summary>Gets or sets what the stored values are multiplied by to be shown (e.g. 180/pi: radians as degrees)</summary>
        public double ScaleFactor { get; set; } = 1;

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // For example, with ScaleFactor 180/pi, "90, 45" becomes about {1.5708f, 0.7854f}.
            // Empty text gives an empty array, and a token that is not a number throws
            // FormatException. The division is done in double, then cast to float.
            return text.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => (float)(float.Parse(s, CultureInfo.InvariantCulture) / ScaleFactor)).ToArray();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            float[] floats = value as float[];
            if (destinationType == typeof(string) && floats != null)
                return string.Join(" ", floats.Select(f => ((float)(f * ScaleFactor)).ToString("R", CultureInfo.InvariantCulture)));
            // Other inputs, such as null or a non-array value, fall back to the base conversion.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Shows an array of equal floats (a uniform scale) as one number; a number typed in sets every component</summary>
    public class UniformFloatArrayConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // The current array's length comes from the grid context. Without a context, instance
            // or descriptor, the result has three elements.
            float[] old = context != null && context.PropertyDescriptor != null && context.Instance != null
                ? context.PropertyDescriptor.GetValue(context.Instance) as float[] : null;
            float[] result = new float[old != null ? old.Length : 3];
            // Surrounding spaces are trimmed. Anything that is not a single number throws
            // FormatException.
            float f = float.Parse(text.Trim(), CultureInfo.InvariantCulture);
            for (int i = 0; i < result.Length; i++)
                result[i] = f;
            return result;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            float[] floats = value as float[];
            // Only the first element is shown; an empty array falls through to the base
            // conversion.
            if (destinationType == typeof(string) && floats != null && floats.Length > 0)
                return floats[0].ToString("R", CultureInfo.InvariantCulture);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
