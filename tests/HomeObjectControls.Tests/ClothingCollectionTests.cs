/*
 * Builds a clothing collection holding two saved items in the object repository and opens
 * ClothingCollectionDialog on it. The test counts item and slot views in the dialog's control tree
 * and checks that opening the dialog added the collection to the Test inventory file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Home.Object;
using Home.Object.Controls.Dialogs;
using Home.Object.Controls.Facade;
using NUnit.Framework;

namespace Home.Tests.ObjectControls
{
    public class ClothingCollectionTests
    {
        /// <summary>
        /// A rig uuid written into the rigs metadata of both the items and the collection.
        /// </summary>
        private const string kMale = "00000000-00000000-00000010-00000000";

        /// <summary>
        /// Walks the whole control tree depth first, yielding every control of type T, nested ones
        /// included.
        /// </summary>
        private static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// Creates an object with a localised name, a clothing component of the given type and the
        /// rig, writes it, and returns its uuid for AddClothingItemBag.
        /// </summary>
        private static Uuid Item(string name, string type)
        {
            IObjectDef item = ObjectManager.Instance.CreateObject();
            SafeObjectAccess.SafeSetLocalisedNameString(item, name);
            SafeObjectAccess.ForceGetComponent(item, "clothing").SetValue("type", type);
            item.Metadata.SetData("rigs", kMale);
            item.Write();
            return item.Uuid;
        }

        [Test, Apartment(System.Threading.ApartmentState.STA)]
        public void DialogShowsEachItemAndItsSlotsAndJoinsTheTestInventory()
        {
            // The HomeIds.xml copy is taken from a path relative to the test directory and
            // overwrites any earlier copy in Tools/config.
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../050_HomeDccObjectIds/config/HomeIds.xml"),
                Path.Combine(ObjectsFolder.Top, "Tools/config/HomeIds.xml"), true);
            IObjectDef collection = ObjectManager.Instance.CreateObject();
            collection.Metadata.SetData("rigs", kMale);
            collection.Metadata.SetData("clothing", "Outfits");
            SafeObjectAccess.AddClothingItemBag(collection, Item("Suit", "Outfits"));
            SafeObjectAccess.AddClothingItemBag(collection, Item("Gloves", "Hands"));
            collection.Write();

            using (ClothingCollectionDialog dialog = new ClothingCollectionDialog())
            {
                dialog.Init(collection.Uuid);
                Assert.That(All<ClothingItemView>(dialog).Count(), Is.EqualTo(2));
                // The "Outfits" item fills the slot with id "Tors", shown under its name Suit.
                ClothingSlotView torso = All<ClothingSlotView>(dialog).Single(v => v.SlotId == "Tors");
                Assert.That(torso.ItemName, Is.EqualTo("Suit"));
                // The Hat slot view is disabled.
                Assert.That(All<ClothingSlotView>(dialog).Single(v => v.SlotId == "Hat").Enabled, Is.False);
            }
            // The assert sits outside the using block, after the dialog is disposed, and reads
            // Test.xml from the Build inventory folder.
            string inventory = Path.Combine(ObjectsFolder.Root, "Build/OfflineContent/Inventory/Test.xml");
            StringAssert.Contains(collection.Uuid.ToString(), File.ReadAllText(inventory));
        }
    }
}
