/*
 * Holds one process-wide build root and converts paths between build-relative and absolute form
 * against it. Path must be set before any of the path methods is called, because each one combines
 * with or measures against the stored root. The setter resolves the value to a full path and drops
 * a trailing backslash, so the root length plus one skips exactly the separator.
 */
using System;
using System.IO;                     // for File

namespace CharacterComponent
{
    public class BuildPath
    {
        static DirectoryInfo buildPathDirInfo;
        static String buildPath;

        public static string Path
        {
            get
            {
                return buildPath;                
            }
            set
            {
                buildPathDirInfo = new DirectoryInfo(value);
                buildPath = buildPathDirInfo.FullName;
                
                // Trim off trailling backslash if there is one
                if (buildPath.EndsWith("\\"))
                {
                    buildPath = buildPath.Substring(0, buildPath.Length - 1);
                }
            }
        }

        /// <summary>Normalizes a relative path so that it contains only a single relative 
        /// path going outside the build path.</summary>
        public static string NormalizePath(String relPath)
        {
            System.IO.FileInfo f = new System.IO.FileInfo(System.IO.Path.Combine(buildPath, relPath));
            // FullName resolves . and .. segments, then the root and its separator are cut off and
            // the rest is lowercased; e.g. root C:\build and chars\..\Textures\A.dds give
            // textures\a.dds.
            return f.FullName.Substring(buildPath.Length + 1).ToLower();
        }

        public static string NormalizePath(String relPath1, String relPath2)
        {
            string path = System.IO.Path.Combine(relPath1, relPath2);
            return NormalizePath(path);
        }

        public static string AbsolutePath(String relPath)
        {
            System.IO.FileInfo f = new System.IO.FileInfo(System.IO.Path.Combine(buildPath, relPath));
            return f.FullName;
        }

        public static Boolean IsRelativeToBuild(String absolutePath)
        {
            System.IO.FileInfo fi = new FileInfo(absolutePath);
            // This is a case-sensitive prefix test against the stored root.
            return fi.FullName.StartsWith(buildPath);
        }

        public static string RelativePath(String absolutePath)
        {
            System.IO.FileInfo fi = new FileInfo(absolutePath);
            // It makes the same prefix cut as NormalizePath, but keeps the original case.
            return fi.FullName.Substring(buildPath.Length + 1);
        }

        public static Boolean Exists(String relPath)
        {
            System.IO.FileInfo f = new System.IO.FileInfo(System.IO.Path.Combine(buildPath, relPath));
            return f.Exists;
        }
    }
}
