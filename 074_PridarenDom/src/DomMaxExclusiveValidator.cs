namespace Pridaren.Dom
{
    /// <summary> Validator for numeric types. 
    /// Makes sure that the value is less than the specified maximum value.</summary>
    public class DomMaxExclusiveValidator : DomValueValidator
    {
        /// <summary> Constructor that takes specified maximum value</summary>
        /// <param name="maximum">Specified maximum value</param>
        /// <param name="next">Next validator</param>
        public DomMaxExclusiveValidator(double maximum, DomValueValidator next) : base(next)
        {
            m_maximum = maximum;
        }

        /// <summary> Returns specified maximum value</summary>
        public double Maximum
        {
            get { return m_maximum; }
        }

        /// <summary> Corrects value to be less than the specified maximum value if it is not</summary> 
        /// <param name="value">Value</param>
        /// <returns>Value less than the specified maximum value</returns>
        public override object MakeValid(object value)
        {
            if (value is byte)
            {
                byte v = (byte)value;
                // Compares as a double; a maximum of 10 turns 12 into 9. The cast drops any
                // fraction, so a maximum of 10.5 gives 9 even though 10 is below it.
                if (v >= m_maximum)
                {
                    // The subtraction is done as an int and cast back, so value stays a byte; a
                    // maximum of 0 wraps around. The same holds for sbyte, ushort and short.
                    value = (byte)((byte)m_maximum - 1);
                }
            }
            else if (value is sbyte)
            {
                sbyte v = (sbyte)value;
                if (v >= m_maximum)
                {
                    value = (sbyte)((sbyte)m_maximum - 1);
                }
            }
            else if (value is ushort)
            {
                ushort v = (ushort)value;
                if (v >= m_maximum)
                {
                    value = (ushort)((ushort)m_maximum - 1);
                }
            }
            else if (value is short)
            {
                short v = (short)value;
                if (v >= m_maximum)
                {
                    value = (short)((short)m_maximum - 1);
                }
            }
            else if (value is uint)
            {
                uint v = (uint)value;
                if (v >= m_maximum)
                {
                    // With a maximum at or below 0 no uint value can fail the check, since every
                    // uint is at least 0.
                    value = (uint)m_maximum - 1u;
                }
            }
            else if (value is int)
            {
                int v = (int)value;
                if (v >= m_maximum)
                {
                    value = (int)m_maximum - 1;
                }
            }
            else if (value is ulong)
            {
                ulong v = (ulong)value;
                if (v >= m_maximum)
                {
                    // Here both sides are ulong, so the result stays a ulong.
                    value = (ulong)m_maximum - 1;
                }
            }
            else if (value is long)
            {
                long v = (long)value;
                if (v >= m_maximum)
                {
                    value = (long)m_maximum - 1;
                }
            }
            else if (value is float)
            {
                float v = (float)value;
                if (v >= m_maximum)
                {
                    // Scales toward the maximum instead of subtracting; a maximum of 100 gives
                    // 99.999. For a maximum of 0 or below, the result is not below the maximum.
                    value = (float)m_maximum * 0.99999f;
                }
            }
            else if (value is double)
            {
                double v = (double)value;
                if (v >= m_maximum)
                {
                    // For a maximum of 1000 this gives 999.999999.
                    value = m_maximum * 0.999999999;
                }
            }

            // Types not listed above, such as decimal or string, pass through unchanged.
            return value;
        }

        private double m_maximum;
    }
}
