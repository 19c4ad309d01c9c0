using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;


namespace Home.Core.FileUtils
{
    /// <summary>
    /// Collects a set of files given a regular expression rule!
    /// </summary>
    public class FileCollector
    {
        /// <summary>
        /// Tested against each file's full path, not just its name.
        /// </summary>
        Regex mRule;
        List<FileInfo> mFiles = new List<FileInfo>();

        public FileCollector(Regex rule)
        {
            mRule = rule;
        }

        /// <summary>
        /// Collect files in a folder
        /// </summary>
        /// <param name="src">Source folder to search</param>
        public void Collect( string src )
        {
            // Every file under src is passed to CollectFile.
            FileEnumeration.ProcessFile processFileDel = new FileEnumeration.ProcessFile(CollectFile);
            FileEnumeration.WalkDirectory(src, processFileDel);
        }
       

        public bool CollectFile( FileInfo info )
        {
            if (mRule.Match(info.FullName).Success)
            {
                mFiles.Add(info);
            }
            // Always true, so the walk is never stopped by a collector.
            return true;
        }

        public FileInfo[] Files
        {
            get
            {
                // Returns a copy; changing the array does not change the collection.
                return mFiles.ToArray();
            }
        }
    }
}
