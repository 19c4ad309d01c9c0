using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// A simple Dom type: the type of an attribute or of an element's text value. Values are held
    /// as .NET values (bool, byte, short, int, ..., string, DomUri, or arrays of them for XSD
    /// lists) and converted to and from their XML text form.</summary>
    public class DomSimpleType : DomType
    {
        /// <summary>The kinds of value a simple type holds</summary>
        public enum SimpleType
        {
            Boolean, Int8, Int16, Int32, Int64, UInt16, UInt32, UInt64, Single, Double, Decimal,
            String, DateTime, Uri,
            BooleanArray, Int8Array, Int16Array, Int32Array, Int64Array, UInt16Array, UInt32Array,
            UInt64Array, SingleArray, DoubleArray, DecimalArray, StringArray,
        }

        /// <summary>Constructor</summary>
        /// <param name="name">Type name</param>
        /// <param name="annotation">Schema annotations</param>
        /// <param name="typeEnum">Kind of value</param>
        /// <param name="length">Number of items of an array type; int.MaxValue when it varies; 1 for others</param>
        /// <param name="validator">Chain of facet validators, or null</param>
        public DomSimpleType(XmlQualifiedName name, IEnumerable<XmlNode> annotation, SimpleType typeEnum, int length, DomValueValidator validator)
            : base(name, annotation)
        {
            m_typeEnum = typeEnum;
            m_length = length;
            m_validator = validator;
            m_type = s_types[(int)typeEnum];
        }

        /// <summary>Gets the kind of value</summary>
        public SimpleType TypeEnum
        {
            get { return m_typeEnum; }
        }

        /// <summary>Gets the .NET type of the values</summary>
        public Type Type
        {
            get { return m_type; }
        }

        /// <summary>Gets whether values are arrays (XSD lists)</summary>
        public bool IsArray
        {
            get { return m_type.IsArray; }
        }

        /// <summary>Gets the number of items of an array type (int.MaxValue when it varies)</summary>
        public int Length
        {
            get { return m_length; }
        }

        /// <summary>Gets the first of the facet validators (enumeration, bounds), or null</summary>
        public DomValueValidator Validator
        {
            get { return m_validator; }
        }

        /// <summary>The default of every Uri type: an empty, unresolvable reference</summary>
        public static readonly DomUri DefaultUri = new DomUri(string.Empty);

        /// <summary>Gets the default value: zero, false, empty string or array, made valid by the facets</summary>
        public object GetDefault()
        {
            object value;
            if (m_type.IsArray)
                value = Array.CreateInstance(m_type.GetElementType(), m_length == int.MaxValue ? 0 : m_length);
            else if (m_typeEnum == SimpleType.String)
                value = string.Empty;
            else if (m_typeEnum == SimpleType.Uri)
                value = DefaultUri;
            else
                value = Activator.CreateInstance(m_type);
            for (DomValueValidator v = m_validator; v != null && !m_type.IsArray; v = v.Next)
                value = v.MakeValid(value);
            return value;
        }

        /// <summary>Throws InvalidOperationException if the value is not null and not a valid value of this type</summary>
        public void Validate(object value)
        {
            if (value == null)
                return;
            if (!m_type.IsInstanceOfType(value))
                throw new InvalidOperationException("Value of type " + value.GetType().Name + " is not a " + m_type.Name);
            Array array = value as Array;
            if (array != null)
            {
                if (m_length != int.MaxValue && array.Length != m_length)
                    throw new InvalidOperationException("Array length must be " + m_length);
                if (m_validator != null)
                    foreach (object item in array)
                        m_validator.Validate(item);
            }
            else if (m_validator != null)
            {
                m_validator.Validate(value);
            }
        }

        /// <summary>Gets whether two values are equal; arrays are compared item by item</summary>
        public bool AreEqual(object value1, object value2)
        {
            if (value1 == null || value2 == null)
                return value1 == value2;
            Array a1 = value1 as Array, a2 = value2 as Array;
            if (a1 != null && a2 != null)
            {
                if (a1.Length != a2.Length)
                    return false;
                for (int i = 0; i < a1.Length; i++)
                    if (!Equals(a1.GetValue(i), a2.GetValue(i)))
                        return false;
                return true;
            }
            if (value1 is DomUri && value2 is DomUri)
                return value1 == value2 || value1.ToString() == value2.ToString();
            return value1.Equals(value2);
        }

        /// <summary>Gets a copy of the value that shares no state with it (arrays and references are copied)</summary>
        public object Clone(object value)
        {
            Array array = value as Array;
            if (array != null)
                return array.Clone();
            DomUri uri = value as DomUri;
            if (uri != null && uri != DefaultUri)
                return uri.Clone();
            return value;
        }

        /// <summary>Converts the XML text form into a value of this type</summary>
        public object Convert(string text)
        {
            if (text == null)
                return null;
            if (m_type.IsArray)
            {
                string[] items = text.Split(s_whitespace, StringSplitOptions.RemoveEmptyEntries);
                Type elementType = m_type.GetElementType();
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(ConvertScalar(items[i], elementType), i);
                return array;
            }
            if (m_typeEnum == SimpleType.Uri)
                return new DomUri(text.Trim());
            return ConvertScalar(text, m_type);
        }

        /// <summary>Converts a value of this type into its XML text form</summary>
        public string Convert(object value)
        {
            if (value == null)
                return string.Empty;
            Array array = value as Array;
            if (array != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (object item in array)
                {
                    if (sb.Length > 0)
                        sb.Append(' ');
                    sb.Append(ScalarToString(item));
                }
                return sb.ToString();
            }
            return ScalarToString(value);
        }

        private static object ConvertScalar(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            text = text.Trim();
            if (type == typeof(bool))
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(float))
                return XmlConvert.ToSingle(text);
            if (type == typeof(double))
                return XmlConvert.ToDouble(text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string ScalarToString(object value)
        {
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is float)
                return XmlConvert.ToString((float)value);
            if (value is double)
                return XmlConvert.ToString((double)value);
            if (value is DateTime)
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        private static readonly Type[] s_types =
        {
            typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint),
            typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(DateTime), typeof(DomUri),
            typeof(bool[]), typeof(byte[]), typeof(short[]), typeof(int[]), typeof(long[]), typeof(ushort[]), typeof(uint[]),
            typeof(ulong[]), typeof(float[]), typeof(double[]), typeof(decimal[]), typeof(string[]),
        };
        private static readonly char[] s_whitespace = { ' ', '\t', '\r', '\n' };

        private readonly SimpleType m_typeEnum;
        private readonly Type m_type;
        private readonly int m_length;
        private readonly DomValueValidator m_validator;
    }
}
