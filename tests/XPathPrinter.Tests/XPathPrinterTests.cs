using System;
using System.IO;
using NUnit.Framework;

namespace XPathPrinter.Tests
{
    [TestFixture]
    public class XPathPrinterTests
    {
        [Test]
        public void PrintsTemplateWithEachXPathValueThenFailsOnMissingNode()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<root ver='2'><name>Bob</name></root>");

            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            object rc = typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] {
                new[] { "-i", file, "-o", "%0% is at %1%", "-xpath", "name/text()", "-xpath", "@ver" } });
            Assert.AreEqual(0, rc);
            Assert.AreEqual("Bob is at 2", captured.ToString().Trim());

            Options.Get = new Options();
            rc = typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] {
                new[] { "-i", file, "-o", "%0%", "-xpath", "missing" } });
            Console.SetOut(console);
            Assert.AreEqual(1, rc);
            File.Delete(file);
        }

        [Test]
        public void PrintsTheTextOfASelectedElement()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<root><name>Bob</name></root>");

            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            Options.Get = new Options();
            object rc = typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] {
                new[] { "-i", file, "-o", "Hi %0%", "-xpath", "name" } });
            Options.Get = new Options();
            Console.SetOut(console);
            File.Delete(file);
            Assert.AreEqual(0, rc);
            Assert.AreEqual("Hi Bob", captured.ToString().Trim());
        }
    }
}
