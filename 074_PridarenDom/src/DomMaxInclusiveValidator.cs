/*
 * Clamps a boxed numeric value so it does not exceed an inclusive upper bound held as a double. It
 * is one link in a chain of DomValueValidator objects, and the next link is handed to the base
 * constructor. MakeValid matches the boxed type and compares the value with the bound after
 * widening it to double. If the value is too large, it is replaced by the bound cast back to that
 * same type, so callers get back the type they passed in.
 */
using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// Summary description for MaxInclusiveValidator.</summary>
    public class DomMaxInclusiveValidator : DomValueValidator
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="maximum">Maximum value</param>
        /// <param name="next">Next validator</param>
        public DomMaxInclusiveValidator(double maximum, DomValueValidator next)
            : base(next)
        {
            m_maximum = maximum;
        }

        /// <summary>
        /// Gets the max constraint</summary>
        public double Maximum
        {
            get { return m_maximum; }
        }

        /// <summary>
        /// Makes the value valid, by clamping it to the specified bounds</summary>
        /// <param name="value">Int32, Double, etc.</param>
        /// <returns>The value clamped to the range</returns>
        public override object MakeValid(object value)
        {
            // Type tests match the exact boxed type, so a boxed Int32 never enters the byte
            // branch. Values of unlisted types, such as decimal or string, and null skip every
            // branch and come back unchanged.
            if (value is byte)
            {
                byte v = (byte)value;
                // Strict > keeps a value equal to the bound, since the bound itself is allowed.
                if (v > m_maximum)
                    value = (byte)m_maximum;
            }
            else if(value is sbyte)
            {
                sbyte v = (sbyte)value;
                if(v > m_maximum)
                    value = (sbyte)m_maximum;
            }
            else if (value is UInt16)
            {
                UInt16 v = (UInt16)value;
                if(v > m_maximum)
                    value = (UInt16)m_maximum;
            }
            else if (value is Int16)
            {
                Int16 v = (Int16)value;
                if(v > m_maximum)
                    value = (Int16)m_maximum;
            }
            else if (value is UInt32)
            {
                UInt32 v = (UInt32)value;
                if(v > m_maximum)
                    value = (UInt32)m_maximum;
            }
            else if (value is Int32)
            {
                Int32 v = (Int32)value;
                // Example: with a maximum of 10.5, a boxed Int32 of 12 passes 12 > 10.5 and
                // becomes (Int32)10.5, which truncates to 10; a value of 10 is left as is.
                if(v > m_maximum)
                    value = (Int32)m_maximum;
            }
            else if (value is UInt64)
            {
                UInt64 v = (UInt64)value;
                if(v > m_maximum)
                    value = (UInt64)m_maximum;
            }
            else if (value is Int64)
            {
                Int64 v = (Int64)value;
                if(v > m_maximum)
                    value = (Int64)m_maximum;
            }
            else if (value is float)
            {
                float v = (float)value;
                if (v > m_maximum)
                    value = (float)m_maximum;
            }
            else if (value is double)
            {
                double v = (double)value;
                // Doubles take the bound directly, with no cast.
                if (v > m_maximum)
                    value = m_maximum;
            }

            return value;
        }

        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        double m_maximum;
    }
}
