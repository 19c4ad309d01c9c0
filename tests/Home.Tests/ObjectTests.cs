using System.IO;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    public class ObjectTests
    {
        [Test]
        public void CreatedObjectIsWrittenAndLoadedBack()
        {
            IObjectDef created = ObjectManager.Instance.CreateObject();
            created.GetComponent("header").SetValue("author", "Ann");
            created.Write();
            string folder = Path.Combine(ObjectsFolder.Objects, created.Uuid.ToString());
            foreach (string name in new[] { "object.xml", "resources.xml", "localisation.xml", "metadata.xml", "object.odc" })
            {
                Assert.That(File.Exists(Path.Combine(folder, name)), name);
            }

            ObjectManager.Instance.ClearCache();
            IObjectDef loaded = ObjectManager.Instance.GetObject(created.Uuid);
            Assert.That(loaded.GetComponent("header").GetData("name"), Is.EqualTo("Untitled"));
            Assert.That(loaded.GetComponent("header").GetData("author"), Is.EqualTo("Ann"));
        }
    }
}
