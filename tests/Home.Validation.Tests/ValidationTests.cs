/*
 * Tests the object validators, run directly or through PluginFramework, on objects written into
 * the shared objects folder. A one-time setup copies the shipped HomeIds.xml into the fixture's
 * tools config, overwriting any earlier copy. Named makes a named object, and Clothing writes a
 * clothing item of a given type and rig. The collection test builds a collection from such items
 * to check slot counts, rig matches and the errors and warnings reported.
 */
using System.Collections.Generic;
using System.IO;
using Home.Object;
using Home.Plugin;
using Home.Validation.Object;
using NUnit.Framework;

namespace Home.Tests.Validation
{
    public class ValidationTests
    {
        private const string kMale = "00000000-00000000-00000010-00000000";

        [OneTimeSetUp]
        public void ShipHomeIds()
        {
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../050_HomeDccObjectIds/config/HomeIds.xml");
            File.Copy(shipped, Path.Combine(ObjectsFolder.Top, "Tools/config/HomeIds.xml"), true);
        }

        private static IObjectDef Named(string name)
        {
            IObjectDef objectDef = ObjectManager.Instance.CreateObject();
            SafeObjectAccess.SafeSetLocalisedNameString(objectDef, name);
            return objectDef;
        }

        private static Uuid Clothing(string type, string rig)
        {
            IObjectDef item = Named(type);
            SafeObjectAccess.ForceGetComponent(item, "clothing").SetValue("type", type);
            // The item's rig goes into metadata, where it is compared with the rigs value of a
            // collection.
            item.Metadata.SetData("rigs", rig);
            item.Write();
            return item.Uuid;
        }

        [Test]
        public void FrameworkRunsTheChosenChecksOverAnObjectFolder()
        {
            IObjectDef chair = Named("Chair");
            chair.AddLocalResource(chair.CreateLocalResource("model", "furniture/chair.mdl"));
            string folder = Path.Combine(ObjectsFolder.Objects, chair.Uuid.ToString());
            Directory.CreateDirectory(folder);
            // Empty thumbnail files exist on disk and the run reports only the chair model as an
            // error, since no model file is ever created.
            foreach (string size in new[] { "small", "large" })
                File.WriteAllText(Path.Combine(folder, size + ".png"), "");
            chair.Odc.GetLanguageData("en-GB").SmallImage = Path.Combine(folder, "small.png");    // kept lowered
            chair.Odc.GetLanguageData("en-GB").LargeImage = Path.Combine(folder, "large.png");
            chair.Write();
            IPlugin validator = new ObjectValidator();
            PluginConfiguration configuration = new PluginConfiguration();
            configuration.Add(validator, new List<object> { ObjectValidator.ComponentKey.Header, ObjectValidator.ComponentKey.Resources, ObjectValidator.ComponentKey.Thumbnails }, ObjectsFolder.Root);
            PluginFramework framework = new PluginFramework(folder, configuration);

            PluginResult result = framework.ProcessPlugins().Results[0];

            Assert.That(result.Errors, Has.Count.EqualTo(1));
            StringAssert.Contains("furniture/chair.mdl", result.Errors[0].Message);
            Assert.That(result.Warnings, Has.Count.EqualTo(1), "the name is English only");
            // Pointed at the objects folder itself rather than at one object's folder, the run
            // gives a single fatal result.
            framework.InputPath = ObjectsFolder.Objects;
            Assert.That(framework.ProcessPlugins().Results[0].Fatals, Has.Count.EqualTo(1));
        }

        [Test]
        public void CollectionRulesCountSlotsAndFlagRigsMenusAndLinks()
        {
            // kMale is used as a rig value as it stands; the Hat gets a different rig, so it
            // doesn't match the collection's rigs and fails ValidateClothingItem.
            Uuid outfit = Clothing("Outfits", kMale), hands = Clothing("Hands", kMale);
            Uuid female = Clothing("Hat", "00000000-00000000-00000010-00000001");
            IObjectDef collection = Named("Collection");
            collection.Metadata.SetData("rigs", kMale);
            collection.Metadata.SetData("clothing", "Outfits Glasses");
            foreach (Uuid item in new[] { outfit, hands, female })
                SafeObjectAccess.AddClothingItemBag(collection, item);
            collection.Write();

            ClothingCollectionValidator validator = new ClothingCollectionValidator();
            validator.Init(collection, null);
            // The asserts show that Inclusive counts items touching the named slots and Exclusive
            // counts items lying only within them. Outfits touches Tors, so Tors counts 1
            // inclusive but 0 exclusive. With Tors Legs Hands, both Outfits and Hands fit, giving
            // 2.
            Assert.That(validator.GetNumItemsInSlots("Tors", ClothingCollectionValidator.SlotSpec.Inclusive), Is.EqualTo(1));
            Assert.That(validator.GetNumItemsInSlots("Tors", ClothingCollectionValidator.SlotSpec.Exclusive), Is.EqualTo(0));
            Assert.That(validator.GetNumItemsInSlots("Tors Legs Hands", ClothingCollectionValidator.SlotSpec.Exclusive), Is.EqualTo(2));
            Assert.That(validator.GetAvatarSlots(), Is.EquivalentTo(new[] { "Tors", "Legs", "Hands", "Hat" }));

            List<string> messages;
            Assert.That(validator.ValidateClothingItem(hands, out messages), Is.True);
            Assert.That(validator.ValidateClothingItem(female, out messages), Is.False);
            // Two messages result, and the first names Glasses, which the collection's clothing
            // list asks for but no item supplies.
            List<string> all = validator.Validate(collection, true);
            Assert.That(all, Has.Count.EqualTo(2), string.Join("\n", all));
            StringAssert.Contains("'Glasses'", all[0]);

            // Giving the first bag an item_group makes ObjectValidator's ClothingCollection check
            // report a third error, which names the group.
            SafeObjectAccess.SafeSetBagString(SafeObjectAccess.GetClothingItemBags(collection)[0], "item_group", "suit");
            collection.Write();
            PluginResult result = new ObjectValidator().Run(Path.Combine(ObjectsFolder.Objects, collection.Uuid.ToString()), ObjectsFolder.Root,
                new List<object> { ObjectValidator.ComponentKey.ClothingCollection });
            Assert.That(result.Errors, Has.Count.EqualTo(3));
            StringAssert.Contains("'suit'", result.Errors[2].Message);
        }
    }
}
