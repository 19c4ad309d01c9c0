/*
 * Builds a temporary tools tree whose config sends packages to a Packages folder, plus a project
 * holding one object and one scene. It then runs Builder.Build on a project file that lists both.
 * One zip is expected per listed item, named by the object's Uuid and by the scene's file name.
 * Each zip holds a BAR archive whose table of contents gives the packaged resources. The current
 * directory and the object search state are restored, and the tree is deleted, in finally.
 */
using System;
using System.IO;
using System.Linq;
using Home.BAR;
using Home.Build;
using Home.Object;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;

namespace Home.Build.Tests
{
    public class BuilderTests
    {
        [Test]
        public void BuildPackagesEachObjectAndSceneOfTheProjectIntoAZip()
        {
            // A Guid-named folder keeps each run separate; the whole folder is removed at the end.
            string top = Path.Combine(Path.GetTempPath(), "build-" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(top, "Tools");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            string packages = Path.Combine(top, "Packages");
            // [HDKRoot]/../Project/ resolves to the Project folder beside Tools.
            File.WriteAllText(Path.Combine(tools, "config", "HomeToolsConfig.xml"), "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots><PackageOutputFolder>" + packages + "</PackageOutputFolder></HomeToolsConfig>");
            string schema = Path.Combine(tools, "schema");
            // Schema files from the test output folder are copied under Tools/schema, keeping
            // their relative paths.
            foreach (string file in Directory.GetFiles(Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"), "*", SearchOption.AllDirectories))
            {
                string copy = schema + file.Substring(Path.Combine(TestContext.CurrentContext.TestDirectory, "schema").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string root = Path.Combine(top, "Project");
            string build = Path.Combine(root, "build");
            Directory.CreateDirectory(Path.Combine(build, "scenes"));
            File.WriteAllText(Path.Combine(build, "scenes", "room.mdl"), "MDL");
            // The scene's single asset points to room.mdl through resource_root, so plaza.zip
            // should hold both the model and the scene.
            File.WriteAllText(Path.Combine(build, "scenes", "plaza.scene"), "<game xmlns='urn:scene'><assetFolder><asset source='file://resource_root/build/scenes/room.mdl'/></assetFolder></game>");
            // object resources are under the object model's Build/ folder
            Directory.CreateDirectory(Path.Combine(root, "Build", "models"));
            File.WriteAllText(Path.Combine(root, "Build", "models", "chair.mdl"), "MDL");
            string cwd = Environment.CurrentDirectory;
            // The working directory is switched to Tools before Primer.Initialise is called with
            // no path.
            Environment.CurrentDirectory = tools;
            try
            {
                Home.Core.FileUtils.Primer.Initialise();
                // the object is written through the object database (and its published catalogue)
                Directory.CreateDirectory(Path.Combine(build, "OfflineContent", "Objects"));
                File.WriteAllText(Path.Combine(build, "OfflineContent", "Objects", "ObjectCatalogue.xml"), "<object_catalogue xmlns=\"http://home.scedev.net/schema/objectcatalogue\" />");
                Home.ObjectDB.HomeObjectDBManager.Instance.UpdateCheckTime = 500;
                ObjectManager.Create(Path.Combine(build, "objects"), root, schema);
                IObjectDef chair = ObjectManager.Instance.CreateObject();
                // The resource path is relative to the project's Build folder, where chair.mdl was
                // written above.
                chair.AddLocalResource(new ObjectLocalResource("chair", "model", "models/chair.mdl", false));
                chair.Write();
                string project = Path.Combine(root, "Plaza.hdkproj");
                // The object is referenced by its object.xml under build/objects/<Uuid>, the
                // folder given to ObjectManager.Create.
                File.WriteAllText(project, "<hdkproj xmlns=\"http://hdk.example/schema/hdkproject\"><object src=\"build/objects/" + chair.Uuid + "/object.xml\"/><scene src=\"build/scenes/plaza.scene\"/></hdkproj>");

                new Builder().Build(project);

                // AreEquivalent ignores order, but there must be exactly these two files.
                CollectionAssert.AreEquivalent(new[] { chair.Uuid + ".zip", "plaza.zip" }, Directory.GetFiles(packages).Select(Path.GetFileName));
                // Entry paths are compared in lower case; the object's resource is stored under
                // objects/<Uuid>/.
                Assert.That(Bar(Path.Combine(packages, chair.Uuid + ".zip"), top), Does.Contain(("objects/" + chair.Uuid + "/models/chair.mdl").ToLower()));
                // The scene package holds exactly the model and the scene, with paths relative to
                // build.
                Assert.That(Bar(Path.Combine(packages, "plaza.zip"), top), Is.EquivalentTo(new[] { "scenes/room.mdl", "scenes/plaza.scene" }));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Home.Object.Search.Finder.Close();
                Directory.Delete(top, true);
            }
        }

        /// <summary>The entries of the one BAR in a package (named by the map beside it).</summary>
        static string[] Bar(string package, string scratch)
        {
            // Every .BAR and .map entry is written into scratch, and bar keeps the path of the
            // last .BAR written; a package with no .BAR leaves it null.
            string bar = null;
            using (ZipFile zip = new ZipFile(package))
                foreach (ZipEntry entry in zip.Cast<ZipEntry>().Where(e => e.Name.EndsWith(".BAR") || e.Name.EndsWith(".map")))
                    using (Stream data = zip.GetInputStream(entry))
                    using (FileStream file = File.Create(Path.Combine(scratch, entry.Name)))
                    {
                        data.CopyTo(file);
                        bar = entry.Name.EndsWith(".BAR") ? file.Name : bar;
                    }
            BARArchive archive = new BARArchive(bar, scratch);
            archive.Load();
            // Only the entry paths are returned, in lower case, to match the expected names.
            return archive.TableOfContents.Select(e => e.Path.ToLower()).ToArray();
        }
    }
}
