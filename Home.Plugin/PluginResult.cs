using System.Collections.Generic;
using System.Linq;

namespace Home.Plugin
{
    /// <summary>
    /// The messages a plug-in or a validation step reports, by severity.
    /// </summary>
    public class PluginResult
    {
        private readonly List<PluginMessage> m_errors = new List<PluginMessage>();
        private readonly List<PluginMessage> m_warnings = new List<PluginMessage>();

        public List<PluginMessage> Errors { get { return m_errors; } }
        public List<PluginMessage> Warnings { get { return m_warnings; } }

        /// <summary>Every message, errors first.</summary>
        public PluginMessages All { get { return new PluginMessages(m_errors, m_warnings); } }

        public void Error(string message)
        {
            m_errors.Add(new PluginMessage(message));
        }

        public void Warning(string message)
        {
            m_warnings.Add(new PluginMessage(message));
        }

        /// <summary>Takes in every message of another result.</summary>
        public void AddResult(PluginResult other)
        {
            m_errors.AddRange(other.m_errors);
            m_warnings.AddRange(other.m_warnings);
        }
    }
}
