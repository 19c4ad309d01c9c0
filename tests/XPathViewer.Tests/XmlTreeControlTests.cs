/*
 * Tests the XML tree control, which loads a file, shows its elements and attributes as tree nodes,
 * and colours the nodes an XPath selects red. XPathChanged reports the match count and an error
 * text, which is empty on success. Before the tests run, the AppConfig static config path is set
 * by reflection to a temporary copy of config.xml, so SaveConfig never writes the shipped file.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace XPathViewer.Tests
{
    public class XmlTreeControlTests
    {
        /// <summary>
        /// Each fixture instance gets its own temporary file, which receives the copy of
        /// config.xml.
        /// </summary>
        private string m_config = Path.GetTempFileName();

        [OneTimeSetUp]
        public void UseACopyOfTheConfig()
        {
            // Application.StartupPath is the test host's folder, so the config path is pointed at a copy.
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "config.xml"), m_config, true);
            // The private static field is set directly because AppConfig is given no other way to
            // change its path.
            typeof(AppConfig).GetField("ms_configFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_config);
        }

        [Test]
        public void XPathHighlightsTheSelectedNodes()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<a><b id='1'>x</b><b/><c/></a>");
            XmlTreeControl tree = new XmlTreeControl();
            int count = -1;
            string error = null;
            // The handler keeps the last count and error the control reported, so the asserts
            // below read the result of the latest SelectNodes.
            tree.XPathChanged += delegate(int c, string e) { count = c; error = e; };
            tree.LoadFile(file);
            File.Delete(file);

            tree.SelectNodes("b");
            Assert.That(count, Is.EqualTo(2));
            Assert.That(error, Is.Empty);
            // The root node stands for <a>; its children, in order, are the first b, the second b
            // and c.
            TreeNode b = tree.RootNode.Nodes[0], c = tree.RootNode.Nodes[2];
            Assert.That(b.BackColor, Is.EqualTo(Color.Red));
            Assert.That(c.BackColor, Is.Not.EqualTo(Color.Red));
            // Attributes appear as child nodes of their element, using the attribute image from
            // the config.
            Assert.That(b.Nodes[0].Text, Is.EqualTo("id"));
            Assert.That(b.Nodes[0].ImageIndex, Is.EqualTo(AppConfig.Get.GetImageIndex(System.Xml.XmlNodeType.Attribute)));

            // The unclosed bracket makes the XPath invalid, and the control reports it as a
            // non-empty error instead of throwing.
            tree.SelectNodes("b[");
            Assert.That(error, Is.Not.Empty);
        }

        [Test]
        public void XPathThatAlsoSelectsTheDocumentHighlightsTheShownNodes()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<a><b/><c/></a>");
            XmlTreeControl tree = new XmlTreeControl();
            string error = null;
            tree.XPathChanged += delegate(int c, string e) { error = e; };
            tree.LoadFile(file);
            File.Delete(file);

            // The union also selects the document node, which has no tree node of its own; the
            // expression must still succeed and highlight c, which is Nodes[1].
            tree.SelectNodes("/ | c");
            Assert.That(error, Is.Empty);
            Assert.That(tree.RootNode.Nodes[1].BackColor, Is.EqualTo(Color.Red));
        }

        [Test]
        public void SaveConfigWritesTheFileThatLoadConfigReads()
        {
            AppConfig.Get.LoadConfig();
            // The change is made on the shared AppConfig.Get instance, then saved to the temporary
            // copy.
            AppConfig.Get.NodeTypeConfigs[0].ForeColourName = "Purple";
            AppConfig.Get.SaveConfig();
            Assert.That(File.ReadAllText(m_config), Does.Contain("Purple"));
        }
    }
}
