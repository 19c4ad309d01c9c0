/*
 * Raises a boxed numeric value to at least an inclusive lower bound held as a double. It is one
 * link in a DomValueValidator chain, and the next link goes to the base constructor. MakeValid
 * matches the exact boxed type and compares the value with the bound after widening it to double.
 * If the value is smaller, it swaps in the bound cast to that same type, so the result keeps the
 * caller's type.
 */
using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// Summary description for MinInclusiveValidator.</summary>
    public class DomMinInclusiveValidator : DomValueValidator
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="minimum">Minimum value</param>
        /// <param name="next">Next validator</param>
        public DomMinInclusiveValidator(double minimum, DomValueValidator next)
            : base(next)
        {
            m_minimum = minimum;
        }

        /// <summary>
        /// Gets the minInclusive bound</summary>
        public double Minimum
        {
            get { return m_minimum; }
        }

        /// <summary>
        /// Makes the value valid, by clamping it to the specified bounds</summary>
        /// <param name="value">Int32, Double, etc.</param>
        /// <returns>The value clamped to the range</returns>
        public override object MakeValid(object value)
        {
            // A boxed value of an unlisted type, such as decimal, or null, matches no branch and
            // is returned as given.
            if (value is byte)
            {
                byte v = (byte)value;
                // Strict < keeps a value equal to the bound, since the bound itself is allowed.
                if (v < m_minimum)
                    value = (byte)m_minimum;
            }
            else if(value is sbyte)
            {
                sbyte v = (sbyte)value;
                if(v < m_minimum)
                    value = (sbyte)m_minimum;
            }
            else if (value is UInt16)
            {
                UInt16 v = (UInt16)value;
                if(v < m_minimum)
                    value = (UInt16)m_minimum;
            }
            else if (value is Int16)
            {
                Int16 v = (Int16)value;
                if(v < m_minimum)
                    value = (Int16)m_minimum;
            }
            else if (value is UInt32)
            {
                UInt32 v = (UInt32)value;
                if(v < m_minimum)
                    value = (UInt32)m_minimum;
            }
            else if (value is Int32)
            {
                Int32 v = (Int32)value;
                // Example: with a minimum of 3, a boxed Int32 of 1 becomes (Int32)3 = 3; a value
                // of 3 or more is left alone.
                if(v < m_minimum)
                    value = (Int32)m_minimum;
            }
            else if (value is UInt64)
            {
                UInt64 v = (UInt64)value;
                if(v < m_minimum)
                    value = (UInt64)m_minimum;
            }
            else if (value is Int64)
            {
                Int64 v = (Int64)value;
                if(v < m_minimum)
                    value = (Int64)m_minimum;
            }
            else if (value is float)
            {
                float v = (float)value;
                if (v < m_minimum)
                    value = (float)m_minimum;
            }
            else if (value is double)
            {
                double v = (double)value;
                // Doubles take the bound directly, with no cast.
                if (v < m_minimum)
                    value = m_minimum;
            }

            return value;
        }

        /// <summary>
        /// Set once in the constructor and read by both Minimum and MakeValid.
        /// </summary>
        double m_minimum;
    }
}
