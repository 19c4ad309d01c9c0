using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace Home.Core.FileUtils
{
    /// <summary>
    /// Figures out what goes where.
    /// </summary>
    public class FileCopyMapper
    {
        FileCollector mSrcFiles;
        FileCollector mDestFiles;
        /// <summary>
        /// Keyed by destination path, giving the matching source path.
        /// </summary>
        Dictionary<string, string> mSrcToDest;

        public void CreateMap( string src, string dest, Regex srcRule, Regex destRule )
        {
            mSrcFiles = new FileCollector(srcRule);
            mSrcFiles.Collect(src);

            mDestFiles = new FileCollector(destRule);
            mDestFiles.Collect(dest);

            mSrcToDest = new Dictionary<string,string>();

            foreach( FileInfo fInSrc in mSrcFiles.Files )
            {
                FileInfo fInDst = FindDest(fInSrc);
                if (fInDst != null)
                {
                    AddToMap(fInSrc, fInDst);
                }
            }
        }

        /// <summary>
        /// The map made by CreateMap: destination file path to source file path.
        /// </summary>
        public IDictionary<string, string> Map
        {
            get { return mSrcToDest; }
        }

        private void AddToMap(FileInfo fInSrc, FileInfo fInDst)
        {
            // A later source with the same destination replaces the earlier one.
            mSrcToDest[fInDst.FullName] = fInSrc.FullName;
        }

        /// <summary>
        /// Finds a destination file with the same name and length.
        /// </summary>
        /// <param name="fInSrc"></param>
        /// <returns></returns>
        FileInfo FindDest(FileInfo fInSrc)
        {
            // The first destination with the same name, ignoring folder, and the same byte length
            // wins.
            foreach( FileInfo fInDst in mDestFiles.Files )
            {
                if( fInSrc.Name == fInDst.Name )
                {
                    if( fInSrc.Length == fInDst.Length )
                    {
                        return fInDst;
                    }
                }
            }
            return null;
        }
    }
}
