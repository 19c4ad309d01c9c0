using System.IO;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    public class ObjectTests
    {
        public static IObjectDef CreateNamed(string key, string english)
        {
            IObjectDef created = ObjectManager.Instance.CreateObject();
            ObjectLocalisedItem name = created.CreateLocalisedItem(key);
            name.SetLocalisedPhrase("en-GB", english);
            name.SetLocalisedPhrase("fr-FR", english + " (fr)");
            created.AddLocalisedItem(name);
            created.GetComponent("header").SetValue("name", key);
            return created;
        }

        [Test]
        public void CreatedObjectIsWrittenAndLoadedBack()
        {
            IObjectDef created = ObjectManager.Instance.CreateObject();
            created.GetComponent("header").SetValue("author", "Ann");
            created.Write();
            string folder = Path.Combine(ObjectsFolder.Objects, created.Uuid.ToString());
            foreach (string name in new[] { "object.xml", "resources.xml", "localisation.xml", "metadata.xml", "object.odc", "catalogueentry.xml" })
            {
                Assert.That(File.Exists(Path.Combine(folder, name)), name);
            }

            ObjectManager.Instance.ClearCache();
            IObjectDef loaded = ObjectManager.Instance.GetObject(created.Uuid);
            Assert.That(loaded.GetComponent("header").GetData("name"), Is.EqualTo("Untitled"));
            Assert.That(loaded.GetComponent("header").GetData("author"), Is.EqualTo("Ann"));
        }

        [Test]
        public void LocalisedNameGivesOdcDataPerLanguage()
        {
            IObjectDef created = CreateNamed("lamp_name", "Lamp");
            created.Write();

            Odc odc = ObjectManager.LoadOdc(created.Uuid);
            Assert.That(odc.GetLanguageData("en-GB").Name, Is.EqualTo("Lamp"));
            Assert.That(odc.GetLanguageData("fr-FR").Name, Is.EqualTo("Lamp (fr)"));
        }

        [Test]
        public void CloneKeepsComponentsUnderANewUuid()
        {
            IObjectDef original = CreateNamed("sofa_name", "Sofa");
            original.AddComponent(original.CreateComponent("furniture"));
            original.Write();

            IObjectDef clone = ObjectManager.Instance.Clone(original);
            clone.Write();

            Assert.That(clone.Uuid, Is.Not.EqualTo(original.Uuid));
            ObjectManager.Instance.ClearCache();
            IObjectDef loaded = ObjectManager.Instance.GetObject(clone.Uuid);
            Assert.That(loaded.GetComponent("furniture"), Is.Not.Null);
            Assert.That(loaded.GetLocalisedItem("sofa_name").GetLocalisedPhrase("en-GB"), Is.EqualTo("Sofa"));
        }

        [Test]
        public void DeletedObjectIsGone()
        {
            IObjectDef created = ObjectManager.Instance.CreateObject();
            created.Write();

            ObjectManager.Instance.DeleteObject(created.Uuid);

            Assert.That(ObjectManager.Instance.DoesObjectExist(created.Uuid), Is.False);
            Assert.That(Directory.Exists(Path.Combine(ObjectsFolder.Objects, created.Uuid.ToString())), Is.False);
        }

        [Test]
        public void ComponentsComeFromSchemaAnnotations()
        {
            Assert.That(ObjectManager.Instance.AvailableComponents, Does.Contain("header").And.Contain("furniture"));
            Assert.That(ObjectManager.Instance.GetComponentDefinition("furniture").DisplayName, Is.EqualTo("Furniture"));

            IObjectDef created = ObjectManager.Instance.CreateObject();
            Assert.That(created.CanRemoveComponent(created.GetComponent("header")), Is.False);
            created.AddComponent(created.CreateComponent("furniture"));
            Assert.That(created.CanRemoveComponent(created.GetComponent("furniture")), Is.True);
            Assert.Throws<ObjEdMultipleComponentException>(() => created.AddComponent(created.CreateComponent("furniture")));
        }

        [Test]
        public void ResourceTypesFollowTheExtensionDictionary()
        {
            Assert.That(ObjectManager.GetResourceTypeForFile("chair.mdl"), Is.EqualTo("model"));
            Assert.That(ObjectManager.GetResourceTypeForFile("notes.txt"), Is.EqualTo("file"));
        }
    }
}
