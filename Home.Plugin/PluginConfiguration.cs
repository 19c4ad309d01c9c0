using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// Which plug-ins a run uses, each with the keys of the checks to run and the folder it is
    /// given as its resource root.
    /// </summary>
    public class PluginConfiguration
    {
        internal class Entry
        {
            public IPlugin Plugin;
            public List<object> Keys;
            public string ResourceRoot;
        }

        private readonly List<Entry> m_entries = new List<Entry>();

        internal List<Entry> Entries
        {
            get { return m_entries; }
        }

        public void Add(IPlugin plugin, List<object> keys, string resourceRoot)
        {
            m_entries.Add(new Entry { Plugin = plugin, Keys = keys, ResourceRoot = resourceRoot });
        }
    }
}
