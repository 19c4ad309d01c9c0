using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace PipelineLib
{
    /// <summary>
    /// Replaces aliases ($NAME) in strings with their values, again inside the values themselves;
    /// an alias with no value is left as it is.
    /// </summary>
    public class StringResolver
    {
        private static readonly Regex s_alias = new Regex(@"\$[A-Za-z_][A-Za-z0-9_]*");
        private readonly Dictionary<string, string> m_aliases = new Dictionary<string, string>();

        public StringResolver()
        {
        }

        public StringResolver(Dictionary<string, string> aliases)
        {
            foreach (KeyValuePair<string, string> pair in aliases)
                Add(pair.Key, pair.Value);
        }

        public StringResolver(StringResolver other) : this(other.m_aliases)
        {
        }

        /// <summary>Sets an alias; a later value replaces an earlier one.</summary>
        public void Add(string key, string value)
        {
            m_aliases[key] = value;
        }

        /// <summary>Adds an alias written as "$KEY=value" (quotes round the value are dropped).</summary>
        public bool AddRawAlias(string raw)
        {
            string key, value;
            if (!SplitAlias(raw, out key, out value))
                return false;
            Add(key, value);
            return true;
        }

        public string ResolveString(string text)
        {
            if (text == null)
                return null;
            // Values may name other aliases; a bounded number of passes stops alias cycles.
            for (int pass = 0; pass < 16; pass++)
            {
                string resolved = s_alias.Replace(text, m =>
                {
                    string value;
                    return m_aliases.TryGetValue(m.Value, out value) ? value : m.Value;
                });
                if (resolved == text)
                    break;
                text = resolved;
            }
            return text;
        }

        /// <summary>
        /// Reads alias sets from a file of "$KEY=value" lines; a blank line ends a set.
        /// </summary>
        public static void ParseAliasFile(string file, ref LinkedList<Dictionary<string, string>> aliasSets)
        {
            Dictionary<string, string> set = null;
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0)
                {
                    set = null;
                    continue;
                }
                if (set == null)
                {
                    set = new Dictionary<string, string>();
                    aliasSets.AddLast(set);
                }
                string key, value;
                if (SplitAlias(line, out key, out value))
                    set[key] = value;
            }
        }

        private static bool SplitAlias(string raw, out string key, out string value)
        {
            int eq = raw.IndexOf('=');
            key = eq > 0 ? raw.Substring(0, eq).Trim() : null;
            value = eq > 0 ? raw.Substring(eq + 1).Trim().Trim('"') : null;
            return eq > 0;
        }
    }
}
