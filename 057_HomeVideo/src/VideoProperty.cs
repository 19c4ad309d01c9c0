/*
 * Holds one exiftool name and value together with the validation results that Validator attaches
 * to it. A property starts hidden, with status kValueOk, no pattern and empty message lists.
 * Validator unhides it when a rule names it, sets its pattern from the rule's regExp and adds to
 * Errors or Warnings when a test fails.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Home.Video
{
    /// <summary>
    /// Property value of a video clip
    /// </summary>
    public class VideoProperty
    {
        public enum Status
        {
            kValueOk = 0,
            kValueWarning,
            kValueError
        };

        private string m_name;

        private string m_value;

        private VideoProperty.Status m_status;

        private bool m_hidden;

        /// <summary>
        /// regular expression to convert value to some default
        /// </summary>
        private string m_regularExpression;

        private List<string> m_errors;

        private List<string> m_warnings;

        public string Name
        {
            get { return m_name; }
        }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public VideoProperty.Status PropertyStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }

        public string RegularExpression
        {
            get { return m_regularExpression; }
            set { m_regularExpression = value; }
        }

        public List<string> Errors
        {
            get { return m_errors; }
        }

        public List<string> Warnings
        {
            get { return m_warnings; }
        }

        public VideoProperty(string name, string value)
        {
            m_name = name;
            m_value = value;
            m_status = Status.kValueOk;
            // Starting hidden means properties that no rule refers to stay hidden until something
            // changes Hidden.
            m_hidden = true;
            m_regularExpression = "";
            m_errors = new List<string>();
            m_warnings = new List<string>();
        }

        /// <summary>
        /// Returns capture group 1 of the pattern's first match, or the raw value when there is no
        /// pattern, the value is empty or nothing matches; for example, '([0-9.]+) Mbps' on '1.11
        /// Mbps' gives '1.11'.
        /// </summary>
        public string ValueFromRegularExpression
        {
            get
            {
                if (m_regularExpression != string.Empty && m_value != string.Empty)
                {
                    Regex reg = new Regex(m_regularExpression);
                    Match match = reg.Match(m_value);

                    if (match.Success && match.Groups.Count > 0)
                    {
                        return match.Groups[1].Value;
                    }
                }

                return m_value;
            }
        }
    }
}
