using System;

namespace ArgParserLib
{
    /// <summary>
    /// This class represents the expectations for an argument on
    /// the command line.
    /// </summary>
    public class ArgDescriptor
    {
        private string m_Name;
        private string m_ShortName;
        private Type m_ValueType;
        private bool m_Required;
        private string m_Description;
        private object m_DefaultValue;

        #region Constructors
         /// <summary>
         /// Constructor
         /// </summary>
        public ArgDescriptor()
        {
            // Optional by default. FullName, ShortName and Description start as empty strings,
            // never null; ValueType and Default stay null until set.
            m_Required = false;
            m_DefaultValue = null;
            m_ShortName = String.Empty;
            m_Name = String.Empty;
            m_ValueType = null;
            m_Description = String.Empty;
        }

        /// <summary>
         /// Constructor
         /// </summary>
        /// <param name="name">full name of the argument</param>
        /// <param name="shortName">an abbreviated, shortened version of the name</param>
        /// <param name="valueType">the type of the argument's value</param>
        /// <param name="Required">True if the argument must be in the command line</param>
        /// <param name="DefaultVal">The default value</param>
        /// <param name="Description">Description</param>
        public ArgDescriptor(string name, string shortName, Type valueType,bool Required,object DefaultVal,string Description)
        {
            // Values are stored exactly as passed, with no checks, so null names or a null
            // ValueType are accepted here.
            m_Name = name;
            m_ShortName = shortName;
            m_ValueType = valueType;
            m_Required = Required;
            m_Description = Description;
            m_DefaultValue = DefaultVal;
        }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// full, un-abbreviated name of the argument
        /// </summary>
        public string FullName
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// an abbreviated version of the full name
        /// </summary>
        public string ShortName
        {
            get { return m_ShortName; }
            set { m_ShortName = value; }
        }

        /// <summary>
        /// the type of the argument's value ( string, int, float, double, etc. )
        /// </summary>
        public Type ValueType
        {
            // A null ValueType is allowed by this class; nothing here forces it to be set before
            // use.
            get { return m_ValueType; }
            set { m_ValueType = value; }
        }

        /// <summary>
        /// whether this argument is required in the command line
        /// </summary>
        public bool Required
        {
            get { return m_Required; }
            set { m_Required = value; }
        }

        /// <summary>
        /// default value assumed if this argument was not found
        /// </summary>
        public object Default
        {
            // Stored as object, so it need not match ValueType; nothing in this class checks that
            // it does.
            get { return m_DefaultValue; }
            set { m_DefaultValue = value; }
        }

        /// <summary>
        /// description of the argument
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        #endregion Properties
    }
}
