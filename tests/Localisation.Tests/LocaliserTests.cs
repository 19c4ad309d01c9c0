/*
 * Checks the static Localiser against an XML file made by serialising a Localisation object with
 * XmlSerializer. The file holds an English and a French region, each with an ExportWizard tool
 * whose pages hold phrases. The one-time setup writes the file and calls Localiser.Init. Every
 * test then reads that shared static state, so they all depend on the setup's data. Lookups with
 * no region name use the region Init picked, which the first test expects to be English.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Localisation;
using NUnit.Framework;
using Loc = Localisation.Localisation;

namespace Localisation.Tests
{
    [TestFixture]
    public class LocaliserTests
    {
        /// <summary>
        /// Builds one phrase: Semantic is the lookup key and Translation is the text returned for
        /// it.
        /// </summary>
        private static Phrase P(string semantic, string translation)
        {
            return new Phrase { Semantic = semantic, Translation = translation };
        }

        [OneTimeSetUp]
        public void WriteFile()
        {
            // The file is written by serialising the classes, as a tool that makes one would.
            Page gui = new Page { Name = "Gui", Phrases = new List<Phrase> { P("Title", "Export"), P("Help", "Press & go") } };
            Page french = new Page { Name = "Gui", Phrases = new List<Phrase> { P("Title", "Exporter") } };
            Page gaps = new Page { Name = "Gaps", Phrases = new List<Phrase> { P("Title", ""), P("Help", "Press") } };
            Loc loc = new Loc
            {
                Regions = new List<Region>
                {
                    new Region { Name = "English", Tools = new List<Tool> { new Tool { Name = "ExportWizard", Dictionary = new List<Page> { gui, gaps } } } },
                    new Region { Name = "French", Tools = new List<Tool> { new Tool { Name = "ExportWizard", Dictionary = new List<Page> { french } } } }
                }
            };
            string file = Path.Combine(TestContext.CurrentContext.WorkDirectory, "localisation.xml");
            using (StreamWriter writer = new StreamWriter(file))
                new XmlSerializer(typeof(Loc)).Serialize(writer, loc);
            // Init must succeed here, because every test reads the localiser state loaded from
            // this file.
            Assert.IsTrue(Localiser.Init(file));
        }

        [Test]
        public void LookupsUseTheInitRegionOrTheGivenOne()
        {
            Assert.AreEqual("Export", Localiser.GetString("ExportWizard", "Gui", "Title"));
            Assert.AreEqual("Exporter", Localiser.GetString("French", "ExportWizard", "Gui", "Title"));
            // French has no Help phrase, so the lookup returns the not-translated marker followed
            // by the tool/page/key path.
            Assert.AreEqual("*NOT TRANSLATED* ExportWizard/Gui/Help", Localiser.GetString("French", "ExportWizard", "Gui", "Help"));
            // GetStrings lists a page's keys, so the French Gui page gives only its one Title.
            CollectionAssert.AreEqual(new[] { "Title" }, Localiser.GetStrings("French", "ExportWizard", "Gui"));
        }

        [Test]
        public void PairsListKeysWithTheirTranslations()
        {
            CollectionAssert.AreEqual(new[] { new KeyValuePair<string, string>("Title", "Export"), new KeyValuePair<string, string>("Help", "Press & go") },
                Localiser.GetStringPairs("ExportWizard", "Gui"));
            // Keys are looked up in the order given. Gone has no phrase and gets the marker, so a
            // miss keeps its index in the result.
            List<KeyValuePair<string, string>> pairs = Localiser.GetLocalisationPairs("ExportWizard", "Gui", new List<string> { "Help", "Gone" });
            Assert.AreEqual("Press & go", pairs[0].Value);
            StringAssert.StartsWith("*NOT TRANSLATED*", pairs[1].Value);
        }

        [Test]
        public void APhraseWithAnEmptyTranslationLeavesTheLaterPairsInLine()
        {
            // On the Gaps page, Title has an empty translation and is expected back as the marker.
            // Help must still be paired with its own text at index 1.
            List<KeyValuePair<string, string>> pairs = Localiser.GetStringPairs("ExportWizard", "Gaps");
            StringAssert.StartsWith("*NOT TRANSLATED*", pairs[0].Value);
            Assert.AreEqual(new KeyValuePair<string, string>("Help", "Press"), pairs[1]);
        }
    }
}
