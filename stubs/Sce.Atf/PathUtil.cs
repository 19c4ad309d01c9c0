// Stand-in for Sce.Atf.PathUtil of the Authoring Tools Framework (outside code that no registry
// serves). Written from its callers in Pridaren.Dom: path checks and normal forms.
using System;
using System.IO;

namespace Sce.Atf
{
    /// <summary>Path helpers</summary>
    public static class PathUtil
    {
        /// <summary>Gets whether the text is a path (not empty, no invalid characters)</summary>
        public static bool IsValidPath(string path)
        {
            return !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        /// <summary>Gets the full path, without "." and ".." parts and without a trailing separator</summary>
        public static string GetCanonicalPath(string path)
        {
            string full = Path.GetFullPath(path);
            string root = Path.GetPathRoot(full);
            return full.Length > root.Length ? full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : full;
        }

        /// <summary>Gets the canonical local path of a file URI</summary>
        public static string GetCanonicalPath(Uri uri)
        {
            return GetCanonicalPath(uri.LocalPath);
        }

        /// <summary>Removes "." parts and folds "x/.." parts of a path, which may stay relative</summary>
        public static string SimplifyPath(string path)
        {
            char separator = Path.DirectorySeparatorChar;
            string[] parts = path.Replace(Path.AltDirectorySeparatorChar, separator).Split(separator);
            var kept = new System.Collections.Generic.List<string>();
            foreach (string part in parts)
            {
                if (part == "." )
                    continue;
                if (part == ".." && kept.Count > 0 && kept[kept.Count - 1] != ".." && kept[kept.Count - 1] != string.Empty)
                    kept.RemoveAt(kept.Count - 1);
                else
                    kept.Add(part);
            }
            return string.Join(separator.ToString(), kept.ToArray());
        }

        /// <summary>Gets the file's copy for the current UI culture ("dir/fr-FR/name", then
        /// "dir/fr/name") when there is one, else the path itself</summary>
        public static string GetCulturePath(string path)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
            string dir = Path.GetDirectoryName(path) ?? "";
            foreach (string name in new[] { culture.Name, culture.TwoLetterISOLanguageName })
            {
                string candidate = Path.Combine(Path.Combine(dir, name), Path.GetFileName(path));
                if (name.Length > 0 && File.Exists(candidate))
                    return candidate;
            }
            return path;
        }
    }
}
