/*
 * NUnit tests that start one application host, with a level-editor plug-in and the scene config
 * editor, and then drive scene documents through create, edit, write, close and reopen. Each test
 * checks both the text on disk and the DOM read back. OpenScene is the shared entry point: it
 * makes a collection for a path, registers it with DomEditor.Repository and opens it through the
 * editor. The project folder and editor are static and shared by every test, so StartEditor must
 * run first, and each test closes the documents it opens.
 */
using System;
using System.IO;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using SceneEditor;
using SceneEditor.Graphics;

namespace SceneEditor.Tests
{
    [TestFixture]
    public class SceneFileTests
    {
        /// <summary>
        /// Folder returned by SceneProject.Make, which hands back the same folder on every later
        /// call in the run.
        /// </summary>
        private static string s_project;
        /// <summary>
        /// Registered as a host plug-in, so OpenDocument, Activate and CloseDocument run inside the
        /// started host.
        /// </summary>
        private static SceneConfigEditor s_editor;

        [OneTimeSetUp]
        public void StartEditor()
        {
            // Make runs before the host is built, so the schemas and resource root it sets are in
            // place when the plug-ins start.
            s_project = SceneProject.Make();
            var host = new ApplicationHostService("SceneEditorTests");
            s_editor = new SceneConfigEditor("scene");
            host.Plugins.Add(new LevelEditorPlugin());
            host.Plugins.Add(s_editor);
            // Started only after both plug-ins are added.
            host.Start();
        }

        /// <summary>A new scene at the path, or the one saved there, opened in the editor.</summary>
        private static SceneDocument OpenScene(string path, bool isNew)
        {
            // For a new scene the document is opened with false and is not read from disk; for a
            // saved one it is opened with true.
            DomCollection collection = s_editor.CreateCollection(new Uri(path), isNew);
            // The collection goes into the repository before the document is opened on it.
            DomEditor.Repository.Add(collection);
            return (SceneDocument)s_editor.OpenDocument(collection, !isNew);
        }

        [Test]
        public void SceneIsEditedSavedAndOpenedAgain()
        {
            string path = Path.Combine(s_project, "build/scenes/room.scene");
            SceneDocument scene = OpenScene(path, true);
            IGameObjectFolder objects = scene.Game.GetFolder<IGameObjectFolder>();
            // Built as a game-object element of Light.Type, with its colour set before it joins
            // the scene.
            var light = new DomObject(Pridaren.Games.Editors.Internal.GameObjectFolder.GameObjectElement, Light.Type);
            light.SetAttribute(Light.ColourElement, new float[] { 1, 0.5f, 0 });
            // The add goes through the recorder as one logical command named "Add light".
            scene.Recorder.DoLogicalCommand(() => objects.GameObjects.Add(light.CreateInterface<IGameObject>()), "Add light");
            scene.Write();
            // Closing before reading makes the second OpenScene read the written file rather than
            // reuse the open document.
            s_editor.CloseDocument(scene);

            // the scene is written with resource-root links and reads back through the editor
            Assert.That(File.ReadAllText(path), Does.Contain("lightType").And.Contain("colour=\"1 0.5 0\""));
            SceneDocument opened = OpenScene(path, false);
            // The light is the only game object, so it is at index 0.
            DomObject read = opened.Game.GetFolder<IGameObjectFolder>().GameObjects[0].InternalObject;
            Assert.AreEqual(Light.Type, read.Type);
            // NUnit compares the arrays element by element, so { 1, 0.5, 0 } must survive the "1
            // 0.5 0" text form.
            Assert.AreEqual(new float[] { 1, 0.5f, 0 }, read.GetAttribute(Light.ColourElement));

            // the scene's description (.sdc) and the build-relative name come from its full path
            s_editor.Activate(new System.Windows.Forms.Control { Tag = opened });
            Assert.AreEqual(path.ToLower(), PathUtilities.GetActiveDocument(false));
            // With true the name is relative to the build folder:
            // .../project/build/scenes/room.scene becomes "scenes/room.scene".
            Assert.AreEqual("scenes/room.scene", PathUtilities.GetActiveDocument(true));
            s_editor.CloseDocument(opened);
        }

        [Test]
        public void AVelvabexModelIsSavedAsItsBuiltModelOnlyWhenItIsInTheIntermediateFolder()
        {
            string path = Path.Combine(s_project, "build/scenes/models.scene");
            // Two scripted assets: chair under intermediate/models and box under models, both with
            // a .velvabex source.
            File.WriteAllText(path, "<gap:game xmlns='http://home.soltaza.net/schema/sceneeditor/1_3_0' xmlns:gap='gap' " +
                "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='Game'><gap:gameObjectFolder name='Game Objects'/><gap:assetFolder name='Assets'>" +
                "<gap:asset xsi:type='gap:scriptedAssetType' name='chair' source='file://resource_root/intermediate/models/chair.velvabex'/>" +
                "<gap:asset xsi:type='gap:scriptedAssetType' name='box' source='file://resource_root/models/box.velvabex'/></gap:assetFolder>" +
                "<gap:grid/><gap:toc><gap:entry name='gameObjectFolder' location='#Game Objects'/><gap:entry name='assetFolder' location='#Assets'/></gap:toc></gap:game>");
            SceneDocument scene = OpenScene(path, false);
            // The scene is marked dirty with no edit made, so the written file shows only how the
            // assets are saved.
            scene.Dirty = true;
            scene.Write();
            s_editor.CloseDocument(scene);

            // chair's intermediate/models/chair.velvabex becomes build/models/chair.mdl, while
            // box, outside intermediate, keeps its source as written.
            Assert.That(File.ReadAllText(path), Does.Contain("source=\"file://resource_root/build/models/chair.mdl\"")
                .And.Contain("source=\"file://resource_root/models/box.velvabex\""));
        }

        [Test]
        public void APictureHooksMovedCameraKeepsItsPlaceWhenTheSceneIsOpenedAgain()
        {
            string path = Path.Combine(s_project, "build/scenes/hook.scene");
            SceneDocument scene = OpenScene(path, true);
            var hook = new DomObject(Pridaren.Games.Editors.Internal.GameObjectFolder.GameObjectElement, PictureHook.Type);
            // Construct builds the default children, including the camera child read at index 0
            // below.
            hook.Construct();
            scene.Recorder.DoLogicalCommand(() => scene.Game.GetFolder<IGameObjectFolder>().GameObjects.Add(hook.CreateInterface<IGameObject>()), "Add hook");
            // The same call is made on the read object before its camera child is touched.
            hook.CreateInterface<PictureHook>();
            // The translation is set directly on the camera node, outside the recorder.
            hook.GetChildren(PictureHook.CameraElement)[0].CreateInterface<IRenderableNode>().Translation = new Vec3F(1, 2, 3);
            scene.Write();
            s_editor.CloseDocument(scene);

            SceneDocument opened = OpenScene(path, false);
            DomObject read = opened.Game.GetFolder<IGameObjectFolder>().GameObjects[0].InternalObject;
            read.CreateInterface<PictureHook>();
            Assert.AreEqual(new Vec3F(1, 2, 3), read.GetChildren(PictureHook.CameraElement)[0].CreateInterface<IRenderableNode>().Translation);
            s_editor.CloseDocument(opened);
        }
    }
}
