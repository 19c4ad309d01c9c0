/*
 * Converts between float[] and comma-separated text for a property grid. Both directions use the
 * invariant culture, so the comma stays a separator and the decimal point a dot whatever the
 * user's locale.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Home.ObjectEditor.PropertyEditing
{
    /// <summary>
    /// Shows a vector (float[] of a fixed size) as "x, y, z" and reads it back from that text.
    /// </summary>
    internal class VectorFloatConverter : TypeConverter
    {
        private readonly int m_size;

        public VectorFloatConverter(int size)
        {
            m_size = size;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // String is the only source type added here; any other type goes to the base
            // converter.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            // Empty pieces are dropped, so "1,,2,3" counts as three values when the size is 3.
            string[] parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != m_size)
            {
                // Text with the wrong number of values is rejected rather than padded or
                // truncated.
                throw new FormatException(string.Format("A vector has {0} values: {1}", m_size, text));
            }
            // Each piece is trimmed and parsed invariantly: " 1.5, 2 ,3" gives {1.5, 2, 3}. A
            // piece that isn't a number makes float.Parse throw FormatException.
            return parts.Select(p => float.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is float[])
            {
                // Example: {1, 0.5, -2} is shown as "1, 0.5, -2". The array's length is not
                // checked when converting to text.
                return string.Join(", ", ((float[])value).Select(f => f.ToString(CultureInfo.InvariantCulture)));
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
