/*
 * Runs the XPathPrinter program in-process through its assembly entry point and checks both its
 * exit code and its console output. Run writes the XML to a temporary file, redirects Console.Out,
 * and resets the static Options.Get before and after each call. The program fills the -o template,
 * replacing %n% with the value of the nth -xpath.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;

namespace XPathPrinter.Tests
{
    [TestFixture]
    public class XPathPrinterTests
    {
        /// <summary>Runs the program on a file holding the XML, as its command line does; gives its exit code and what it printed.</summary>
        private static object Run(string xml, out string printed, params string[] args)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            // Options.Get is static, so it is replaced before the call and again in finally;
            // otherwise options parsed in one run would carry into the next.
            Options.Get = new Options();
            try
            {
                // The input file is always passed as -i ahead of the test's own arguments, and the
                // boxed return value of Main is the exit code.
                return typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-i", file }.Concat(args).ToArray() });
            }
            finally
            {
                Options.Get = new Options();
                Console.SetOut(console);
                File.Delete(file);
                // The output is read in finally, so printed is set even if the program throws.
                printed = captured.ToString().Trim();
            }
        }

        [Test]
        public void PrintsTemplateWithEachXPathValueThenFailsOnMissingNode()
        {
            const string xml = "<root ver='2'><name>Bob</name></root>";
            string printed;
            // %0% takes the text of name and %1% takes the ver attribute, which gives "Bob is at
            // 2".
            object rc = Run(xml, out printed, "-o", "%0% is at %1%", "-xpath", "name/text()", "-xpath", "@ver");
            Assert.AreEqual(0, rc);
            Assert.AreEqual("Bob is at 2", printed);

            // An XPath that matches nothing makes the program return 1.
            rc = Run(xml, out printed, "-o", "%0%", "-xpath", "missing");
            Assert.AreEqual(1, rc);
        }

        [Test]
        public void PrintsTheTextOfASelectedElement()
        {
            string printed;
            object rc = Run("<root><name>Bob</name></root>", out printed, "-o", "Hi %0%", "-xpath", "name");
            Assert.AreEqual(0, rc);
            Assert.AreEqual("Hi Bob", printed);
        }
    }
}
