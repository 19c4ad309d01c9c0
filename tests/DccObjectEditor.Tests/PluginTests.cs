/*
 * Tests DccExportManagerPlugin bound to an EditManager, with a RecordingHost standing in for the
 * DCC host. The host records each call by name and arguments and answers through its Answer
 * callback. SetUp makes a new scene and manager for each test and binds the plugin with the type
 * "furniture". The tests check the host calls made for a new object, how loaded objects are
 * summarized and flagged, and how new clothing copies the scene's materials.
 */
using System.Collections.Generic;
using System.IO;
using DccObjectEditor;
using Home.Dcc.Object;
using Home.Object;
using Home.Object.Controls.ObjectListEditor;
using NUnit.Framework;
using TestHosts;

namespace Home.Tests.DccPlugin
{
    public class PluginTests
    {
        /// <summary>
        /// Created on the first SetUp and kept for every later test; by default its Answer returns
        /// null.
        /// </summary>
        private static RecordingHost ms_host;
        private EditManager m_manager;
        private SceneInfo m_scene;

        [SetUp]
        public void Bind()
        {
            if (ms_host == null)
                ms_host = new RecordingHost("DccObjectEditorTests", (func, args) => null);
            // The scene is chair.max under art/chair, and the tests expect the model path
            // art/chair/chair.mdl.
            m_scene = new SceneInfo(Path.Combine(ObjectsFolder.Root, "art", "chair", "chair.max"), "DccObjectEditorTests");
            m_manager = new EditManager();
            ((IExportManagerPlugin)new DccExportManagerPlugin(m_scene, "furniture")).Bind(m_manager);
        }

        [Test]
        public void AddedObjectIsMadeInTheSceneAsFurnitureOfItsModel()
        {
            IObjectDef created = ObjectManager.Instance.CreateObject();
            m_manager.SetExportType(created.Uuid, EditType.New);

            // Marking an object New makes the plugin call HIPC_CreateObject with the uuid and the
            // bound type.
            Assert.That(ms_host.Calls, Does.Contain("HIPC_CreateObject " + created.Uuid + ",furniture"));
            Assert.That(created.GetComponent("furniture"), Is.Not.Null);
            Assert.That(SafeObjectAccess.SafeGetResourceFile(created, "model", null), Is.EqualTo("art/chair/chair.mdl"));
        }

        [Test]
        public void LoadedObjectIsUpdatedToTheSceneAndItsProblemsFlagged()
        {
            IObjectDef unnamed = ObjectManager.Instance.CreateObject();
            IObjectDef named = ObjectManager.Instance.CreateObject();
            SafeObjectAccess.SafeSetLocalisedNameString(named, "Chair");
            SafeObjectAccess.ForceSetResource(named, "model", "model", "art/chair/chair.mdl");

            m_manager.Load(new List<Uuid> { unnamed.Uuid, named.Uuid });

            // Of the two loaded objects, one is counted as Edit and one as None.
            Assert.That(m_manager.GetSummary()[EditType.Edit], Is.EqualTo(1));
            Assert.That(m_manager.GetSummary()[EditType.None], Is.EqualTo(1));
            Assert.That(SafeObjectAccess.SafeGetResourceFile(unnamed, "model", null), Is.EqualTo("art/chair/chair.mdl"));
            // The unnamed object is given the scene's model but is flagged as a problem; the named
            // one is not.
            Assert.That(m_manager.BindingSource[0], Has.Property("ExtraInfoType").EqualTo(ExtraInfoType.Problem));
            Assert.That(m_manager.BindingSource[1], Has.Property("ExtraInfoType").EqualTo(ExtraInfoType.None));
        }

        [Test]
        public void NewClothingTakesTheScenesMaterials()
        {
            // HIPC_GetMaterials answers with one material only while Create runs, and then the
            // default null answer is restored for later tests.
            ms_host.Answer = (func, args) => func != "HIPC_GetMaterials" ? null :
                "<Materials><Material><ShadingGroup>shirtSG</ShadingGroup><Type>cloth</Type><TextureMap><Name>diffuse</Name><File>art/chair/shirt.dds</File></TextureMap></Material></Materials>";
            Uuid created = Home.Dcc.Object.Handlers.HandlerFactory.GetHandlerFromObjectType(ObjectType.Clothing).Create(null, m_scene);
            ms_host.Answer = (func, args) => null;

            IObjectDef clothing = ObjectManager.Instance.GetObject(created);
            ObjectBag model = (ObjectBag)((ObjectList)clothing.GetComponent("clothing").GetData("models"))[0];
            Assert.That(((ObjectBag)((ObjectList)model["materials"])[0])["shadingGroup"], Is.EqualTo("shirtSG"));
            // The texture resource key is the scene's base name, the shading group and the map
            // name joined by dots.
            Assert.That(SafeObjectAccess.SafeGetResourceFile(clothing, "chair.shirtSG.diffuse", null), Is.EqualTo("art/chair/shirt.dds"));
        }
    }
}
