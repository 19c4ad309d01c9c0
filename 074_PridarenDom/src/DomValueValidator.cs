using System;

namespace Pridaren.Dom
{
    /// <summary> Base class for value validators. Validators can be chained together.</summary>
    public abstract class DomValueValidator
    {
        /// <summary> Constructor that takes the next validator in the chain</summary>
        /// <param name="next">Next validator, or null</param>
        protected DomValueValidator(DomValueValidator next)
        {
            m_next = next;
        }

        /// <summary> Returns the next validator in the chain</summary>
        public DomValueValidator Next
        {
            get { return m_next; }
        }

        /// <summary> Corrects value so that it is valid</summary> 
        /// <param name="value">Value</param>
        /// <returns>Valid value</returns>
        public abstract object MakeValid(object value);

        /// <summary> Checks that value is valid for this validator and all following ones</summary> 
        /// <param name="value">Value</param>
        public void Validate(object value)
        {
            object validValue = MakeValid(value);
            // Uses the object Equals method, so boxed values compare by value; for example a boxed
            // 5 equals another boxed 5, but an int 5 does not equal a long 5. A null value is
            // valid only when MakeValid also returns null.
            if (!object.Equals(validValue, value))
            {
                string validatorName = GetType().Name;
                throw new InvalidOperationException("Value not valid in: " + validatorName);
            }

            if (m_next != null)
            {
                // The original value, not the corrected one, goes down the chain, so every
                // validator checks the same input.
                m_next.Validate(value);
            }
        }

        private DomValueValidator m_next;
    }
}
