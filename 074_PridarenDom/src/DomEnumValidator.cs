using System;

namespace Pridaren.Dom
{
    /// <summary> Validator for enumerated string types. Makes sure value is one of specified enumerated values.</summary>
    public class DomEnumValidator : DomValueValidator
    {
        /// <summary> Constructor that takes array of allowed enumerated values</summary> 
        /// <param name="values">Array of allowed enumerated values</param>
        /// <param name="next">Next validator</param>
        public DomEnumValidator(string[] values, DomValueValidator next) : base(next)
        {
            // Needs at least one allowed value because MakeValid falls back to the first one.
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException("values must be an array with at least one element");
            }
            m_values = values;
        }

        /// <summary> Return array of allowed enumerated values</summary>
        public string[] Values
        {
            get { return m_values; }
        }

        /// <summary> Corrects value if it is not already one of the allowed enumerated values</summary> 
        /// <param name="value">Value</param>
        /// <returns>Valid value</returns>
        public override object MakeValid(object value)
        {
            foreach (string allowed in m_values)
            {
                // The comparison is exact and case-sensitive; a non-string value never matches and
                // is replaced by the first allowed value.
                if (allowed.Equals(value))
                {
                    return allowed;
                }
            }
            return m_values[0];
        }

        private string[] m_values;
    }
}
