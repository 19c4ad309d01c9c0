/*
 * Copies files and folders named by path strings, and clears read-only bits so paths can be
 * deleted. CopyPath sorts the source by its ending: a trailing separator means a folder, one
 * followed by "..." a recursive folder, anything else a file or wildcard. Folder copies go to
 * CopyDirectory, which filters each file through IsExcluded, and DeletePath relies on SetReadWrite
 * to reach every file.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;

namespace Home.Core.FileUtils
{
    public class CopyUtils
    {
        /// <summary>
        /// Matches a trailing / or \, optionally followed by "...": "C:\src\" and "C:\src\..." both
        /// count as folders, "C:\src\*.txt" does not.
        /// </summary>
        static Regex _dirRe = new Regex(@"[\\/](\.\.\.){0,1}?$");
        /// <summary>
        /// Matches only the "..." form; its three dots are the three characters Substring cuts off
        /// below, so "out\..." becomes "out\".
        /// </summary>
        static Regex _recurseRe = new Regex(@"[\\/](\.\.\.)$");


        /// <summary>
        /// Utility for copying a path which could be wild card based.
        /// </summary>
        /// <param name="srcPath">Source path</param>
        /// <param name="destPath">Destination path</param>
        public static void CopyPath(string srcPath, string destPath, List<string> Exclude)
        {
            string cleandestPath;

            if (_recurseRe.Match(destPath).Success)
            {
                cleandestPath = destPath.Substring(0, destPath.Length - 3);
            }
            else
            {
                cleandestPath = destPath;
            }

            if (!_dirRe.Match(srcPath).Success)
            {
                // Direct file name or wildcard match
                if (!Directory.Exists(Path.GetDirectoryName(destPath)))
                {
                    // Files land in the directory part of destPath and keep their source names;
                    // "out\" yields "out".
                    Directory.CreateDirectory(Path.GetDirectoryName(destPath));
                }

                if (File.Exists(srcPath))
                {
                    // File.Copy without the overwrite flag throws IOException when the target
                    // already exists.
                    File.Copy(srcPath, CombinePaths( Path.GetDirectoryName(destPath), Path.GetFileName(srcPath)));

                }
                else
                {
                    string searchPath = System.IO.Path.GetDirectoryName(srcPath);
                    // The wildcard covers the whole source path, anchored and case-insensitive:
                    // "C:\in\*.TXT" matches "C:\in\a.txt", but nothing in subfolders is searched.
                    Wildcard w = new Wildcard(srcPath);
                    foreach (string file in Directory.GetFiles(searchPath))
                    {
                        if (w.IsMatch(file))
                        {
                            File.Copy(file, CombinePaths(Path.GetDirectoryName(destPath), Path.GetFileName(file)));
                        }
                    }
                }
            }
            else
            {
                bool recursive = false;
                string myPath;
                // With "..." subfolders are copied too; a bare trailing separator copies only the
                // folder's own files.
                if( _recurseRe.Match(srcPath).Success ) {
                    myPath = srcPath.Substring(0, srcPath.Length - 3);
                    recursive = true;
                }
                else {
                    myPath = srcPath;
                    recursive = false;
                }
 
                System.IO.DirectoryInfo diSource = new System.IO.DirectoryInfo(myPath);
                System.IO.DirectoryInfo diTarget = new System.IO.DirectoryInfo(cleandestPath);

                CopyDirectory(diSource, diTarget, recursive, Exclude);
                
            }
        }

        /// <summary>
        /// Copies a directory somewhere else.
        /// </summary>
        /// <param name="srcPath">Source Path</param>
        /// <param name="destPath">Dest Path</param>
        /// <param name="recursive">Should copying be recursive</param>
        static void CopyDirectory(DirectoryInfo srcPath, DirectoryInfo destPath, bool recursive, List<string> Exclude)
        {

            //Check if the target directory exists, if not, create it.
            if (srcPath.Exists == false) return;
            // A missing source returns quietly; a missing target is created along with its
            // parents.
            if (destPath.Exists == false) destPath.Create();

            //Copy all the files.
            foreach (FileInfo fi in srcPath.GetFiles() )
            {
                // Patterns are matched against the full source path, so "*.pdb" skips .pdb files
                // at every depth.
                if (IsExcluded(fi.FullName, Exclude))
                {
                    continue;
                }
                fi.CopyTo(System.IO.Path.Combine(destPath.FullName, fi.Name), true);
                
            }

            //Copy all the Sub Directories by recursively calling this same routine.
            if (recursive == true)
            {
                DirectoryInfo[] aryDi = srcPath.GetDirectories();

                foreach (DirectoryInfo di in aryDi)
                {
                    // Each subfolder maps to a same-named folder under the target, created by the
                    // recursive call; the same exclusions apply at every level.
                    CopyDirectory(di, new DirectoryInfo(System.IO.Path.Combine(destPath.FullName, di.Name)), recursive, Exclude);
                }
                
            }

        }

        /// <summary>
        /// Returns true if the file should be excluded from copying.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="exclude"></param>
        /// <returns></returns>
        private static bool IsExcluded(string name, List<string> exclude)
        {
            foreach (string exp in exclude)
            {
                // A new Wildcard is built per pattern per file; the first match returns true, and
                // an empty list excludes nothing.
                Wildcard w = new Wildcard(exp);
                if( w.IsMatch(name) ) 
                    return true;
            }
            return false;


        }

        public static void SetReadWrite(string path)
        {
            // See if it is a file first.

            if (File.Exists(path))
            {
                SetFileReadWrite(path);
            }
            else
            {
                // Anything that is not an existing file is treated as a folder; GetFiles on a
                // missing one throws DirectoryNotFoundException.
                SetReadWrite(new System.IO.DirectoryInfo(path));
            }

        }

        static private void SetFileReadWrite(string filename)
        {
            if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // XOR clears ReadOnly only because the test above proved it set; other attributes
                // are kept.
                File.SetAttributes(filename, File.GetAttributes(filename) ^ FileAttributes.ReadOnly);
            }

        }

        static void SetReadWrite(DirectoryInfo containerDir)
        {
            //Make all the files writable.
            foreach (FileInfo aFile in containerDir.GetFiles())
            {
                string filename = System.IO.Path.Combine(containerDir.FullName, aFile.Name);
                SetFileReadWrite(filename);
            }

            //Process all the Sub Directories by recursively calling this same routine.
            foreach (DirectoryInfo subDir in containerDir.GetDirectories())
            {
                SetReadWrite(subDir);
            }
        }

        public static void DeletePath(string path)
        {

            if (File.Exists(path))
            {
                // File.Delete and Directory.Delete refuse read-only files, so the bits are cleared
                // first; a path that is neither file nor folder is ignored.
                SetReadWrite(path);
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                SetReadWrite(path);
                Directory.Delete(path, true);
            }
        }

        static public string CombinePaths(string pathBase, string pathNode)
        {
            string pathNodeWork = pathNode;
            string returnPath = pathBase;

            // Path.Combine("C:", "x") yields the drive-relative "C:x", so a base ending in the
            // volume separator gets a separator first, giving "C:\x" on Windows.
            if (pathBase.EndsWith(System.IO.Path.VolumeSeparatorChar.ToString()))
                returnPath += System.IO.Path.DirectorySeparatorChar;

            // Path.Combine returns a rooted second argument alone, so leading separators are
            // stripped: "out" with "/a.txt" gives "out\a.txt", not "/a.txt".
            while (pathNodeWork.StartsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()) ||
                pathNodeWork.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                pathNodeWork = pathNodeWork.Substring(1);
            }

            returnPath = System.IO.Path.Combine(returnPath, pathNodeWork);
            return returnPath;
        }

        public static Stream GetEmbeddedFile(string Name)
        {
            // this gets the resource with given name from the executing assembly
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The executing assembly is the one holding this code, not the caller's; an
                // unknown name gives null, and so does any exception.
                return assembly.GetManifestResourceStream(Name);

            }
            catch
            {
                return null;
            }
        }


    }
}
