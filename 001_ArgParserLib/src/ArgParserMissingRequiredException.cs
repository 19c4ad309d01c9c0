/*
 * Reports that a required argument was absent; the message is built from the stored name alone.
 */
using System;

namespace ArgParserLib
{
    public class ArgParserMissingRequiredException : ArgParserException
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ArgParserMissingRequiredException(string argName)
            : base(argName)
        {
        }
        #endregion Constructors

        #region Methods
        public override string Message
        {
            // A dash is added in front of the name, so "out" gives Argument '-out' is required,
            // while "-out" would show as '--out'.
            get { return String.Format("Argument '-{0}' is required", m_ArgName); }
        }
        #endregion Methods
    }
}
