/*
 * Base for the parser's argument errors; it stores only the argument name, which each subclass
 * formats into its own Message.
 */
using System;

namespace ArgParserLib
{
    public class ArgParserException : Exception
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ArgParserException(string argName)
        {
            m_ArgName = argName;
        }
        #endregion Constructors
        protected string m_ArgName;
    }
}
