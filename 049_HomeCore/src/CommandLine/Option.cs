/*
 * Holds one command-line option: its keys, description and rules, which are fixed at construction,
 * and its value and provided flag, which only Provide sets. Provide checks a value against the
 * optional validation before storing it, so a rejected value leaves the option as it was.
 */
using System;

namespace Home.Core.CommandLine
{
    public class Option
    {
        private readonly string m_shortKey;
        private readonly string m_longKey;
        private readonly string m_description;
        private readonly bool m_takesValue;
        private readonly bool m_required;
        private readonly IValidation m_validation;
        private string m_value;
        private bool m_provided;

        /// <summary>
        /// Gives an optional option with an empty description and no validation, so any value is
        /// accepted.
        /// </summary>
        public Option(string shortKey, string longKey, bool takesValue)
            : this(shortKey, longKey, "", takesValue, false, null)
        {
        }

        public Option(string shortKey, string longKey, string description, bool takesValue, bool required, IValidation validation)
        {
            m_shortKey = shortKey;
            m_longKey = longKey;
            m_description = description;
            m_takesValue = takesValue;
            m_required = required;
            m_validation = validation;
        }

        public string ShortKey { get { return m_shortKey; } }
        public string LongKey { get { return m_longKey; } }
        public string Description { get { return m_description; } }
        public bool TakesValue { get { return m_takesValue; } }
        public bool Required { get { return m_required; } }
        public bool Provided { get { return m_provided; } }
        /// <summary>
        /// False before Provide and after Provide(null), so a flag given without a value has
        /// Provided true but HasValue false.
        /// </summary>
        public bool HasValue { get { return m_value != null; } }
        public string Value { get { return m_value; } }

        /// <summary>
        /// Given on the command line without having been registered.
        /// </summary>
        public bool IsCustom { get; internal set; }

        internal void Provide(string value)
        {
            // Only non-null values are checked, and only when a validation was given; on rejection
            // the exception names the long key and nothing is stored.
            if (value != null && m_validation != null && !m_validation.IsValid(value))
                throw new ArgumentException("Invalid value for --" + m_longKey + ": " + value);
            m_value = value;
            m_provided = true;
        }
    }
}
