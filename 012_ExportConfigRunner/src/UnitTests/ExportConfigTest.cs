/*
 * Loads a sample export config through a path relative to the test's working directory, then
 * checks which pipelines are flagged to run and the options string built for each one.
 */
using System.Collections.Generic;
using NUnit.Framework;
using System.Text.RegularExpressions;

namespace ExportConfigRunner.UnitTests
{
    [TestFixture]
    public class ExportConfigTest
    {
        [Test]
        public void Basics()
        {
            ExportConfig exportConfig = new ExportConfig();
            exportConfig.InitDoc(@"..\..\UnitTests\ExportConfig.out.xml");

            List<string> pipelinenames = exportConfig.GetPipelinesToRun();
            string[] pipelines = { "Pipeline0", "Pipeline1", "Pipeline3" };

            Assert.AreEqual(pipelines, pipelinenames);

            // The first pattern expects three aliases and then indices 0, meaning only the first
            // toggle is set. The bare \s* patterns match any string, the empty one included,
            // because IsMatch is unanchored.
            string[] expectedOptions = {
                "\\-alias\\s+\"\\$ALIAS_TAG0=alias_tag0\"\\s+" +
                "\\-alias\\s+\"\\$ALIAS_TAG1=alias_tag1\"\\s+" +
                "\\-alias\\s+\"\\$ALIAS_TAG2=alias_tag2\"\\s+" +
                "\\-indices\\s+\"0\\s+\"",
                "\\s*",
                "\\s*"
            };

            for (int i = 0; i < pipelines.Length; ++i)
            {
                string options = exportConfig.GetCommandLineOptions(pipelines[i]);
                Assert.IsTrue(Regex.IsMatch(options, expectedOptions[i]));
            }
        }
    }
}
