/*
 * Signals that an argument's value could not be used; the base keeps the name and this class keeps
 * the raw value text, and both go into the message.
 */
using System;

namespace ArgParserLib
{
    public class ArgParserBadValueException : ArgParserException
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ArgParserBadValueException(string argName,string argValue)
            : base(argName)
        {
            m_ArgValue = argValue;                                 
        }
        #endregion Constructors

        #region Methods
        public override string Message
        {
            // With name "count" and value "abc", this gives: Argument '-count' contained a bad
            // value abc.
            get { return String.Format("Argument '-{0}' contained a bad value {1}",m_ArgName,m_ArgValue); }
        }
        #endregion Methods
        protected string m_ArgValue;
    
    }
}
