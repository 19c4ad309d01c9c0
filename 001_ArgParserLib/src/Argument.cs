using System;

namespace ArgParserLib
{
    /// <summary>
    /// a class representing an individual argument from the command line
    /// </summary>
    public class Argument
    {
        private string m_Name;
        private string m_ShortName;
        private Type m_ValueType;
        private bool m_Required;
        private object m_Value;
        private object m_DefaultValue;
        private string m_Description;
        private bool m_Found;

        /// <summary>
        /// Instances are built only through ArgumentCreator, since the constructor is internal.
        /// </summary>
        public static Argument CreateFromDescriptor(ArgDescriptor desc)
        {
            return ArgumentCreator.Instance.Create(desc);
        }
        /// <summary>
        /// Value starts null and Found starts false until parsing records a match.
        /// </summary>
        internal Argument(string name, string shortName, Type valueType, bool Required, object DefaultVal, string Description)
        {
            m_Name = name;
            m_ShortName = shortName;
            m_ValueType = valueType;
            m_Required = Required;
            m_Description = Description;
            m_Value = null;
            m_DefaultValue = DefaultVal;
            m_Found = false;
        }

        /// <summary>
        /// Copies the default into Value but leaves Found false, so callers can tell a default from
        /// a supplied value.
        /// </summary>
        internal void SetFromDefault()
        {
            m_Value = m_DefaultValue;
        }

        /// <summary>
        /// full, un-abbreviated name of the argument
        /// </summary>
        public string FullName
        {
            get { return m_Name; }
        }

        /// <summary>
        /// an abbreviated, shortened version of the full name
        /// </summary>
        public string ShortName
        {
            get {  return m_ShortName; }
        }

        /// <summary>
        /// the type of the argument's value ( string, int, float, double, etc. )
        /// </summary>
        public Type ValueType
        {
            get { return m_ValueType; }
        }

        /// <summary>
        /// whether this argument is required in the command line
        /// </summary>
        public bool Required
        {
            get { return m_Required; }
        }

        /// <summary>
        /// Does not mark the argument as found; MarkAsFound must be called separately.
        /// </summary>
        internal void SetValue(object val)
        {
            m_Value = val;
        }
        /// <summary>
        /// the value of the argument found in the command line
        /// </summary>
        public object Value
        {
            // Null when neither SetValue nor SetFromDefault has run, or when the default itself is
            // null.
            get { return m_Value; }
        }

        /// <summary>
        /// Default value for this argument, assumed if the argument was not found in the command line
        /// </summary>
        public object Default
        {
            get { return m_DefaultValue; }
        }

        internal void MarkAsFound()
        {
            m_Found = true;
        }
        /// <summary>
        /// whether the argument was found ( true ) or default value is being assumed ( false )
        /// </summary>
        public bool Found
        {
            get { return m_Found; }
        }

        public string Description
        {
            get { return m_Description; }
        }
    }
}
