using System;
using System.Collections.Generic;
using System.Globalization;

namespace GUILibDotNet
{
    /// <summary>
    /// Checks on values typed into a property grid: a setter keeps its old value when the new
    /// one is not accepted.
    /// </summary>
    public static class Validate
    {
        /// <summary>Sets field when value is one of the legal entries.</summary>
        public static void SetIfLegalEnum(ref string field, string value, List<string> legal)
        {
            if (value != null && legal.Contains(value))
                field = value;
        }

        /// <summary>
        /// Sets field when value can be passed on a command line as one quoted argument: no
        /// quote and no line break.
        /// </summary>
        public static void SetIfLegalForCommandLine(ref string field, string value)
        {
            if (value != null && value.IndexOfAny(new char[] { '"', '\r', '\n' }) < 0)
                field = value;
        }

        /// <summary>Sets field when value is a decimal number such as "1.0".</summary>
        public static void SetIfDecimal(ref string field, string value)
        {
            decimal number;
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                field = value;
        }

        /// <summary>
        /// The first of the candidates that text contains, ignoring case, as the candidate is
        /// written; "" when none is found.
        /// </summary>
        public static string GetFoundSubstring(string text, List<string> candidates)
        {
            foreach (string candidate in candidates)
            {
                if (candidate != "" && text.IndexOf(candidate, StringComparison.OrdinalIgnoreCase) >= 0)
                    return candidate;
            }
            return "";
        }
    }
}
