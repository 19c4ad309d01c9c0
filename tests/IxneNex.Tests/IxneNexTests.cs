/*
 * Writes a small schema and a scene.xml into a fresh temp folder and runs the IxneNex entry point
 * in the same process on that file. It captures the console and checks the return code and the
 * start of the output. Three cases cover a valid file, a value of the wrong type and a file that
 * names no schema.
 */
using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;

namespace IxneNex.Tests
{
    [TestFixture]
    public class IxneNexTests
    {
        const string Schema =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='scene'><xs:complexType>" +
            "<xs:sequence><xs:element name='obj' type='xs:int'/></xs:sequence></xs:complexType></xs:element></xs:schema>";

        // The schema is found through the file's own schemaLocation; a file naming none only
        // raises warnings, which count as failures too.
        [TestCase("xsi:noNamespaceSchemaLocation='s.xsd'", "1", 0, "")]
        [TestCase("xsi:noNamespaceSchemaLocation='s.xsd'", "x", 1, "Error: line 2 :")]
        [TestCase("", "1", 1, "Error: line 1 :")]
        public void ValidatesAgainstTheFilesOwnSchema(string location, string value, int code, string output)
        {
            // A new Guid folder per case keeps the cases apart.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(dir, "s.xsd"), Schema);
            string file = Path.Combine(dir, "scene.xml");
            File.WriteAllText(file, "<scene xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' " + location + ">\n<obj>" + value + "</obj></scene>");

            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            // The entry point receives the file path as its string array; its boxed int result is
            // compared with the expected code.
            object rc = Assembly.Load("IxneNex").EntryPoint.Invoke(null, new object[] { new[] { file } });
            Console.SetOut(console);

            Assert.AreEqual(code, rc);
            // An empty expected prefix matches any output, so the valid case only checks the
            // return code of 0.
            StringAssert.StartsWith(output, captured.ToString());
            Directory.Delete(dir, true);
        }
    }
}
