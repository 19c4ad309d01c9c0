/*
 * Loads an XML file, evaluates each XPath expression against it, and prints the output template
 * with %n% placeholders replaced by the matched text. Main parses arguments into the shared
 * Options instance, validates them, then runs DoIt; any exception is printed and gives exit code
 * 1. Validation must run after ProcessCommandLine, because it reads the values that call stores.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace XPathPrinter
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                Options.Get.ProcessCommandLine(args);
                if (!ValidateOptions())
                    return 1;
                DoIt(args);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }

        }

        static bool ValidateOptions()
        {
            // Both missing flags are collected into one message, one per line, before returning
            // false.
            string msg = "";
            bool haveError=false;
            bool noOptions = true;

            if (Options.Get.Input == "")
            {
                msg += "-i flag missing.\n";
                haveError = true;
            }
            else
                noOptions = false;

            if (Options.Get.Output == "")
            {
                msg += "-o flag missing.\n";
                haveError = true;
            }
            else
                noOptions = false;

            if (haveError)
            {
                Console.WriteLine(msg);
                return false;
            }
            if (noOptions)
            {
                Console.WriteLine(msg);
                return false;
            }

            return true;
        }

        static void DoIt(string[] args)
        {
            XmlDocument oDocument = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs referenced by
            // the file.
            oDocument.XmlResolver = null;
            oDocument.Load(Options.Get.Input);

            List<string> xpathResults = GetXpathValues(oDocument, Options.Get.Xpaths);

            Dictionary<string, string> aliasSubsitutionsMap = new Dictionary<string, string>();
            for (int n = 0; n <xpathResults.Count; n++)
            {
                // The first result becomes %0% and the second %1%.
                aliasSubsitutionsMap.Add("%" + n + "%", xpathResults[n]);
            }

            string resultString = SubstituteAliases(Options.Get.Output, aliasSubsitutionsMap);

            Console.WriteLine(resultString);
        }

        static string SubstituteAliases(string input, Dictionary<string,string> substitutions)
        {
            string value = input;

            foreach (var x in substitutions)
            {
                // Each Replace works on the previous result, so a substituted value containing a
                // later key is replaced as well.
                value = value.Replace(x.Key, x.Value);
            }

            return value;
        }

        static List<string> GetXpathValues(XmlDocument document, List<string> xpaths)
        {
            List<string> results = new List<string>();

            foreach (string xpath in xpaths)
            {
                // The expression is evaluated relative to the root element and yields the first
                // match in document order; InnerText joins all descendant text of that node.
                XmlNode n = document.DocumentElement.SelectSingleNode(xpath);
                try
                {
                    if (n != null)
                    {
                        string t = n.Value;
                    }
                }
                catch (Exception)
                { }
                results.Add(n.InnerText);
            }

            return results;
        }
    }
}
