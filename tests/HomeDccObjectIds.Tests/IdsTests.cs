/*
 * Once per fixture, builds a tools tree holding config/HomeIds.xml copied from the source tree. It
 * then checks Ids lookups of component IDs and alternate names, ear slots, face and body checks,
 * rig IDs and furniture lists. It also checks the HomeIds key/value lists used for menus and
 * controls.
 */
using System.Collections.Generic;
using System.IO;
using Home.Core;
using Home.Dcc.Object.Ids;
using NUnit.Framework;

namespace Home.Dcc.Object.Ids.Tests
{
    [TestFixture]
    public class IdsTests
    {
        [OneTimeSetUp]
        public void MakeToolsTree()
        {
            // A tools tree holding the shipped config/HomeIds.xml.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            // The path climbs from the test output folder to the 050_HomeDccObjectIds project, so
            // it depends on that folder layout.
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../050_HomeDccObjectIds/config/HomeIds.xml");
            File.Copy(shipped, Path.Combine(root, "config/HomeIds.xml"));
            Home.Core.FileUtils.Primer.Initialise(root);
        }

        [Test]
        public void ComponentsAreFoundByIdOrAltIgnoringCase()
        {
            // TORS finds Torso, so ID lookups ignore case.
            Assert.AreEqual("Torso", Ids.GetComponentAltFromId("TORS"));
            Assert.AreEqual("JewelBothEars", Ids.GetComponentIdFromAlt("earrings"));
            CollectionAssert.AreEqual(new[] { "JewelLeftEar", "JewelRightEar" }, Ids.GetComponentSlots("jewelbothears"));
            // A string with quotes that matches nothing gives null and no error.
            Assert.IsNull(Ids.GetComponentAltFromId("it's \"odd\""));
            Assert.IsTrue(Ids.IsFaceComponentId("hair"));
            Assert.IsFalse(Ids.IsBodyComponentId("hair"));
            // The component ID list begins with the body components, and Hair comes right after
            // them.
            Assert.AreEqual("Hair", Ids.GetComponentIds()[Ids.GetBodyComponentIds().Count]);
            // The rig check also ignores case.
            Assert.IsTrue(Ids.IsRigId(Ids.GetRigIds()[0].ToUpper()));
            Assert.Contains("Seating", Ids.GetFurnitureCategoryIds());
            Assert.Contains("Television", Ids.GetFurnitureApplianceIds());
        }

        [Test]
        public void ControlListsPairIdsWithNames()
        {
            // The second rig entry pairs its ID with the name Female.
            Assert.AreEqual(new KeyValuePair<string, string>("00000000-00000000-00000010-00000001", "Female"), HomeIds.GetRigKvpList()[1]);
            List<KeyValuePair<string, string>> menu = HomeIds.GetClothingMenuItemKvpList();
            // The clothing menu has one entry per component ID; the first pairs Tors with Torso.
            Assert.AreEqual(Ids.GetComponentIds().Count, menu.Count);
            Assert.AreEqual(new KeyValuePair<string, string>("Tors", "Torso"), menu[0]);
        }
    }
}
