namespace Home.Core.Formatting
{
    public static class TextFormatting
    {
        /// <summary>
        /// Four spaces for each level.
        /// </summary>
        public static string CreateIndent(int level)
        {
            return new string(' ', 4 * level);
        }
    }
}
