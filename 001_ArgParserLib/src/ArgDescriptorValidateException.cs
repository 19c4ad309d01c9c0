/*
 * Carries the descriptor that failed a check, plus the reason, and reports that reason as the
 * exception's message.
 */
using System;

namespace ArgParserLib
{
    public class ArgDescriptorValidateException : Exception
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ArgDescriptorValidateException(ArgDescriptor ad, string Reason)
        {
            m_argDesc = ad;
            m_Reason = Reason;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// The base Exception constructor gets no message here, so this override is the only way
        /// the reason text reaches Message.
        /// </summary>
        public override string Message
        {
            get { return m_Reason; }
        }

        public ArgDescriptor Descriptor
        {
            get { return m_argDesc; }
        }
        #endregion Methods

        protected ArgDescriptor m_argDesc;
        protected string m_Reason;
    }
}
