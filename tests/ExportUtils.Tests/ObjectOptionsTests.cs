/*
 * Tests the options that ObjectOptionsBase.GetObjectOptions("Prop") returns, which is a
 * FurnitureObjectOptions. The tests cover an XML load/save round trip, setters that refuse values,
 * inferring the category from a source path, and matching an existing object by its first
 * resource. The localiser is initialised once from data/localisation.xml before any test in the
 * fixture runs.
 */
using System.Collections.Generic;
using System.IO;
using ExportUtils;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    public class ObjectOptionsTests
    {
        private static string Data(string name)
        {
            return Path.Combine(TestContext.CurrentContext.TestDirectory, "data", name);
        }

        [OneTimeSetUp]
        public void Localise()
        {
            Localisation.Localiser.Init(Data("localisation.xml"));
        }

        [Test]
        public void FurnitureOptionsAreLoadedAndSavedAsXml()
        {
            // LoadObjectFromFile is called on a fresh options instance and returns the loaded
            // options, here of the furniture type with Category "Chair".
            ObjectOptionsBase options = ObjectOptionsBase.GetObjectOptions("Prop").LoadObjectFromFile(Data("chair_options.xml"));
            Assert.That(options, Is.TypeOf<FurnitureObjectOptions>());
            Assert.That(((FurnitureObjectOptions)options).Category, Is.EqualTo("Chair"));

            // The en-GB thumbnails are three file names. The round trip must keep all three in the
            // same order, alongside the Name read from the data file.
            options.Thumbnails["en-GB"] = new[] { "small.png", "large.png", "maker.png" };
            string copy = Path.Combine(ObjectsFolder.Top, "options_copy.xml");
            options.WriteObjectToFile(copy);
            ObjectOptionsBase loaded = options.LoadObjectFromFile(copy);
            Assert.That(loaded.Name, Is.EqualTo("Armchair"));
            Assert.That(loaded.Thumbnails["en-GB"], Is.EqualTo(new[] { "small.png", "large.png", "maker.png" }));
        }

        [Test]
        public void SettersKeepTheOldValueForOneTheyRefuse()
        {
            // A fresh instance has Category "Chair" and Version "1.0". Setting "Sofa" and "one"
            // throws nothing and leaves those values unchanged.
            FurnitureObjectOptions options = (FurnitureObjectOptions)ObjectOptionsBase.GetObjectOptions("Prop");
            options.Category = "Sofa";
            options.Version = "one";
            Assert.That(options.Category, Is.EqualTo("Chair"));
            Assert.That(options.Version, Is.EqualTo("1.0"));

            // InferComponentDefaults derives Category from the environment: SourceRel
            // "furniture/lamps/" yields "Lamp", even though the setter refused "Sofa" above.
            options.InferComponentDefaults(new ExportEnvironment { SourceRel = "furniture/lamps/", SourceFile = "desk_lamp" });
            Assert.That(options.Category, Is.EqualTo("Lamp"));
        }

        [Test]
        public void ObjectIsMatchedByItsFirstResource()
        {
            IObjectDef table = ObjectManager.Instance.CreateObject();
            table.AddLocalResource(new ObjectLocalResource("model", "model", "furniture/tables/round.mdl", false));
            table.Write();
            ObjectOptionsBase options = ObjectOptionsBase.GetObjectOptions("Prop");

            // A match on the first resource path sets Uuid to the written table's Uuid. A path
            // that matches nothing sets NEW_OBJECT_ID, even right after a successful match.
            options.UpdateUuidByResources(new List<string> { "furniture/tables/round.mdl" }, ObjectsFolder.Root, ObjectManager.Instance);
            Assert.That(options.Uuid, Is.EqualTo(table.Uuid.ToString()));

            options.UpdateUuidByResources(new List<string> { "furniture/tables/square.mdl" }, ObjectsFolder.Root, ObjectManager.Instance);
            Assert.That(options.Uuid, Is.EqualTo(ObjectOptionsBase.NEW_OBJECT_ID));
        }
    }
}
