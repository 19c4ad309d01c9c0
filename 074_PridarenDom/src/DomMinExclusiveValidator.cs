/*
 * Forces a boxed numeric value strictly above a lower bound held as a double. It is one link in a
 * chain of DomValueValidator objects, and the next link goes to the base constructor. When the
 * value is at or below the bound, MakeValid replaces it with a value of the same boxed type just
 * past the bound. Integer types get the bound plus one, while float and double get the bound times
 * a factor slightly above one.
 */
using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// Summary description for MinExclusiveValidator.</summary>
    public class DomMinExclusiveValidator : DomValueValidator
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="minimum">Minimum value</param>
        /// <param name="next">Next validator</param>
        public DomMinExclusiveValidator(double minimum, DomValueValidator next)
            : base(next)
        {
            m_minimum = minimum;
        }

        /// <summary>
        /// Gets the minExclusive bound</summary>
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
            // Values of unlisted types, and null, match no branch and are returned unchanged.
            if (value is byte)
            {
                byte v = (byte)value;
                // The test uses <= because the bound itself is excluded, so a value equal to the
                // minimum must move too.
                if (v <= m_minimum)
                    value = (byte)((byte)m_minimum + 1);
            }
            else if (value is sbyte)
            {
                sbyte v = (sbyte)value;
                if (v <= m_minimum)
                    value = (sbyte)((sbyte)m_minimum + 1);
            }
            else if (value is UInt16)
            {
                UInt16 v = (UInt16)value;
                if(v <= m_minimum)
                    value = (UInt16)((UInt16)m_minimum + 1);
            }
            else if (value is Int16)
            {
                Int16 v = (Int16)value;
                if(v <= m_minimum)
                    value = (Int16)((Int16)m_minimum + 1);
            }
            else if (value is UInt32)
            {
                UInt32 v = (UInt32)value;
                if(v <= m_minimum)
                    value = (UInt32)m_minimum + 1;
            }
            else if (value is Int32)
            {
                Int32 v = (Int32)value;
                // Example: with a minimum of 5, a boxed Int32 of 4 or 5 becomes (Int32)5 + 1 = 6,
                // while 7 is returned untouched.
                if(v <= m_minimum)
                    value = (Int32)m_minimum + 1;
            }
            else if (value is UInt64)
            {
                UInt64 v = (UInt64)value;
                if(v <= m_minimum)
                    value = (UInt64)m_minimum + 1;
            }
            else if (value is Int64)
            {
                Int64 v = (Int64)value;
                if(v <= m_minimum)
                    value = (Int64)m_minimum + 1;
            }
            else if (value is float)
            {
                float v = (float)value;
                if (v <= m_minimum)
                    value = (float)m_minimum * 1.00001f;
            }
            else if (value is double)
            {
                double v = (double)value;
                // Example: with a minimum of 2.0, a double of 1.5 becomes 2.0 * 1.000000001 =
                // 2.000000002.
                if (v <= m_minimum)
                    value = m_minimum * 1.000000001;
            }       

            return value;
        }

        double m_minimum;
    }
}
