using System;
using System.IO;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    /// <summary>
    /// One object manager for all tests (it is a process-wide singleton), on a tools tree and a
    /// project that this fixture makes: Project/build/objects holds the objects and object.db.
    /// </summary>
    [SetUpFixture]
    public class ObjectsFolder
    {
        public static string Top;
        public static string Root;
        public static string Objects;

        [OneTimeSetUp]
        public void Create()
        {
            Top = Path.Combine(Path.GetTempPath(), "objects-" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(Top, "Tools");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
            Home.Core.FileUtils.Primer.Initialise(tools);
            Root = Path.Combine(Top, "Project");
            Objects = Path.Combine(Root, "build", "objects");
            Directory.CreateDirectory(Objects);
            // the published catalogue that a database rebuild reads
            string published = Path.Combine(Root, "Build", "OfflineContent", "Objects");
            Directory.CreateDirectory(published);
            File.WriteAllText(Path.Combine(published, "ObjectCatalogue.xml"), "<object_catalogue xmlns=\"http://home.scedev.net/schema/objectcatalogue\" />");
            // the database manager checks its update queue this often (its first wait included)
            Home.ObjectDB.HomeObjectDBManager.Instance.UpdateCheckTime = 500;
            ObjectManager.Create(Objects, Root, Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"));
        }

        [OneTimeTearDown]
        public void Remove()
        {
            Home.Object.Search.Finder.Close();
            Directory.Delete(Top, true);
        }
    }
}
