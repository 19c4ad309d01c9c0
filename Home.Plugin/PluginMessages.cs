using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Home.Plugin
{
    /// <summary>
    /// Every message of a result, errors first; Clear empties the result.
    /// </summary>
    public class PluginMessages : IEnumerable<PluginMessage>
    {
        private readonly List<PluginMessage> m_errors;
        private readonly List<PluginMessage> m_warnings;

        internal PluginMessages(List<PluginMessage> errors, List<PluginMessage> warnings)
        {
            m_errors = errors;
            m_warnings = warnings;
        }

        public void Clear()
        {
            m_errors.Clear();
            m_warnings.Clear();
        }

        public IEnumerator<PluginMessage> GetEnumerator()
        {
            return m_errors.Concat(m_warnings).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
