using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// The results of one framework run, one per configured plug-in, in configuration order.
    /// </summary>
    [System.Serializable]
    public class PluginResultsSet
    {
        private readonly List<PluginResult> m_results = new List<PluginResult>();

        public List<PluginResult> Results { get { return m_results; } }
    }
}
