/*
 * Tests LamsConverter on the fixture data/lams_export.xml. Each test loads it, converts it into
 * out.xml with a section filter and a grouping flag, and reads the result back with XPath. Every
 * test runs in its own temp folder, set as the current directory, so the relative out.xml lands
 * there.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Home.Internal.Lams;
using NUnit.Framework;

namespace HomeInternalLams.Tests
{
    public class LamsConverterTests
    {
        /// <summary>
        /// This folder is created per test and made the current directory, then removed in
        /// teardown.
        /// </summary>
        private string m_folder;

        [SetUp]
        public void MakeFolder()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "lams-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            Directory.SetCurrentDirectory(m_folder);
        }

        [TearDown]
        public void RemoveFolder()
        {
            // The current directory is moved out of the folder before deleting it, so the folder
            // is not in use while it is deleted.
            Directory.SetCurrentDirectory(TestContext.CurrentContext.TestDirectory);
            Directory.Delete(m_folder, true);
        }

        private static XmlDocument Convert(string section, bool groups)
        {
            LamsConverter converter = new LamsConverter();
            // The same converter instance loads the fixture and converts, writing out.xml relative
            // to the current directory.
            converter.Load(Path.Combine(TestContext.CurrentContext.TestDirectory, "data/lams_export.xml"));
            converter.Convert("out.xml", section, groups);
            XmlDocument doc = new XmlDocument();
            doc.Load("out.xml");
            return doc;
        }

        private static string[] References(XmlDocument doc)
        {
            // Collects the REF-language text of every PHRASE anywhere in the output, in document
            // order.
            return doc.SelectNodes("//PHRASE/LANG[@ID='REF']").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Test]
        public void FlatListHasEveryPhraseWithItsLanguages()
        {
            // An empty section string keeps every section; the fixture's four phrases come out in
            // this order.
            XmlDocument doc = Convert("", false);

            Assert.That(References(doc), Is.EqualTo(new[] { "chair_name", "chair_desc", "menu_quit", "tip_1" }));
            XmlNode chair = doc.SelectSingleNode("/LOCALISATION/PHRASE[1]");
            Assert.That(chair.SelectSingleNode("LANG[@ID='en-GB']").InnerText, Is.EqualTo("Chair"));
            Assert.That(chair.SelectSingleNode("LANG[@ID='fr-FR']").InnerText, Is.EqualTo("Chaise"));
        }

        [Test]
        public void SectionsAreChosenByNameOrLeftOutWithBang()
        {
            // Sections are a comma-separated list. A bare name selects that section and a leading
            // "!" leaves it out, so "!objects,!help" keeps only menus.
            Assert.That(References(Convert("menus,help", false)), Is.EqualTo(new[] { "menu_quit", "tip_1" }));
            Assert.That(References(Convert("!objects,!help", false)), Is.EqualTo(new[] { "menu_quit" }));
        }

        [Test]
        public void GroupsBecomeObjectsKeyedByUuid()
        {
            XmlDocument doc = Convert("objects", true);

            // With grouping on, a group's phrases go under an OBJECT element whose uuid attribute
            // is the group name.
            XmlNode obj = doc.SelectSingleNode("/LOCALISATION/OBJECT[@uuid='0123ABCD-EF012345-67890123-456789AB']");
            Assert.That(obj.SelectNodes("PHRASE").Count, Is.EqualTo(2));
            Assert.That(obj.SelectSingleNode("PHRASE[LANG[@ID='REF']='chair_name']/LANG[@ID='fr-FR']").InnerText, Is.EqualTo("Chaise"));
        }

        [Test]
        public void GroupNameThatIsNoUuidStopsTheConversion()
        {
            // The menus group's name is not a uuid, so grouping it throws FormatException and no
            // output is read.
            Assert.Throws<FormatException>(() => Convert("menus", true));
        }
    }
}
