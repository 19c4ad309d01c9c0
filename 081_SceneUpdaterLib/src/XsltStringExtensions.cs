using System;

namespace SceneUpdaterLib
{
    /// <summary>
    /// Provides superset of functions provided by the XslStringExtensions. 
    /// Any function added here, including overloads, will be available for 
    /// use in XSLT.
    /// </summary>
    public class XsltStringExtensions
    {
        /// <summary>
        /// A plain literal replace with no pattern matching. An empty match string makes
        /// string.Replace throw.
        /// </summary>
        public static string Replace(string s, string match, string replace)
        {
            return s.Replace(match, replace);
        }
    }
}
