using System;
using System.Collections.Generic;
using System.Linq;

namespace Home.Plugin
{
    /// <summary>
    /// The messages a plug-in or a validation step reports, by severity.
    /// </summary>
    [Serializable]
    public class PluginResult
    {
        private readonly List<PluginMessage> m_fatals = new List<PluginMessage>();
        private readonly List<PluginMessage> m_errors = new List<PluginMessage>();
        private readonly List<PluginMessage> m_warnings = new List<PluginMessage>();
        private readonly List<PluginMessage> m_messages = new List<PluginMessage>();

        public List<PluginMessage> Fatals { get { return m_fatals; } }
        public List<PluginMessage> Errors { get { return m_errors; } }
        public List<PluginMessage> Warnings { get { return m_warnings; } }
        /// <summary>Plain information, no fault.</summary>
        public List<PluginMessage> Messages { get { return m_messages; } }

        /// <summary>Every message: fatals, errors, warnings, then plain messages.</summary>
        public PluginMessages All { get { return new PluginMessages(m_fatals, m_errors, m_warnings, m_messages); } }

        /// <summary>A fault that stopped the check.</summary>
        public void Fatal(string message)
        {
            m_fatals.Add(new PluginMessage(message));
        }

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
            m_fatals.AddRange(other.m_fatals);
            m_errors.AddRange(other.m_errors);
            m_warnings.AddRange(other.m_warnings);
            m_messages.AddRange(other.m_messages);
        }
    }
}
