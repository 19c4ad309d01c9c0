/*
 * Maps option keys to display strings through the localiser's English "ObjectOptions" table, one
 * page per option, and maps them back again.
 */
using System.Collections.Generic;
using System.Text;
using GUILibDotNet;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ExportUtils
{
    public class UiTypeEditors
    {
        public static List<string> GetLocalisedContents(List<string> args, string page)
        {
            List<string> j = new List<string>();
            foreach (string i in args)
                j.Add(Localisation.Localiser.GetString("English", "ObjectOptions", page, i));
            return j;
        }

        /// <summary>
        /// The reverse lookup compares each key's display string with content. If nothing matches,
        /// the content is returned unchanged.
        /// </summary>
        public static string GetDelocalisedContent(List<string> args, string page, string content)
        {
            foreach (string i in args)
            {
                string j = Localisation.Localiser.GetString("English", "ObjectOptions", page, i);
                if (j == content)
                    return i;
            }
            return content;
        }

        public static string GetLocalisedContent(string page, string content)
        {
            return Localisation.Localiser.GetString("English", "ObjectOptions", page, content);
        }
    }
}
