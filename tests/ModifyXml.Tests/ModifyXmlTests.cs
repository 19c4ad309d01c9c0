/*
 * Runs the ModifyXml program's entry point in-process, with command-line arguments, against a
 * temporary XML file. The program appends each -xpath to one shared Options instance, so setup
 * clears that list before each test. One test checks that a malformed path leaves the file
 * untouched. The other checks that chained paths pick a node, set its value and save over the
 * input.
 */
using System.IO;
using NUnit.Framework;

namespace ModifyXml.Tests
{
    [TestFixture]
    public class ModifyXmlTests
    {
        [SetUp]
        public void ClearSharedOptions()
        {
            // The options are one shared instance, and each -xpath is appended to it.
            Options.Get.XPath.Clear();
        }

        [Test]
        public void AMalformedXPathStopsWithoutSaving()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<root><a><b>x</b></a></root>");

            // Main's single string[] argument is wrapped in an object[] for Invoke.
            typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] {
                new[] { "-file", file, "-xpath", "a/b/text()", "-xpath", "[", "-value", "y" } });

            Assert.AreEqual("<root><a><b>x</b></a></root>", File.ReadAllText(file));
            File.Delete(file);
        }

        [Test]
        public void SetsTheNodeFoundByChainedXPathsAndSavesInPlace()
        {
            string file = Path.GetTempFileName();
            // There are two b elements, and only the first one's text is expected to change.
            File.WriteAllText(file, "<root><a><b>x</b><b>z</b></a></root>");

            typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] {
                new[] { "-file", file, "-xpath", "a", "-xpath", "b/text()", "-value", "y" } });

            // Spaces and line breaks are stripped because the saved file may be reformatted.
            Assert.AreEqual("<root><a><b>y</b><b>z</b></a></root>", File.ReadAllText(file).Replace(" ", "").Replace("\r", "").Replace("\n", ""));
            File.Delete(file);
        }
    }
}
