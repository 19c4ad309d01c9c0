/*
 * Loads a sample pipeline file from a path relative to the test's working directory. It checks
 * that the pipeline "SupernovaThumb" has three steps and that the second step's arguments keep a
 * $VIEW_NAME placeholder. It then checks that a resolver built from the file's aliases plus one
 * raw alias replaces that placeholder.
 */
using NUnit.Framework;
using System;

namespace PipelineLib.UnitTests
{
    [TestFixture]
    public class CommandFileParserTests
    {
        [Test]
        public void Load()
        {
            CommandManager cf = new CommandManager();
            cf.Load(@"..\..\UnitTests\TestPipeline.xml");

            Pipeline p = cf.GetPipeline("SupernovaThumb");
            Assert.IsNotNull(p, "No pipeline returned.");
            Assert.AreEqual(p.ProcessSet.Length, 3);

            SingleProcess sp = p.ProcessSet[1];
            Assert.IsNotNull(sp);
            Assert.IsTrue(sp.Arguments.Contains("-camera $VIEW_NAME"));
            
            StringResolver res = cf.GetStringResolver();
            // The raw alias is a single "name=value" string, and adding it must report success.
            Assert.IsTrue( res.AddRawAlias( "$VIEW_NAME=thumbnailCamShape" ) );
            string actual = res.ResolveString(sp.Arguments);
            Assert.IsTrue(actual.Contains("-camera thumbnailCamShape"), actual);
        }
    }
}
