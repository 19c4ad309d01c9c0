/*
 * Loads the XML file named by -file and starts at its root element. It applies each XPath in
 * order, each one relative to the node the previous one selected. It then sets the final node's
 * value and saves the document back over the same file. If loading fails, an XPath throws, or a
 * step matches nothing, it prints a message and stops without saving.
 */
using System;
using System.Xml;

namespace ModifyXml
{
    class Program
    {
        static void Main(string[] args)
        {
            Options.Get.ProcessCommandLine(args);

            XmlDocument doc;

            try
            {
                doc = new XmlDocument();
                // With the resolver set to null, external DTDs and entities are not fetched while
                // loading.
                doc.XmlResolver = null;
                doc.Load(Options.Get.File);
            }
            catch (Exception)
            {
                Console.WriteLine("Can't open the file.");
                return;
            }

            XmlNode node = doc.DocumentElement;

            foreach (var xpath in Options.Get.XPath)
            {
                try
                {
                    node = node.SelectSingleNode(xpath);
                }
                catch (Exception)
                {
                    Console.WriteLine("Can't perform XPath: " + xpath + " on " + node.ToString());
                    return;
                }

                if (node == null)
                {
                    Console.WriteLine("No node matches XPath: " + xpath);
                    return;
                }
            }

            node.Value = Options.Get.Value;

            doc.Save(Options.Get.File);
        }
    }
}
