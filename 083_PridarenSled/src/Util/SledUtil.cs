using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled.Util
{
    /// <summary>
    /// Path and string helpers shared by the IDE and its plug-ins. Paths inside a project are
    /// kept relative to the asset directory with '\' separators (as the debug target reports
    /// them); absolute paths use this machine's separator.
    /// </summary>
    public static class SledUtil
    {
        /// <summary>
        /// Gives a folder path this machine's separators and no trailing separator.
        /// </summary>
        public static string FixSlashes(string path)
        {
            if (path == null)
                return null;
            string fixedPath = ToLocal(path);
            if (fixedPath.Length > 1)
                fixedPath = fixedPath.TrimEnd(Path.DirectorySeparatorChar);
            return fixedPath;
        }

        public static string GetAbsolutePath(string path, string baseDirectory)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            string local = ToLocal(path);
            if (Path.IsPathRooted(local) || string.IsNullOrEmpty(baseDirectory))
                return local;
            return Path.GetFullPath(Path.Combine(ToLocal(baseDirectory), local));
        }

        /// <summary>
        /// The part of an absolute path below the base directory; a path outside it stays whole.
        /// </summary>
        public static string GetRelativePath(string path, string baseDirectory)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(baseDirectory))
                return path;
            string full = Path.GetFullPath(ToLocal(path));
            string root = FixSlashes(Path.GetFullPath(ToLocal(baseDirectory))) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return path;
            return full.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '\\');
        }

        public static int[] IndicesOf(string text, char ch)
        {
            List<int> indices = new List<int>();
            for (int i = text.IndexOf(ch); i != -1; i = text.IndexOf(ch, i + 1))
                indices.Add(i);
            return indices.ToArray();
        }

        /// <summary>The words the script editor shows as Lua keywords; InitSyntaxEditorHashes fills it.</summary>
        public static readonly HashSet<string> LuaKeywords = new HashSet<string>();

        public static void InitSyntaxEditorHashes()
        {
            foreach (string keyword in "and break do else elseif end false for function if in local nil not or repeat return then true until while".Split(' '))
                LuaKeywords.Add(keyword);
        }

        /// <summary>
        /// The dotted name a token of a line ends: "a.b.c" for c in "x = a.b.c + 1" ('.' and ':'
        /// join names); just the token when it is not part of one.
        /// </summary>
        public static string FindAndConcatTokens(Token token, Token[] tokens)
        {
            int index = Array.FindIndex(tokens, t => t.Column == token.Column);
            if (index < 0 || !IsName(token.Text))
                return null;
            string name = token.Text;
            for (int i = index - 1; i >= 1 && (tokens[i].Text == "." || tokens[i].Text == ":") && IsName(tokens[i - 1].Text); i -= 2)
                name = tokens[i - 1].Text + "." + name;
            return name;
        }

        private static bool IsName(string text)
        {
            return text.Length > 0 && (char.IsLetter(text[0]) || text[0] == '_') && !LuaKeywords.Contains(text);
        }

        /// <summary>The same text always gives the same Guid (its MD5 hash), so settings keep their key.</summary>
        public static Guid GuidFromString(string text)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string ToLocal(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
