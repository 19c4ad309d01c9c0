using System.IO;
using NUnit.Framework;

namespace ModifyXml.Tests
{
    [TestFixture]
    public class ModifyXmlTests
    {
        [Test]
        public void SetsTheNodeFoundByChainedXPathsAndSavesInPlace()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<root><a><b>x</b><b>z</b></a></root>");

            typeof(Options).Assembly.EntryPoint.Invoke(null, new object[] {
                new[] { "-file", file, "-xpath", "a", "-xpath", "b/text()", "-value", "y" } });

            Assert.AreEqual("<root><a><b>y</b><b>z</b></a></root>", File.ReadAllText(file).Replace(" ", "").Replace("\r", "").Replace("\n", ""));
            File.Delete(file);
        }
    }
}
