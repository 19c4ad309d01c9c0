/*
 * Keeps the registered options in registration order and looks them up by either key.
 */
using System.Collections.Generic;

namespace Home.Core.CommandLine
{
    public class Options
    {
        private readonly List<Option> m_options = new List<Option>();

        public void Register(Option option)
        {
            // Duplicates are not refused; Find then returns the first registered match.
            m_options.Add(option);
        }

        public IEnumerable<Option> RegisteredOptions
        {
            // Returns a copy, so callers cannot change the registry through it.
            get { return m_options.ToArray(); }
        }

        /// <summary>
        /// The option with this short or long key, or null.
        /// </summary>
        public Option Find(string key)
        {
            // Matches either key exactly and case-sensitively; gives null when nothing matches.
            return m_options.Find(o => o.ShortKey == key || o.LongKey == key);
        }

        public bool OptionProvided(string key)
        {
            Option option = Find(key);
            return option != null && option.Provided;
        }
    }
}
