/*
 * Checks SceneUpdater on scene files written into a new random temporary folder for each test,
 * which is deleted afterwards. Write wraps game objects in a minimal game document whose namespace
 * is used both as the default and for the gap prefix.
 */
using System.IO;
using System.Xml;
using NUnit.Framework;

namespace SceneUpdaterLib.Tests
{
    public class SceneUpdaterTests
    {
        /// <summary>
        /// Versioned namespaces add the version with underscores, so 0.5.1 becomes a 0_5_1 suffix.
        /// </summary>
        private const string Ns = "http://home.soltaza.net/schema/sceneeditor/";
        private string m_dir;

        [SetUp]
        public void MakeDir()
        {
            m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(m_dir);
        }

        [TearDown]
        public void RemoveDir()
        {
            Directory.Delete(m_dir, true);
        }

        private string Write(string name, string ns, string objects)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, "<gap:game xmlns=\"" + ns + "\" xmlns:gap=\"" + ns + "\"><gap:gameObjectFolder>" + objects + "</gap:gameObjectFolder></gap:game>");
            return path;
        }

        [Test]
        public void UpgradesThroughEveryStepAndMergesTheExtras()
        {
            // The bare namespace gap is read as version 0.1.0, as the last assertion shows.
            string input = Write("level.scene", "gap", "<gap:gameObject name=\"Tree\" screenId=\"3\"/><gap:gameObject name=\"Rock\"/>");
            // The _extras file beside level.scene has an entry named Tree:DataRef whose colour
            // ends up on Tree, next to Tree's own screenId.
            Write("level_extras.scene", Ns + "0_5_1", "<gap:gameObject name=\"Tree:DataRef\" colour=\"red\"/>");
            string output = Path.Combine(m_dir, "new.scene");

            SceneUpdater updater = new SceneUpdater(input, output);
            updater.Convert();

            // With no version asked, the output reaches 0.8.1.
            Assert.AreEqual("0.8.1", updater.GetFileVersion(output));
            XmlDocument doc = new XmlDocument();
            doc.Load(output);
            XmlNamespaceManager nsm = new XmlNamespaceManager(doc.NameTable);
            nsm.AddNamespace("s", Ns + "0_8_1");
            XmlElement tree = (XmlElement)doc.SelectSingleNode("/s:game/s:gameObjectFolder/s:gameObject[@name='Tree']", nsm);
            Assert.AreEqual("red", tree.GetAttribute("colour"));
            Assert.AreEqual("3", tree.GetAttribute("screenId"));
            Assert.IsNotNull(doc.SelectSingleNode("//s:gameObject[@name='Rock']", nsm));
            // The input file is left at its original version.
            Assert.AreEqual("0.1.0", updater.GetFileVersion(input));
        }

        [Test]
        public void StopsAtTheAskedVersionInPlace()
        {
            string input = Write("level.scene", Ns + "0_5_0", "");
            // An output of " Input ", with spaces and a capital, still converts in place, as the
            // version check on the input file shows. The conversion stops at the asked 0.8.0.
            new SceneUpdater(input, " Input ").Convert("0.8.0");
            Assert.AreEqual("0.8.0", new SceneUpdater(input, input).GetFileVersion(input));
        }

        [Test]
        public void ReadsTheVersionFromTheNamespace()
        {
            SceneUpdater updater = new SceneUpdater("a.scene", "b.scene");
            Assert.AreEqual("0.1.0", updater.GetVersionFromNamespace("gap"));
            Assert.AreEqual("0.5.1", updater.GetVersionFromNamespace(Ns + "0_5_1"));
            // A namespace that does not match the scene namespace gives null.
            Assert.IsNull(updater.GetVersionFromNamespace("http://example.com/other"));
        }
    }
}
