using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Home.Plugin
{
    /// <summary>
    /// Every message of a result, the most severe first; Clear empties the result.
    /// </summary>
    public class PluginMessages : IEnumerable<PluginMessage>
    {
        private readonly List<PluginMessage>[] m_lists;

        internal PluginMessages(params List<PluginMessage>[] lists)
        {
            m_lists = lists;
        }

        public int Count
        {
            get { return m_lists.Sum(list => list.Count); }
        }

        public void Clear()
        {
            foreach (List<PluginMessage> list in m_lists)
                list.Clear();
        }

        public IEnumerator<PluginMessage> GetEnumerator()
        {
            return m_lists.SelectMany(list => list).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
