using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// Which plug-ins a framework runs, each with the component keys it runs and its resource root.
    /// </summary>
    public class PluginConfiguration
    {
        public class Entry
        {
            public IPlugin Plugin;
            public List<object> Keys;
            public string ResourceRoot;
        }

        private readonly List<Entry> m_entries = new List<Entry>();

        public List<Entry> Entries { get { return m_entries; } }

        public void Add(IPlugin plugin, List<object> keys, string resourceRoot)
        {
            m_entries.Add(new Entry { Plugin = plugin, Keys = keys, ResourceRoot = resourceRoot });
        }
    }
}
