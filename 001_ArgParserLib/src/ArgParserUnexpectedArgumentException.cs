/*
 * Reports an argument on the command line that matches none of the expected ones; the message
 * wraps the stored name.
 */
using System;

namespace ArgParserLib
{
    public class ArgParserUnexpectedArgumentException : ArgParserException
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ArgParserUnexpectedArgumentException(string argName)
            : base(argName)
        {
        }
        #endregion Constructors

        #region Methods
        public override string Message
        {
            // Given "x", the text is: Encountered unexpected argument '-x' in command line.
            get { return String.Format("Encountered unexpected argument '-{0}' in command line", m_ArgName);}
        }
        #endregion Methods
    }
}
