/*
 * Supplies a static helper that takes an array of position strings and returns a string.
 */
using System.Xml.XPath;

namespace SceneUpdaterLib
{
    public class XsltScreenExtensions
    {
        public static string AveragePosition(string[] positions)
        {
            return "0 0 0 0";
        }
    }
}
