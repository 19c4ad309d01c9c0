/*
 * Runs SceneValidator on a small scene against the scene editor's own schemas, which are copied
 * into a temp folder and loaded through the DOM registries once for the fixture. The scene has a
 * sound bank object, a point sound naming door and an ambient sound naming rain. The expected
 * warning names rain only. With an empty key list, the same run must report no warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Home.Plugin;
using Home.Validation.Scene;
using NUnit.Framework;
using Pridaren.Dom;

namespace Home.Tests.Validation
{
    public class SceneValidatorTests
    {
        private const string Ns = "http://home.soltaza.net/schema/sceneeditor/1_3_0";
        private string m_folder;

        // the scene editor's shipped schemas, as its start loads them
        [OneTimeSetUp]
        public void LoadShippedSchemas()
        {
            // Five levels up from the test output directory is the tree that holds the shipped
            // schema folders.
            string root = Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../..");
            m_folder = Path.Combine(Path.GetTempPath(), "SceneValidatorTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            File.Copy(Path.Combine(root, "076_PridarenGames/schemas/gap.xsd"), Path.Combine(m_folder, "gap.xsd"));
            File.Copy(Path.Combine(root, "015_SceneEditor/Schema/sceneeditor.xsd"), Path.Combine(m_folder, "sceneeditor.xsd"));
            File.Copy(Path.Combine(root, "015_SceneEditor/Schema/scene.xsd"), Path.Combine(m_folder, "scene.xsd"));
            // Schema names resolve against the temp folder, so the copies above must be in place
            // before Load.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(m_folder);
            DomSchemaRegistry.Load("sceneeditor.xsd");
            // The persister and the two interfaces are registered process-wide before any scene is
            // read.
            DomPersister.RegisterPersister(new DomXmlPersister("scene"));
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.ObjectRef>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.Asset>();
            File.WriteAllText(Path.Combine(m_folder, "sfx.bank"), "<bank><sounds><sound><name>door</name></sound></sounds></bank>");
        }

        [Test]
        public void SceneChecksReportASoundMissingFromTheBanks()
        {
            string scene = Path.Combine(m_folder, "plaza.scene");
            File.WriteAllText(scene, "<game xmlns='" + Ns + "' xmlns:gap='gap' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='plaza'>" +
                "<gap:gameObjectFolder name='objects'>" +
                "<gap:gameObject xsi:type='soundBankType' name='bank'><file ref='#sfx'/></gap:gameObject>" +
                "<gap:gameObject xsi:type='pointSoundType' name='p' sound='door'/>" +
                "<gap:gameObject xsi:type='ambientSoundType' name='a' ambient_sound='rain'/></gap:gameObjectFolder>" +
                "<gap:assetFolder name='assets'><gap:asset name='sfx' source='" + new Uri(Path.Combine(m_folder, "sfx.bnk")) + "'/></gap:assetFolder></game>");
            IPlugin validator = new SceneValidator();

            PluginResult result = validator.Run(scene, m_folder, validator.ComponentKeys);

            CollectionAssert.AreEqual(new[] { "Sound rain is referenced in an object but it isn't in a referenced SoundBank" },
                result.Warnings.Select(w => w.Message).ToArray());
            // An empty key list selects no checks, so nothing is warned about.
            Assert.IsEmpty(validator.Run(scene, m_folder, new List<object>()).Warnings);
        }
    }
}
