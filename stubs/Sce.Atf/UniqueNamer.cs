// Stand-in for Sce.Atf.UniqueNamer of the Authoring Tools Framework (outside code that no registry
// serves); it has no Pridaren twin. Written from its callers: hands out names not given before.
using System.Collections.Generic;

namespace Sce.Atf
{
    /// <summary>
    /// Gives each wanted name once: a name already given comes back with the separator and the
    /// next free number ("box", "box_1", "box_2").
    /// </summary>
    public class UniqueNamer
    {
        public UniqueNamer() : this('_') { }

        public UniqueNamer(char separator)
        {
            m_separator = separator;
        }

        public string Name(string desired)
        {
            string name = desired;
            for (int i = 1; !m_names.Add(name); i++)
                name = desired + m_separator + i;
            return name;
        }

        public void Clear()
        {
            m_names.Clear();
        }

        private readonly char m_separator;
        private readonly HashSet<string> m_names = new HashSet<string>();
    }
}
