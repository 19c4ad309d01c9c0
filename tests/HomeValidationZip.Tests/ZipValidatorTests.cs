/*
 * In a unique temp folder, builds a tools tree (a config file plus the schema files copied from
 * the test directory) and a project holding a chair object. The chair has a model resource and two
 * images. Package rebuilds the upload the validator expects: a zip holding the chair's .bar,
 * object.odc and metadata.xml, optionally leaving the model out. The tests run
 * RemotableZipValidator on such zips and on one whose uuid has no object folder. They check the
 * reported results and that neither the upload folder nor the working folder is left changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Home.BAR;
using Home.Object;
using Home.Plugin;
using Home.Validation.Zip;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;

namespace Home.Tests.ValidationZip
{
    /// <summary>
    /// A tools tree and a project with a chair object; the chair is packaged as the uploads are
    /// (a zip of its .bar and .map, object.odc and metadata.xml) and validated from its own folder.
    /// </summary>
    public class ZipValidatorTests
    {
        private string m_top, m_build;
        private IObjectDef m_chair;

        [OneTimeSetUp]
        public void MakeProjectAndChair()
        {
            // The Guid keeps runs apart; Remove deletes the whole tree afterwards.
            m_top = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(m_top, "Tools"), project = Path.Combine(m_top, "Project");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            // Primer is initialised on this tools folder below; the config's single project root
            // is given relative to [HDKRoot] and names the Project folder beside Tools.
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
            foreach (string file in Directory.GetFiles(Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"), "*", SearchOption.AllDirectories))
            {
                // Keeps each schema file's path below the schema folder by dropping that folder
                // plus one separator, so testdir/schema/a/b.xsd is copied to Tools/schema/a/b.xsd.
                string target = Path.Combine(tools, "schema", file.Substring(Path.Combine(TestContext.CurrentContext.TestDirectory, "schema").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Home.Core.FileUtils.Primer.Initialise(tools);
            m_build = Path.Combine(project, "build");
            Directory.CreateDirectory(Path.Combine(m_build, "objects"));
            Directory.CreateDirectory(Path.Combine(project, "Build/OfflineContent/Objects"));
            File.WriteAllText(Path.Combine(project, "Build/OfflineContent/Objects/ObjectCatalogue.xml"), "<object_catalogue xmlns=\"http://home.scedev.net/schema/objectcatalogue\" />");
            // ObjectManager is created only after Primer and the folders exist, and CreateObject
            // below depends on it.
            ObjectManager.Create(Path.Combine(m_build, "objects"), project, Path.Combine(tools, "schema"));

            m_chair = ObjectManager.Instance.CreateObject();
            SafeObjectAccess.SafeSetLocalisedNameString(m_chair, "Chair");
            // The resource path is relative to the build folder, where the model file is written
            // next.
            m_chair.AddLocalResource(m_chair.CreateLocalResource("model", "furniture/chair.mdl"));
            Directory.CreateDirectory(Path.Combine(m_build, "furniture"));
            File.WriteAllText(Path.Combine(m_build, "furniture/chair.mdl"), "model");
            string folder = Path.Combine(m_build, "objects", m_chair.Uuid.ToString());
            Directory.CreateDirectory(folder);
            OdcData english = m_chair.Odc.GetLanguageData("en-GB");
            foreach (string size in new[] { "small", "large" })
                File.WriteAllBytes(Path.Combine(folder, size + ".png"), new byte[] { 0x89, 0x50, 0x4e, 0x47 });
            // Both images are placed in the chair's own folder and set as its en-GB images, so
            // Package can pack them from there.
            english.SmallImage = Path.Combine(folder, "small.png");
            english.LargeImage = Path.Combine(folder, "large.png");
            // Writing the chair produces the object.odc and metadata.xml that Package copies from
            // its folder.
            m_chair.Write();
        }

        [OneTimeTearDown]
        public void Remove()
        {
            Home.Object.Search.Finder.Close();
            Directory.Delete(m_top, true);
        }

        /// <summary>The upload: the chair's files but the named ones.</summary>
        private string Package(string name, params string[] without)
        {
            string uuid = m_chair.Uuid.ToString(), folder = Path.Combine(m_build, "objects", uuid);
            string upload = Path.Combine(m_top, name), staging = Path.Combine(upload, "staging");
            Directory.CreateDirectory(staging);
            BARArchive bar = BARArchive.CreateEmpty(m_build);
            bar.BeginUpdate();
            foreach (string file in new[] { "object.xml", "resources.xml", "localisation.xml", "small.png", "large.png" })
                bar.AddFile(Path.Combine(folder, file));
            // Every file in the fixed list is always packed; only the model can be left out, by
            // passing "chair.mdl".
            if (Array.IndexOf(without, "chair.mdl") < 0)
                bar.AddFile(Path.Combine(m_build, "furniture/chair.mdl"));
            bar.EndUpdate();
            bar.SaveAs(Path.Combine(staging, uuid + ".bar"));
            File.Copy(Path.Combine(folder, "object.odc"), Path.Combine(staging, "object.odc"));
            File.Copy(Path.Combine(folder, "metadata.xml"), Path.Combine(staging, "metadata.xml"));
            string zip = Path.Combine(upload, uuid + ".zip");
            // The zip holds the .bar, object.odc and metadata.xml at its top level; deleting the
            // staging folder leaves the zip alone in the upload folder, which the first test
            // checks afterwards.
            new FastZip().CreateZip(zip, staging, false, "");
            Directory.Delete(staging, true);
            return zip;
        }

        [Test]
        public void GoodPackagePassesAndAMissingResourceIsAnErrorLeavingTheUploadFolderAsItWas()
        {
            RemotableZipValidator validator = new RemotableZipValidator();
            validator.ZipFile = Package("good");
            validator.SceneType = "Home";
            validator.DevFolder = TestContext.CurrentContext.TestDirectory;
            PluginResult good = validator.RunValidations().Results[0];
            // All counts every message; they are joined into the failure text so an unexpected one
            // is shown.
            Assert.That(good.All.Count, Is.EqualTo(1), string.Join("\n", good.All));    // the name is English only

            validator.ZipFile = Package("bad", "chair.mdl");
            PluginResult bad = validator.RunValidations().Results[0];
            Assert.That(bad.Errors, Has.Count.EqualTo(1));
            // The single error names the resource path the chair lists but the package lacks.
            StringAssert.Contains("furniture/chair.mdl", bad.Errors[0].Message);
            // After validation the upload folder again holds only the zip.
            Assert.That(Directory.GetFileSystemEntries(Path.GetDirectoryName(validator.ZipFile)), Is.EqualTo(new[] { validator.ZipFile }));
        }

        [Test]
        public void AnObjectWithoutItsUuidFolderFailsLeavingTheWorkingFolderAlone()
        {
            string upload = Path.Combine(m_top, "nouuid"), staging = Path.Combine(upload, "staging"), work = Path.Combine(m_top, "work");
            Directory.CreateDirectory(staging);
            Directory.CreateDirectory(work);
            // The odc names a fresh random uuid that has no folder under objects, which the
            // validator reports as a fatal.
            File.WriteAllText(Path.Combine(staging, "object.odc"), "<odc><uuid>" + Guid.NewGuid() + "</uuid></odc>");
            File.WriteAllText(Path.Combine(staging, "metadata.xml"), "<metadata/>");
            new FastZip().CreateZip(Path.Combine(upload, "x.zip"), staging, false, "");
            Directory.Delete(staging, true);
            // A decoy x.zip with the same name as the upload sits in the working directory; the
            // last assertion shows the validator did not overwrite it.
            File.WriteAllText(Path.Combine(work, "x.zip"), "mine");
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = work;
            RemotableZipValidator validator = new RemotableZipValidator();
            validator.ZipFile = Path.Combine(upload, "x.zip");
            validator.SceneType = "Home";
            validator.DevFolder = TestContext.CurrentContext.TestDirectory;
            // The current directory is restored in finally even when the assertion fails, so later
            // tests do not run from the work folder.
            try { Assert.That(validator.RunValidations().Results[0].Fatals, Has.Count.EqualTo(1)); }
            finally { Environment.CurrentDirectory = current; }
            Assert.AreEqual("mine", File.ReadAllText(Path.Combine(work, "x.zip")));
        }
    }
}
