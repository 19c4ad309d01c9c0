/*
 * Maps command-line positions to registered names and keeps the values that Set supplies by
 * position, so callers read them back by name.
 */
using System.Collections.Generic;

namespace Home.Core.CommandLine
{
    /// <summary>
    /// Positional arguments, registered by index.
    /// </summary>
    public class Arguments
    {
        private readonly Dictionary<int, string> m_names = new Dictionary<int, string>();
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        public void Register(int index, string name, string description)
        {
            m_names[index] = name;
        }

        internal void Set(int index, string value)
        {
            string name;
            // A position with no registered name drops its value, and a second Set at the same
            // position overwrites the first.
            if (m_names.TryGetValue(index, out name))
                m_values[name] = value;
        }

        public string this[string name]
        {
            get
            {
                string value;
                return m_values.TryGetValue(name, out value) ? value : null;
            }
        }
    }
}
