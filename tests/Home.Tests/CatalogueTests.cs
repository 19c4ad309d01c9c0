/*
 * Checks what Write puts into the object catalogue: the shared ObjectCatalogue.xml gains an entry
 * per object, each object folder gets a catalogueentry.xml, and some metadata is kept out of that
 * entry. Objects come from ObjectTests.CreateNamed and go into the fixture-wide objects folder, so
 * the tests share state on disk.
 */
using System.IO;
using System.Xml;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    public class CatalogueTests
    {
        [Test]
        public void WrittenObjectHasItsCatalogueEntry()
        {
            IObjectDef bench = ObjectTests.CreateNamed("bench_name", "Bench");
            bench.Metadata.SetData("furniture", "seating");
            bench.Write();

            var catalogue = new XmlDocument();
            catalogue.Load(Path.Combine(ObjectsFolder.Objects, "ObjectCatalogue.xml"));
            // Catalogue elements sit in a namespace, so the XPath needs the c prefix bound;
            // without it SelectSingleNode finds nothing.
            var ns = new XmlNamespaceManager(catalogue.NameTable);
            ns.AddNamespace("c", "http://home.scedev.net/schema/objectcatalogue");
            XmlNode entry = catalogue.SelectSingleNode("/c:object_catalogue/c:object[@uuid='" + bench.Uuid + "']", ns);
            Assert.That(entry, Is.Not.Null);
            Assert.That(entry.SelectSingleNode("c:furniture", ns).InnerText, Is.EqualTo("seating"));
            Assert.That(File.Exists(Path.Combine(ObjectsFolder.Objects, bench.Uuid.ToString(), "catalogueentry.xml")));
        }

        [Test]
        public void EntitlementIdGoesToTheOdcNotTheCatalogueEntry()
        {
            IObjectDef bench = ObjectTests.CreateNamed("stool_name", "Stool");
            // The entitlement data must reach metadata.xml and object.odc but stay out of the
            // catalogue entry.
            bench.Metadata.SetData("entitlement_id", "E1", "territory", "SCEE");
            bench.Write();

            string folder = Path.Combine(ObjectsFolder.Objects, bench.Uuid.ToString());
            Assert.That(File.ReadAllText(Path.Combine(folder, "metadata.xml")), Does.Contain("entitlement_id"));
            Assert.That(File.ReadAllText(Path.Combine(folder, "object.odc")), Does.Contain("E1"));
            Assert.That(File.ReadAllText(Path.Combine(folder, "catalogueentry.xml")), Does.Not.Contain("entitlement_id"));
        }

        [Test]
        public void EmptyFurnitureCategoryIsLeftOutOfTheCatalogueEntry()
        {
            IObjectDef table = ObjectTests.CreateNamed("table_name", "Table");
            // The furniture component is added without a category value: metadata keeps the
            // furniture type with no category entry, and the catalogue entry leaves furniture out
            // entirely.
            table.AddComponent(table.CreateComponent("furniture"));
            table.Write();

            string folder = Path.Combine(ObjectsFolder.Objects, table.Uuid.ToString());
            Assert.That(File.ReadAllText(Path.Combine(folder, "metadata.xml")), Does.Contain("type=\"furniture\"").And.Not.Contain("type=\"category\""));
            Assert.That(File.ReadAllText(Path.Combine(folder, "catalogueentry.xml")), Does.Not.Contain("furniture"));
        }

        [Test]
        public void LuaCatalogueNamesEachObjectOnce()
        {
            IObjectDef first = ObjectTests.CreateNamed("rug_name", "Rug");
            first.Write();
            IObjectDef second = ObjectTests.CreateNamed("rug_name", "Rug");
            second.Write();
            string lua = Path.Combine(ObjectsFolder.Root, "catalogue.lua");
            var manager = new Home.Object.ObjectCatalogue.Manager(Path.Combine(ObjectsFolder.Objects, "ObjectCatalogue.xml"));
            manager.LuaCataloguePath = lua;

            // Both objects have the English name Rug, so the Lua file holds the table line plus a
            // single line for Rug, carrying the first object's uuid.
            manager.UpdateLuaCatalogue(new[] { first.Uuid, second.Uuid });

            Assert.That(File.ReadAllLines(lua), Is.EqualTo(new[] { "objectId = {}", "objectId[ \"Rug\" ] = \"" + first.Uuid + "\"" }));
        }
    }
}
