/*
 * Tests the active-collision checkbox of FacadeChooserDialog on a saved chair object with a
 * furniture component. Each dialog is attached to the chair and, for one test, a scene. After
 * ticking or unticking, the chair is written and its cache cleared, and the test checks object.xml
 * and resources.xml on disk. Each later Attach starts from that saved state.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Home.Dcc.Object;
using Home.Object;
using Home.Object.Controls.FacadeTable;
using NUnit.Framework;

namespace Home.Tests.ObjectControls
{
    public class FurnitureFacadeTests
    {
        /// <summary>
        /// Finds the checkbox by name anywhere under the dialog. Single requires exactly one match.
        /// </summary>
        private static CheckBox ActiveCollision(Control parent)
        {
            return (CheckBox)parent.Controls.Find("activeCollisionCheckBox", true).Single();
        }

        /// <summary>A new, saved object with a furniture component, after the tools files the facades read.</summary>
        private static IObjectDef NewChair()
        {
            // The tools files are written before the chair is created. Localisation.xml lists a
            // single region, English.
            string tools = Path.Combine(ObjectsFolder.Top, "Tools");
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../050_HomeDccObjectIds/config/HomeIds.xml"),
                Path.Combine(tools, "config/HomeIds.xml"), true);
            Directory.CreateDirectory(Path.Combine(tools, "Config"));
            File.WriteAllText(Path.Combine(tools, "Config/Localisation.xml"), "<Localisation><Regions><Region name=\"English\" /></Regions></Localisation>");
            IObjectDef chair = ObjectManager.Instance.CreateObject();
            SafeObjectAccess.ForceGetComponent(chair, "furniture");
            chair.Write();
            return chair;
        }

        [Test, Apartment(System.Threading.ApartmentState.STA)]
        public void UseActiveCollisionSetsTheSafeVolumeAndReadsItBackUntilUnticked()
        {
            // An empty active.hkx under Build/art/chair sits beside the scene's art/chair folder.
            // It is the file resources.xml names once collision is ticked.
            Directory.CreateDirectory(Path.Combine(ObjectsFolder.Root, "Build/art/chair"));
            File.WriteAllText(Path.Combine(ObjectsFolder.Root, "Build/art/chair/active.hkx"), "");
            SceneInfo scene = new SceneInfo(Path.Combine(ObjectsFolder.Root, "art/chair/chair.max"), "FurnitureFacadeTests");
            IObjectDef chair = NewChair();
            string folder = Path.Combine(ObjectsFolder.Objects, chair.Uuid.ToString());

            // The first pass ticks a box that starts unticked. The second starts from the ticked
            // state the first saved, and unticks it.
            foreach (bool tick in new[] { true, false })
            {
                using (FacadeChooserDialog dialog = new FacadeChooserDialog())
                {
                    dialog.Attach(chair.Uuid, scene);
                    Assert.That(ActiveCollision(dialog).Checked, Is.EqualTo(!tick));
                    Assert.That(ActiveCollision(dialog).Enabled);
                    ActiveCollision(dialog).Checked = tick;
                    Assert.That(ActiveCollision(dialog).Checked, Is.EqualTo(tick));
                }
                // Writing and clearing the cache puts the dialog's change on disk and makes the
                // next Attach read it from there.
                ObjectManager.Instance.GetObject(chair.Uuid).Write();
                ObjectManager.Instance.ClearCache(chair.Uuid);
                // Ticking stores "safe_volume" in the safe_volume value. Unticking leaves an empty
                // element.
                StringAssert.Contains(tick ? "<safe_volume type=\"string\">safe_volume</safe_volume>" : "<safe_volume type=\"string\" />",
                    File.ReadAllText(Path.Combine(folder, "object.xml")));
                // The collision entry for art/chair/active.hkx is in resources.xml only while the
                // box is ticked.
                Assert.That(File.ReadAllText(Path.Combine(folder, "resources.xml")).Contains(
                    "<collision name=\"safe_volume\" file=\"art/chair/active.hkx\""), Is.EqualTo(tick));
            }
            using (FacadeChooserDialog dialog = new FacadeChooserDialog())
            {
                dialog.Attach(chair.Uuid, scene);
                // A third dialog shows the unticked state saved by the second pass.
                Assert.That(ActiveCollision(dialog).Checked, Is.False);
            }
        }

        [Test, Apartment(System.Threading.ApartmentState.STA)]
        public void AttachWithoutASceneLeavesUseActiveCollisionDisabled()
        {
            IObjectDef chair = NewChair();

            using (FacadeChooserDialog dialog = new FacadeChooserDialog())
            {
                // Without a scene, the checkbox is disabled.
                dialog.Attach(chair.Uuid, null);
                Assert.That(ActiveCollision(dialog).Enabled, Is.False);
            }
        }
    }
}
