using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Pridaren.Editors.Plugins;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Service for mapping file extensions to content types</summary>
    public class ContentTypeService : PluginBase
    {
        /// <summary>
        /// Initializes plugin in host</summary>
        /// <param name="plugins">Dictionary of loaded plugins</param>
        /// <returns>True iff initialization successful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // The map exists only after Init, so every other member depends on Init having run
            // first.
            m_extensionMap = new Dictionary<string, string>();
            return base.Init(plugins);
        }

        /// <summary>
        /// Maps an extension to a content type</summary>
        /// <param name="extension">File extension</param>
        /// <param name="type">Content type</param>
        public void SetContentType(string extension, string type)
        {
            // The first mapping for an extension wins, and later calls with the same extension are
            // ignored.
            if (!m_extensionMap.ContainsKey(extension))
            {
                m_extensionMap.Add(extension, type);
            }
        }

        /// <summary>
        /// Gets content type for an extension</summary>
        /// <param name="extension">Extension to look up</param>
        /// <returns>Content type for extension. Null if not found.</returns>
        public string GetContentType(string extension)
        {
            // Leading dots are stripped, so ".txt", "txt" and "..txt" all look up the same key.
            // Matching is case-sensitive.
            extension = extension.TrimStart('.');
            string type;
            m_extensionMap.TryGetValue(extension, out type);
            return type;
        }

        /// <summary>
        /// Gets a content type for a URI.
        /// Checks the URI's file's extension and tries to map the extension to a content type.
        /// Returns null if not found.</summary>
        /// <param name="uri">URI object to get content type for</param>
        /// <returns>Content type for the URI. Null if not found.</returns>
        public string GetContentType(Uri uri)
        {
            // Path.GetExtension returns the extension with its dot, and the lookup overload strips
            // that dot.
            string extension = Path.GetExtension(uri.LocalPath);
            return GetContentType(extension);
        }

        /// <summary>
        /// Gets an enumeration of all file extensions</summary>
        /// <returns>All file extensions with a content type</returns>
        public IEnumerable<string> GetAllExtensions()
        {
            // This returns the live key collection of the map, not a copy.
            return m_extensionMap.Keys;
        }

        /// <summary>
        /// Gets an enumeration of all file extensions for a given content type</summary>
        /// <param name="type">Content type to get extensions for</param>
        /// <returns>All file extensions associated with a content type</returns>
        public ICollection<string> GetAllExtensions(string type)
        {
            List<string> extensions = new List<string>();
            foreach (KeyValuePair<string, string> kv in m_extensionMap)
            {
                // Content types are compared by ordinal string equality, so differences in case
                // give separate types.
                if (kv.Value == type)
                    extensions.Add(kv.Key);
            }
            return extensions;
        }

        private Dictionary<string, string> m_extensionMap;
    }
}
