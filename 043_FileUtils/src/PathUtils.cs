using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using Home.Core.FileUtils;

namespace Home.Core
{
    /// <summary>
    /// Static helpers that treat "\" and "/" alike and always produce forward slashes.
    /// </summary>
    public class PathUtils
    {
        /// <summary>
        /// Cached after the first lookup by GetToolsRoot; the internal ToolsRoot setter overrides
        /// it.
        /// </summary>
        static private string _toolsRoot = null;

        /// <summary>
        /// Simplifies a path in a filesystem sense.
        /// Collapses terms of the form /.../
        /// </summary>
        /// <param name="wholepath"></param>
        /// <returns></returns>
        static public string Simplify(string wholepath)
        {
            string myTest = wholepath;

            // Only one drive prefix is accepted: "d:/A" splits into 2 parts, and a second colon
            // throws.
            String[] colonSplit = myTest.Split(':');
            if (colonSplit.Length > 2)
                throw new Exception("Invalid Path.");

            // String.Split never returns an empty array, so this return never happens.
            if (colonSplit.Length == 0)
                return wholepath;

            // Process the last term.
            string mypath = colonSplit[colonSplit.Length - 1];


            // Collapse the /../
            string[] slashedTerms = PathSplit(mypath);

            Stack<string> TermsStack = new Stack<string>();
            foreach(string term in slashedTerms)
            {
                // ".." cancels the previous term only when one exists and it is not itself "..",
                // so "/A/../../X" keeps one ".." and gives "/../X".
                if ((term == "..") && (TermsStack.Count != 0) && (TermsStack.Peek() != ".."))
                {
                    TermsStack.Pop();
                }
                else
                {
                    // Leading ".." terms and ordinary names are kept; "." is not collapsed and is
                    // pushed like a name.
                    TermsStack.Push(term);
                }
            }

            // Recombine the slashedTerms
            string result = "";
            List<string> terms = new List<string>();
            // Stack.ToArray lists the top first, so the list is reversed to restore path order.
            terms.AddRange(TermsStack.ToArray());
            terms.Reverse();

            foreach (string term in terms)
            {
                result += term;
                result += '/';
            }
            // Recombining loses the leading slash and always adds a trailing one; Slashyfy copies
            // both from the drive-less input.
            result = Slashyfy(result, mypath);
            
            // Put the beginning back together and we are done.
            if (colonSplit.Length == 2)
            {
                // The drive goes before the slash added by Slashyfy, so "D:\\" becomes "D:/".
                result = colonSplit[0] + ":" + result;
            }

            return result;
        }

