using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigurationManager
{
    /// <summary>
    /// Reads a manifest (Manifest/core.manifest): one file a line, "&lt;hash&gt; &lt;path relative
    /// to the install root&gt;"; empty lines and lines starting with '#' are skipped.
    /// </summary>
    public static class ManifestReader
    {
        public static Entry[] GetManifestEntries(string manifestFile, Filter filter)
        {
            List<Entry> entries = new List<Entry>();
            foreach (string line in File.ReadAllLines(manifestFile))
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }

                int space = text.IndexOf(' ');
                Entry entry = new Entry(text.Substring(space + 1).Trim(), text.Substring(0, space));
                if (filter == null || filter(entry.RelativePath))
                {
                    entries.Add(entry);
                }
            }
            return entries.ToArray();
        }

        public static IEnumerable<string> GetManifestFiles(string manifestFile, Filter filter)
        {
            return GetManifestEntries(manifestFile, filter).Select(entry => entry.RelativePath);
        }
    }
}
