using System;
using System.ComponentModel;
using System.Globalization;

namespace Pridaren.Dom
{
    /// <summary>
    /// TypeConverter for DomUri so that the UriSetting Editor knows how to convert
    /// a DomUri object into a string, so it can be edited in a more natural 
    /// 'file path' format.</summary>
    public class DomUriTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether or not TypeConverter can handle conversions from the given type</summary>
        /// <param name="context">Context</param>
        /// <param name="srcType">Src type</param>
        /// <returns>Returns whether or not TypeConverter can handle conversions from the given type</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            // Only string conversion is supported in both directions; the property editor edits
            // the URI as text.
            return (srcType == typeof(System.String));
        }

        /// <summary>
        /// Returns whether or not TypeConverter can handle conversions to the given type</summary>
        /// <param name="context">Context</param>
        /// <param name="destType">Dest type</param>
        /// <returns>Returns whether or not TypeConverter can handle conversions to the given type</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return (destType == typeof(System.String));
        }

        /// <summary>
        /// Returns whether or not this type converter can convert an object of the given 
        /// type to the type of this converter, using the specified context.</summary>
        /// <param name="context">Context</param>
        /// <param name="culture">Culture</param>
        /// <param name="value">Value</param>
        /// <returns>Conversion of the DomUri to a string</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var strValue = value as string;
            // Strings that do not form a valid Uri make the DomUri constructor throw
            // ArgumentException. Values that are not strings are returned unchanged.
            return strValue != null ? new DomUri(strValue) : value;
        }

        /// <summary>
        /// Converts the given value to the specified type, using the specified context and 
        /// culture information.</summary>
        /// <param name="context">Context</param>
        /// <param name="culture">Culture</param>
        /// <param name="value">Value</param>
        /// <param name="destType">Dest type</param>
        /// <returns>Conversion of the DomUri to a string</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            var valueUri = value as DomUri;
            // Anything other than a DomUri going to string is handed back unchanged instead of
            // converted.
            return valueUri != null && destType == typeof(string) ? valueUri.ToString() : value;
        }
    }
}
