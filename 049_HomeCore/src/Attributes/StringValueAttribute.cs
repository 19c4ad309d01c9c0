using System;

namespace Home.Core.Attributes
{
    /// <summary>
    /// Gives a field, such as an enum value, a string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        private readonly string m_value;

        public StringValueAttribute(string value)
        {
            m_value = value;
        }

        public string Value
        {
            get { return m_value; }
        }
    }
}
