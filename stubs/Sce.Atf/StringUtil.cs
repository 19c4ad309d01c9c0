// Stand-in for Sce.Atf.StringUtil of the Authoring Tools Framework (outside code that no registry
// serves). Written from its callers in 074.
namespace Sce.Atf
{
    /// <summary>String helpers</summary>
    public static class StringUtil
    {
        /// <summary>Gets whether the text is null, empty or only white space</summary>
        public static bool IsNullOrEmptyOrWhitespace(string text)
        {
            return string.IsNullOrEmpty(text) || text.Trim().Length == 0;
        }
    }
}
