/*
 * Drives ComponentsForm, opened on a shirt model inside a copy of a build tree, through a
 * recording host that captures the commands the form sends. Each test gets a fresh copy of
 * data/build in a random temp folder, so saving in one test cannot affect the next, and the copy
 * is deleted afterwards. Tests click toolbar buttons by name, then check the host's recorded calls
 * or the components XML the form writes into the copied build.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DccComms;
using NUnit.Framework;

namespace ModelComponentEditor.Tests
{
    /// <summary>
    /// STA is required because the tests create and click Windows Forms controls.
    /// </summary>
    [TestFixture, Apartment(ApartmentState.STA)]
    public class ComponentsFormTests
    {
        /// <summary>
        /// Made once, under the same name that Open passes to the form; its Calls list is shared by
        /// every test.
        /// </summary>
        static TestHosts.RecordingHost Host;
        string build;

        [OneTimeSetUp]
        public void PublishHost() { Host = new TestHosts.RecordingHost("ComponentsFormTests", (f, a) => System.IntPtr.Zero); }

        [SetUp]
        public void CopyBuild()
        {
            build = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string source = Path.Combine(TestContext.CurrentContext.TestDirectory, "data", "build");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Substring keeps the part of the path below source, leading separator included,
                // so each file lands at the same relative place under build.
                string target = build + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        [TearDown]
        public void DeleteBuild() { Directory.Delete(build, true); }

        ComponentsForm Open()
        {
            return new ComponentsForm(build, "characters_v2/male/male01/tops/shirt.mdl",
                Path.Combine(TestContext.CurrentContext.TestDirectory, "data", "shirt_materials.xml"), "ComponentsFormTests");
        }

        [Test]
        public void OpeningPushesTheSelectedComponentsTexturesToTheHost()
        {
            // Calls is shared across tests, so it is cleared before opening to check only what
            // this form sends.
            Host.Calls.Clear();
            using (Open())
            {
                CollectionAssert.Contains(Host.Calls, "HomeMaterialChange skin,skinSG,Characters_V2/Male/Male01/Shared textures/Male01_Skin_body_asian_C.dds,"
                    + "Characters_V2/Male/Male01/Shared textures/Male01_Skin_Body_N.dds,Characters_V2/Male/Male01/Shared textures/Male01_Skin_Body_S.dds");
                CollectionAssert.Contains(Host.Calls, "HomeMaterialChange cloth,shirtSG,characters_v2/male/male01/tops/textures/shirt_c.dds,"
                    + "characters_v2/male/male01/tops/textures/shirt_n.dds,characters_v2/male/male01/tops/textures/shirt_s.dds");
            }
        }

        [Test]
        public void DeleteWithNoComponentLeftDoesNothing()
        {
            using (ComponentsForm form = Open())
            {
                ToolStrip bar = (ToolStrip)form.Controls.Find("toolStrip", true)[0];
                // After the first click the test expects no component left, and the second click
                // must not throw.
                bar.Items["deleteButton"].PerformClick();
                Assert.DoesNotThrow(() => bar.Items["deleteButton"].PerformClick());
            }
        }

        [Test]
        public void AnAddedComponentIsSavedWithTheSkinDefaultsOnApply()
        {
            using (ComponentsForm form = Open())
            {
                ToolStrip bar = (ToolStrip)form.Controls.Find("toolStrip", true)[0];
                bar.Items["addButton"].PerformClick();
                // Apply writes the components file, and the form is disposed before the file is
                // read below.
                bar.Items["applyButton"].PerformClick();
            }
            XmlDocument saved = new XmlDocument();
            saved.Load(Path.Combine(build, "data", "avatars", "HumanMale", "HumanMale_Components.xml"));
            XmlNodeList shirts = saved.SelectNodes("//COMPONENT[MODEL/@file='shirt.mdl']");
            // Two shirt components are expected: the one already in the copied data and, last, the
            // one just added.
            Assert.AreEqual(2, shirts.Count);
            XmlNode added = shirts[1];
            Assert.AreEqual("characters_v2/male/male01/tops", added.SelectSingleNode("@path").Value);
            // The new component's skin material is expected to get defaults: the Caucasian map set
            // with these colour and normal maps.
            Assert.AreEqual("Caucasian", added.SelectSingleNode("MODEL/MATERIAL[@type='skin']/MAPS/@name").Value);
            Assert.AreEqual("MaleSkinBodyColour", added.SelectSingleNode("MODEL/MATERIAL[@type='skin']/MAPS/MAP[@type='colourMap']").InnerText);
            Assert.AreEqual("male01_skin_body_N.dds", added.SelectSingleNode("MODEL/MATERIAL[@type='skin']/MAPS/MAP[@type='normalMap']").InnerText);
        }
    }
}
