using System;
using System.Text.RegularExpressions;


namespace Home.Core.FileUtils
{
    /// <summary>
    /// Allows the generation of a wildcard std::string or a simple regexp. A
    /// Norwegian library which is rendered nearly useless since EVERY string has
    /// to be made case insensitive, no exception. Since we don't know which OS
    /// it will be on. We should have one std::string, and one simple string...
    /// </summary>
    public class Wildcard : Regex
    {
        /// <summary>
        /// Matching ignores case by default so paths compare the same on any file system.
        /// </summary>
        public Wildcard(string pattern)
            : base(WildcardToRegex(pattern), RegexOptions.IgnoreCase)
        {
        }

        public Wildcard(string pattern, RegexOptions options)
            : base(WildcardToRegex(pattern), options)
        {
        }

        /// <summary>
        /// Converts a std::string containing line of the famous MS or DOS "?" "*"
        /// wildcards into a regexp.
        /// </summary>
        /// <param name="pattern"> A wildcard std::string </param>
        /// <returns> A regexp </returns>
        public static String WildcardToRegex(String pattern)
        {
            // "Normalize the path"
            string regexp = pattern.Replace("\\", "/");

            // Get rid of duplicate slashes
            regexp = Regex.Replace(regexp, @"/+", "/");

            // Regular expression special characters are:
            // characters ( ) [ ] { } . * + ? ^ $ \ |

            // Escape all regexp glorp
            regexp = "^" + Regex.Escape(regexp);

            // Allow / to mean [\/]+ , i.e /// == Folder Chars ...
            regexp = regexp.Replace("/", @"[\\/]+");

            // It is a wildcard termination, * mean .*
            regexp = regexp.Replace(@"\*", ".*");//Left in for backwards compatibility

            // If '?' or '.' then it is a single character match
            regexp = regexp.Replace(@"\?", ".") + "$";
            return regexp;
        }
    }
}
