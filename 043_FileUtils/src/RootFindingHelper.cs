/*
 * Finds the tools root by backing out from the Primer's working directory, and, if that reports
 * AllProcessed, from this assembly's folder, until IsToolsRoot sees a folder with the expected
 * subfolders.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Home.Core.FileUtils
{
    internal class RootFindingHelper
    {
        private string _toolsRoot = null;

        public string ToolsRoot
        {
            get { return _toolsRoot; }
        }

        private string[] _directoryPosts = { "ArtTools", "Config", "Pipeline" };

        public string FindRoot()
        {
            // PrimaryWorkingDir throws if Primer.Initialise was never called.
            FileEnumeration.EndTerm term = FileEnumeration.BackOut(Primer.Instance.PrimaryWorkingDir, IsToolsRoot);
            if (term == FileEnumeration.EndTerm.AllProcessed)
            {
                FileEnumeration.BackOut(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), IsToolsRoot);
            }
            return PathUtils.Simplify(_toolsRoot);
        }

        public bool IsToolsRoot(DirectoryInfo di)
        {
            // Counts matching subfolders, not distinct names: ArtTools, Config and Pipeline reach
            // 3, but so do Config, ConfigOld and Pipeline, since patterns are unanchored and
            // case-insensitive.
            int dirMatch = 0;
            foreach (DirectoryInfo dir in di.GetDirectories())
            {
                foreach (string exp in _directoryPosts)
                {
                    if (Regex.IsMatch(dir.Name, exp, RegexOptions.IgnoreCase))
                    {
                        dirMatch++;
                        if (dirMatch == _directoryPosts.Length)
                        {
                            _toolsRoot = di.FullName;
                            return false; // Found it, stop searching.
                        }
                    }
                }
            }
            return true;
        }
    }
}
