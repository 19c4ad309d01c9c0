using System.Linq;
using Home.Core;

namespace ConfigurationManager
{
    /// <summary>
    /// Takes the manifest entries under one of FilterDirectories (all when none are set) and not
    /// under one of ExcludeDirectories. A directory entry may name a single file too.
    /// </summary>
    public class ManifestFilter
    {
        private string[] m_filterDirectories;
        private string[] m_excludeDirectories;

        public string[] FilterDirectories
        {
            get { return m_filterDirectories; }
            set { m_filterDirectories = value; }
        }

        public string[] ExcludeDirectories
        {
            get { return m_excludeDirectories; }
            set { m_excludeDirectories = value; }
        }

        public bool RunFilter(string relativePath)
        {
            string path = PathUtils.GetComparablePath(relativePath);
            if (m_filterDirectories != null && !m_filterDirectories.Any(dir => IsUnder(path, dir)))
            {
                return false;
            }
            return m_excludeDirectories == null || !m_excludeDirectories.Any(dir => IsUnder(path, dir));
        }

        private static bool IsUnder(string comparablePath, string directory)
        {
            string dir = PathUtils.GetComparablePath(directory);
            return comparablePath == dir || comparablePath.StartsWith(dir + "/");
        }
    }
}