        /// <summary>
        /// Returns a relative path from one path to another.
        /// From and To must have common initial terms, or they
        /// MUST have no existing common initial terms, otherwise
        /// an inappropriate Simplified result will be returned.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        static public string GetRelativeDifference(string from, string to)
        {
            // Simplifying first means a ".." in either path is collapsed before terms are
            // compared.
            string simplifiedTo = Simplify(to);
            string[] toTerms = PathSplit(simplifiedTo);

            // Empty folder...
            if (toTerms.Length == 0)
                return simplifiedTo;

            string simplifiedFrom = Simplify(from);
            string[] fromTerms = PathSplit(simplifiedFrom);

            // Only a "to" path with a different drive is returned unchanged; a different first
            // folder still goes through the matching below.
            if ((fromTerms.Length > 0) && (fromTerms[0] != toTerms[0]))
            {
                if (toTerms[0].EndsWith(":"))
                {
                    // Return the "To" path without any pre-fixable terms.
                    return simplifiedTo;
                }
            }


            IEnumerator ifrom = fromTerms.GetEnumerator();
            IEnumerator ito = toTerms.GetEnumerator();

            int firstSymbol = 0;
            // Counts the leading terms the two paths share, ignoring case, so "a" and "A" give "".
            while (ifrom.MoveNext() && ito.MoveNext())
            {
                // The term is escaped so characters like "." in a folder name match literally.
                if (!Regex.IsMatch((string)ifrom.Current, "^" + Regex.Escape((string)ito.Current) + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    break;
                ++firstSymbol;
            }

            // Add complements for the length of the from terms.
            int j = firstSymbol;
            string result = "";
            // Each "from" term after the shared part becomes one "../", e.g. "Bob/Alf" to
            // "Bob/Fred" gives "../Fred/".
            for (; j < fromTerms.Length; ++j)
            {
                result = result + "../";
            }


            // Add terms from the target for the remaining term size from the initial match to the end of the to terms.
            for (j = firstSymbol; j < toTerms.Length; ++j)
            {
                result = result + toTerms[j] + "/";
            }

            // Trailing slashes follow the original "to" argument, not the "from" one. A leading
            // slash too, unless "from" has one as well: then the result is relative to it.
            if (from.StartsWith("\\") || from.StartsWith("/"))
                to = to.TrimStart("\\/".ToCharArray());
            return result = Slashyfy(result, to);
        }

        /// <summary>
        /// Ensures that the trailing/starting slashes are correct.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="prototype"></param>
        /// <returns></returns>
        static private string Slashyfy(string target, string prototype)
        {
            string result = "";
            // A path starting with either slash keeps one leading "/".
            if (prototype.StartsWith("\\") || prototype.StartsWith("/"))
            {
                result = "/";
            }

            result += target;

            // With no trailing slash on the prototype, all trailing slashes are removed, including
            // the one Simplify adds.
            if (!prototype.EndsWith("/") && !prototype.EndsWith("\\"))
            {
                return result.TrimEnd("\\/".ToCharArray());
            }

            return result;
        }

        /// <summary>
        /// Normalizes a path (i.e. makes backslashes become forward slashes.)
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static public string GetNormalizedPath(string path)
        {
            // A run of backslashes becomes a single "/", so "a\\\\b" gives "a/b"; forward slashes
            // are left as they are.
            return Regex.Replace(path, @"\\+", "/");
        }

        /// <summary>
        /// Returns the "extension" section (i.e, after the last "." character.)
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static public string GetExtension(string path)
        {
            // Anything after the last dot counts, even a dot in a folder name: "a.b/c" gives
            // "b/c".
            if (!path.Contains("."))
            {
                return "";
            }

            string[] terms = path.Split('.');
            return terms[terms.Length - 1];
        }

        /// <summary>
        /// Returns whatever comes after the last / character,
        /// or the path itself if no slashes are found.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static public string GetFilenamePart(string path)
        {
            string normalized = GetNormalizedPath(path);
            // A path ending in a slash names a folder, so there is no file name.
            if (normalized.EndsWith("/"))
                return "";

            string[] parts = PathSplit(normalized);

            // Throws when the path has no terms, such as "".
            return parts[parts.Length - 1];
        }

        static public string GetFilenameNoExt(string path)
        {
            // The extension comes from the file name only, so a dot in a folder name is ignored.
            string filenamePart = GetFilenamePart(path);
            string ext = GetExtension(filenamePart);
            string result = filenamePart;

            // There IS an extension
            if (ext.Length != 0)
            {
                // Remove the extension
                result = result.Substring(0, filenamePart.Length - (ext.Length + 1));
            }
            return result;
        }

        static public string[] PathSplit(string path)
        {
            // Empty entries are dropped, so repeated, leading and trailing slashes add no terms.
            return path.Split("/\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Cuts the path after the last folder matching the wildcard, always returning "/"
        /// separators and a trailing "/".
        /// </summary>
        static public string TrimPathToLast(string path, string folder)
        {
            List<string> folders = new List<string>();

            folders.AddRange(PathSplit(path));

            // An empty path has no terms and comes back unchanged.
            if (folders.Count == 0)
                return path;

            // Match the name whether wildcards or no
            Wildcard wc = new Wildcard(folder);
            // Matching is case-insensitive, so "biscuits" matches "Biscuits".
            if (wc.IsMatch(folders[folders.Count - 1]))
            {
                // Ignore if we match the last term in the path.
                return path;
            }
            else
            {
                // Chop the path at the end, at the start or until we match the folder name (last folder that matches.)
                folders.Reverse();
                IEnumerator<string> foldersi = folders.GetEnumerator();
                // Walks from the end towards the start and stops at the first, i.e. last-in-path,
                // match.
                while (true)
                {
                    if (!foldersi.MoveNext())
                        throw new Exception("Path " + path + " does not contain folder " + folder);
                    if (wc.IsMatch(foldersi.Current))
                        break;
                }

                // Reconstruct the path, every time we add a folder add it also to the path.
                string result = "";
                // The matched folder and all before it are rebuilt; a leading slash or drive
                // separator is lost.
                do
                {
                    result = foldersi.Current + '/' + result;
                } while (foldersi.MoveNext());

                return result;
            }
        }


        /// <summary>
        /// Simplify under the name the editors call.
        /// </summary>
        static public string SimplifyPath(string path)
        {
            return Simplify(path);
        }

        /// <summary>
        /// A form of the path for comparing: simplified, lower case, without a trailing slash.
        /// </summary>
        static public string GetComparablePath(string path)
        {
            return Simplify(path).TrimEnd('/').ToLowerInvariant();
        }

        static public string ToWindowsPath(string path)
        {
            return path.Replace('/', '\\');
        }

        /// <summary>
        /// The "build" folder of the project root, with a trailing slash.
        /// </summary>
        static public string GetBuildFolder()
        {
            return Simplify(GetProjectRoot() + "/build/");
        }

        static public bool FileIsInBuildFolder(string path)
        {
            return GetComparablePath(path).StartsWith(GetComparablePath(GetBuildFolder()) + "/");
        }

        static public bool IsReadOnly(string path)
        {
            return File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        /// <summary>
        /// Copies a file, making its folder. A writable target is replaced; a read-only one only
        /// with overwrite, else an IOException.
        /// </summary>
        static public void CopyFile(string source, string dest, bool overwrite)
        {
            string folder = Path.GetDirectoryName(dest);
            if (folder.Length > 0)
                Directory.CreateDirectory(folder);
            if (overwrite && IsReadOnly(dest))
                CopyUtils.SetReadWrite(dest);
            File.Copy(source, dest, !IsReadOnly(dest));
        }

        /// <summary>
        /// Deletes a folder, read-only files included; a missing folder is no error.
        /// </summary>
        static public void DeleteDirectory(string path, bool recursive)
        {
            if (!Directory.Exists(path))
                return;
            CopyUtils.SetReadWrite(path);
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Sets the root of the HDK. Don't use this unless you
        /// really know what you are doing.
        /// </summary>
        internal static string ToolsRoot
        {
            set { _toolsRoot = value; }
        }
        /// <summary>
        /// Returns the folder which is the "/Tools/" folder in the HDK. CANNOT
        /// BE RELIED A HDK PATH, since you can all code or content separately
        /// now, somewhere between core / components / projects... Use this for
        /// tool related things and getting to utils, and for those act as
        /// though you were in the HDK.
        /// </summary>
        /// <returns></returns>
        static public string GetToolsRoot()
        {
            // The search runs once per process and needs Primer.Initialise to have been called.
            if (_toolsRoot == null)
            {
                RootFindingHelper rfh = new RootFindingHelper();
                _toolsRoot = rfh.FindRoot();

            }
            return _toolsRoot;
        }

        /// <summary>
        /// Returns the root of your project, as setup in the tools config. It is read
        /// from the last "Path" tag under "ProjectRoots".
        /// </summary>
        /// <returns></returns>
        static public string GetProjectRoot()
        {
            // Throws rather than returning null if the config file is missing or has no Profile
            // node.
            string ToolsRoot = GetToolsRoot();

            XmlDocument doc = new XmlDocument();
            doc.Load(ToolsRoot + "/config/HomeToolsConfig.xml");
            XmlNode profile = doc.SelectSingleNode("HomeToolsConfig/Profile");

            // Not currently used, but could be used to selected between several alternative root folders for projects.
            string profileName = profile.Attributes.GetNamedItem("ProfileName").Value;

            XmlNode HomeRoot = doc.SelectSingleNode("HomeToolsConfig");

            if (HomeRoot == null)
                return null;

            XmlNode Roots = HomeRoot.SelectSingleNode("ProjectRoots");
            if (Roots == null)
                return null;

            XmlNodeList alternatives = Roots.SelectNodes("Path");
            if ((alternatives == null) || (alternatives.Count == 0))
                return null;

            // "[HDKRoot]" in the configured path is replaced by the tools root before simplifying.
            string dataroot = alternatives[alternatives.Count - 1].InnerText.Replace("[HDKRoot]", GetToolsRoot());
            return Simplify(dataroot);
        }
    }
}
