/*
 * Tests the compression-preset tool both as a separate program run under mono and through its
 * normalizing helpers. Preset lists twelve body parts as name, value and bool, separated by
 * semicolons. It mixes letter case and has one stray space, so it only passes validation once
 * normalized. The program tests write into the shared work directory and read the output XML back
 * with a namespace-aware XPath.
 */
using System.IO;
using System.Xml;
using Home.Dcc.Animation;
using NUnit.Framework;

namespace AnimCompressionPreset.Tests
{
    [TestFixture]
    public class AnimCompressionPresetTests
    {
        private const string Preset = "HeadNeck,2,True; LeftArm,3,False;LeftHand,1,True;LeftFingers,0,False;LeftLeg,4,True;" +
            "RightArm,3,False;RightHand,1,True;RightFingers,0,False;RightLeg,4,True;Hips,5,True;Spine,6.5,False;Pelvis,7,True";

        /// <summary>
        /// Goes five folders up from the test output folder to reach the template kept beside the
        /// tool's source.
        /// </summary>
        private static string Template
        {
            get { return Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../025_AnimCompressionPreset/template/compressionPreset.xml"); }
        }

        [Test]
        public void PresetIsWrittenIntoTheTemplate()
        {
            string output = Path.Combine(TestContext.CurrentContext.WorkDirectory, "preset.xml");
            // Deleting first means a file left by an earlier run cannot satisfy the checks below.
            File.Delete(output);
            Run.Mono("AnimCompressionPreset.exe", TestContext.CurrentContext.WorkDirectory, "-i", Template, "-o", output, "-p", Preset);

            XmlDocument doc = new XmlDocument();
            doc.Load(output);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // The document's default namespace is bound to the prefix cp because XPath 1.0 cannot
            // match unprefixed names in a default namespace.
            ns.AddNamespace("cp", doc.DocumentElement.NamespaceURI);
            XmlElement spine = (XmlElement)doc.SelectSingleNode("//cp:toleranceSet[@name='SpineCompression']/*", ns);
            // Spine's value 6.5 is written as 6.5 / 1000 = 0.0065.
            Assert.AreEqual("0.0065", spine.GetAttribute("absolute"));
            Assert.AreEqual("False", spine.GetAttribute("bitpack"));
            XmlElement head = (XmlElement)doc.SelectSingleNode("//cp:toleranceSet[@name='HeadNeckCompression']/*", ns);
            Assert.AreEqual("True", head.GetAttribute("bitpack"));
        }

        [Test]
        public void AnIncompletePresetWritesNothing()
        {
            string output = Path.Combine(TestContext.CurrentContext.WorkDirectory, "none.xml");
            // A preset with only one entry is incomplete: the program prints a message containing
            // "not correct" and writes no file.
            string printed = Run.Mono("AnimCompressionPreset.exe", TestContext.CurrentContext.WorkDirectory, "-i", Template, "-o", output, "-p", "HeadNeck,2,True");
            StringAssert.Contains("not correct", printed);
            Assert.IsFalse(File.Exists(output));
        }

        [Test]
        public void PresetsAreCheckedAndNormalized()
        {
            // RemoveCapsAndSpaces lowercases the text and drops spaces; the raw Preset fails
            // IsPresetValid, so validation expects this normalized form.
            string normal = CompressionPresetNormalizing.RemoveCapsAndSpaces(Preset);
            Assert.IsTrue(CompressionPresetNormalizing.IsPresetValid(normal));
            // A value that is not a number makes the whole preset invalid.
            Assert.IsFalse(CompressionPresetNormalizing.IsPresetValid(normal.Replace("pelvis,7", "pelvis,x")));
            Assert.IsFalse(CompressionPresetNormalizing.IsPresetValid(Preset));

            // Parts missing from the input are filled in, starting with "headneck,0,False"; spine
            // keeps its 6, and "true" becomes "True".
            string filled = CompressionPresetNormalizing.GetNormalizedPreset("Spine,6,true");
            StringAssert.StartsWith("headneck,0,False;", filled);
            StringAssert.Contains(";spine,6,True;", filled);
            Assert.IsTrue(CompressionPresetNormalizing.IsPresetValid(CompressionPresetNormalizing.RemoveCapsAndSpaces(filled)));
        }
    }
}
