/*
 * Splits command-line style text into argument tokens, read from a file, a reader or a string. The
 * file and reader overloads read all the text and pass it to the string overload, which does the
 * work in one pass. That pass keeps two flags: one for being inside double quotes and one for a
 * pending backslash. Unquoted whitespace, newlines included, ends a token.
 */
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace TestUtils
{
	public class CommandLine
    {
        public static string[] TokeniseFile(string filename)
        {
            TextReader datareader = new StreamReader(filename);
            string data = datareader.ReadToEnd();
            return Tokenise(data);
        }

        public static string[] Tokenise(TextReader datareader)
        {
            string data = datareader.ReadToEnd();
            return Tokenise(data);
        }

        /// <summary>
        /// A quote that toggles quoting is dropped, while an escaped quote is kept, so -a "b c"
        /// \"d\" gives -a, then b c, then "d".
        /// </summary>
        public static string[] Tokenise(string data)
        {
            string currArg = "";
            var toks = new List<string>();
            var quote = false;
            var escape = false;
            // Tokenise
            foreach(var ic in data)
            {
                var c = ic;
                switch (c)
                {
                    case '\"':
                        if (!escape)
                            quote = !quote;
                        else
                        {
                            currArg += '\"';
                            escape = false;
                            continue;
                        }
                        break;
                    // The backslash is held back and only has effect before a quote; before any
                    // other character the default branch puts it back.
                    case '\\':
                        escape = true;
                        continue;
                    default:
                        if (escape)
                        {
                            currArg += '\\';
                            escape = false;
                        }
                        if (quote)
                        {
                            currArg += c;
                        }
                        else
                        {
                            // Runs of whitespace add nothing, because an empty currArg is never
                            // added as a token.
                            var check = c.ToString();
                            var match = Regex.Match(check, @"\s+");
                            if (match.Success)
                            {
                                if (currArg != "")
                                {
                                    toks.Add(currArg);
                                    currArg = "";
                                    break;
                                }

                            }
                            else
                                currArg += c;
                        }
                        break;
                }
            }
            // A trailing backslash is kept, and the last token is added because no whitespace
            // followed it.
            if (escape)
                currArg += '\\';
            if (currArg != "")
            {
                toks.Add(currArg);
                currArg = "";
            }

            return toks.ToArray();
        }
    }
}
