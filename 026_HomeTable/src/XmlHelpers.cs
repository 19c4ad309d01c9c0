/*
 * Reads values from a definition element's descendants by tag name, falling back to defaults when
 * they are absent.
 */
using System;
using System.Xml;
using System.Drawing;

namespace HomeTable
{
    class XmlHelpers
    {
        /// <summary>
        /// GetElementsByTagName searches all descendants, not only direct children, so the first
        /// match in document order wins, even from a nested element.
        /// </summary>
        public static XmlElement GetChild(XmlElement xeContext, string strChildName)
        {
            XmlNodeList xnlChild = xeContext.GetElementsByTagName(strChildName);

            if (xnlChild == null || xnlChild.Count == 0) return null;

            return xnlChild[0] as XmlElement;
        }

        public static string GetChildValue(XmlElement xeContext, string strChildName)
        {
            XmlNodeList xnlChild = xeContext.GetElementsByTagName(strChildName);
            if (xnlChild == null || xnlChild.Count == 0) return "";

            return xnlChild[0].InnerText;
        }

        /// <summary>
        /// Parses "R G B" split on single spaces: "0 128 255" gives that colour, and extra parts
        /// are ignored. Fewer than three parts give cDefault, while a non-number or a value outside
        /// 0 to 255 throws.
        /// </summary>
        public static Color GetChildColor(XmlElement xeContext, string strChildName, Color cDefault)
        {
            string strChildValue = GetChildValue(xeContext, strChildName);
            string[] colStrings = strChildValue.Split(new Char[] { ' ' });
            if (colStrings.Length >= 3)
            {
                int red = int.Parse(colStrings[0]);
                int green = int.Parse(colStrings[1]);
                int blue = int.Parse(colStrings[2]);

                return Color.FromArgb(red, green, blue);
            }
            return cDefault;
        }
    }
}
