/*
 * Tests creating, writing, reloading, cloning and deleting object definitions through the
 * ObjectManager singleton that ObjectsFolder sets up. It also covers reading ODC files and the
 * component and resource-type lookups. Write stores an object's files in a folder named by its
 * uuid. ClearCache before GetObject forces a reread from those files instead of returning the
 * cached instance. CreateNamed is shared with the database and catalogue tests.
 */
using System.IO;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    public class ObjectTests
    {
        /// <summary>
        /// Makes an unwritten object whose header name is key. Its localised item key carries an
        /// English phrase and a French one built by appending (fr); for example, Lamp gives Lamp
        /// (fr).
        /// </summary>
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
            // All six files appear after one Write, even for an object with no name, phrases or
            // resources.
            foreach (string name in new[] { "object.xml", "resources.xml", "localisation.xml", "metadata.xml", "object.odc", "catalogueentry.xml" })
            {
                Assert.That(File.Exists(Path.Combine(folder, name)), name);
            }

            ObjectManager.Instance.ClearCache();
            IObjectDef loaded = ObjectManager.Instance.GetObject(created.Uuid);
            // An object that was never named reads back with the header name Untitled.
            Assert.That(loaded.GetComponent("header").GetData("name"), Is.EqualTo("Untitled"));
            Assert.That(loaded.GetComponent("header").GetData("author"), Is.EqualTo("Ann"));
        }

        [Test]
        public void LocalisedNameGivesOdcDataPerLanguage()
        {
            IObjectDef created = CreateNamed("lamp_name", "Lamp");
            created.Write();

            Odc odc = ObjectManager.LoadOdc(created.Uuid);
            // The ODC takes each language's name from the localised phrase for that language.
            Assert.That(odc.GetLanguageData("en-GB").Name, Is.EqualTo("Lamp"));
            Assert.That(odc.GetLanguageData("fr-FR").Name, Is.EqualTo("Lamp (fr)"));
        }

        [Test]
        public void OdcIsReadBackWithItsDataGroupsAndIds()
        {
            Uuid uuid = ObjectManager.Instance.CreateObject().Uuid;
            Directory.CreateDirectory(Path.Combine(ObjectsFolder.Objects, uuid.ToString()));
            File.WriteAllText(Path.Combine(ObjectsFolder.Objects, uuid.ToString(), "object.odc"),
                "<odc><version>1</version><uuid>" + uuid + "</uuid>" +
                "<data component=\"header\"><element name=\"object_version\">1</element></data>" +
                "<data component=\"furniture\"><element name=\"model\">m.mdl</element><element name=\"collision\">c.hkx</element></data>" +
                "<entitlements><entitlement_id territory=\"SCEE\">E1</entitlement_id><entitlement_id territory=\"SCEA\">E2</entitlement_id>" +
                "<category_id territory=\"SCEE\">C1</category_id></entitlements></odc>");

            Odc odc = ObjectManager.LoadOdc(uuid);

            // The data groups are indexed in file order: ComponentData[1] is furniture and its
            // Elements[1] is collision, hence c.hkx. Entitlement and category ids are looked up by
            // their territory attribute.
            Assert.That(odc.ComponentData.Count, Is.EqualTo(2));
            Assert.That(odc.ComponentData[1].Elements[1].Value, Is.EqualTo("c.hkx"));
            Assert.That(odc.Entitlements.GetEntitlementId("SCEA").Value, Is.EqualTo("E2"));
            Assert.That(odc.Entitlements.GetCategoryId("SCEE").Value, Is.EqualTo("C1"));
        }

        [Test]
        public void ListItemsChangedAndRemovedAreWritten()
        {
            IObjectDef coat = CreateNamed("coat_name", "Coat");
            coat.AddComponent(coat.CreateComponent("clothing"));
            // The list is held by reference, so later edits to rigs change the object, and each
            // Write must save both replacements and removals.
            ObjectList rigs = (ObjectList)coat.GetComponent("clothing").GetData("target_rigs");
            rigs.Add("a");
            rigs.Add("b");
            coat.Write();

            rigs[0] = "c";
            coat.Write();
            Assert.That(File.ReadAllText(Path.Combine(ObjectsFolder.Objects, coat.Uuid.ToString(), "object.xml")), Does.Contain(">c<"));
            rigs.Remove("b");
            coat.Write();

            ObjectManager.Instance.ClearCache();
            ObjectList loaded = (ObjectList)ObjectManager.Instance.GetObject(coat.Uuid).GetComponent("clothing").GetData("target_rigs");
            Assert.That(loaded, Is.EqualTo(new[] { "c" }));
        }

        [Test]
        public void RemovedLocalisedItemLeavesThePhraseThatSharesItsText()
        {
            IObjectDef lamp = CreateNamed("lamp2_name", "Lamp2");
            ObjectLocalisedItem other = lamp.CreateLocalisedItem("Lamp2");
            lamp.AddLocalisedItem(other);
            lamp.Write();

            // The removed item's key Lamp2 equals the English text of lamp2_name. Removal must
            // delete only its own REF entry and keep lamp2_name.
            lamp.RemoveLocalisedItem(other);
            lamp.Write();

            string written = File.ReadAllText(Path.Combine(ObjectsFolder.Objects, lamp.Uuid.ToString(), "localisation.xml"));
            Assert.That(written, Does.Contain("\"REF\">lamp2_name<").And.Not.Contain("\"REF\">Lamp2<"));
        }

        [Test]
        public void BlankReferenceOverABlankOneStaysBlank()
        {
            ObjectLocalisedItem item = ObjectManager.Instance.CreateObject().CreateLocalisedItem("");

            // Setting a whitespace reference over an empty one leaves the reference empty.
            item.SetReference("", " ");

            Assert.That(item.Reference, Is.EqualTo(""));
        }

        [Test]
        public void CloneKeepsComponentsUnderANewUuid()
        {
            IObjectDef original = CreateNamed("sofa_name", "Sofa");
            original.AddComponent(original.CreateComponent("furniture"));
            original.Write();

            // The clone gets a new uuid. Reloading it after ClearCache shows that its components
            // and localised phrases were written under that uuid.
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

            // DeleteObject clears both the manager's knowledge of the object and its folder on
            // disk.
            ObjectManager.Instance.DeleteObject(created.Uuid);

            Assert.That(ObjectManager.Instance.DoesObjectExist(created.Uuid), Is.False);
            Assert.That(Directory.Exists(Path.Combine(ObjectsFolder.Objects, created.Uuid.ToString())), Is.False);
        }

        [Test]
        public void ComponentsComeFromSchemaAnnotations()
        {
            // Component names and display names come from the schema folder given to
            // ObjectManager.Create. The header can't be removed; furniture can be removed but is
            // allowed only once per object.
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
            // An extension missing from the dictionary falls back to the generic file type.
            Assert.That(ObjectManager.GetResourceTypeForFile("chair.mdl"), Is.EqualTo("model"));
            Assert.That(ObjectManager.GetResourceTypeForFile("notes.txt"), Is.EqualTo("file"));
        }
    }
}
