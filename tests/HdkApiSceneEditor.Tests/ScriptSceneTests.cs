/*
 * Holds one lazily started scene editor that every script test shares, plus tests that run Python
 * against it. The first read of Host makes the project, registers the editor's plug-ins through
 * LevelEditorApplication's private InitPlugins, turns off the automatic new document and starts
 * the host. Run writes each script to a new file and execs it after clearing Output. OpenScene
 * closes all open documents and opens a fresh scene holding one light. The tests check the camera,
 * selection events, export events and packaging events, and are NonParallelizable because all
 * state is static and shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Collections;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using Home.Editors;
using SceneEditor;
using SceneEditor.Controls;
using SceneEditor.Graphics;
using SceneEditor.Tests;

namespace HdkApiSceneEditor.Tests
{
    /// <summary>The scene editor as LevelEditorApplication starts it (its plug-ins), once for all the script tests.</summary>
    public static class ScriptEditor
    {
        /// <summary>
        /// s_host stays null until Host is first read, and Project is set in the same step, so
        /// Project is null until then.
        /// </summary>
        private static ApplicationHostService s_host;
        public static string Project;

        public static ApplicationHostService Host
        {
            get
            {
                if (s_host == null)
                {
                    Project = SceneProject.Make();
                    s_host = new ApplicationHostService("HdkApiSceneEditorTests");
                    // InitPlugins is non-public and static, so it is invoked by reflection with
                    // the host's plug-in collection before Start.
                    typeof(LevelEditorApplication).GetMethod("InitPlugins", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { s_host.Plugins });
                    s_host.Plugins.GetPlugin<SceneFileCommands>().AutoNewDocument = false;   // no Untitled scene to ask about
                    s_host.Start();
                }
                return s_host;
            }
        }

        /// <summary>Runs a script file through the editor's Python service, as its script command line does, with the Output window cleared.</summary>
        public static void Run(string script)
        {
            // A GUID in "N" format is 32 hex digits, so each Run writes its own file in the
            // project folder.
            string file = Path.Combine(Project, Guid.NewGuid().ToString("N") + ".py");
            File.WriteAllText(file, script);
            var python = Host.Plugins.GetPlugin<EditorPythonService>();
            python.Clear();
            // The r'' raw literal stops Python from reading the backslashes in a Windows path as
            // escapes.
            python.ProcessCommand("exec(open(r'" + file + "').read())");
        }

        /// <summary>The text of the editor's Output window.</summary>
        public static string Output
        {
            get { return Host.MainForm.Controls.Find("Output", true).Single().Text; }
        }

        /// <summary>A new scene under the project's build folder with a light at (x, 0, 0), open and active.</summary>
        public static SceneDocument OpenScene(string name, float x = 0)
        {
            ApplicationHostService host = Host;
            var editor = host.Plugins.GetPlugin<SceneConfigEditor>();
            // ToList takes a copy of the open documents, so closing them cannot disturb the loop
            // over them.
            foreach (DomDocument open in DomDocument.OpenDocuments.ToList())
            {
                open.Dirty = false;   // one scene at a time, as the editor keeps it; no "save?" question
                editor.CloseDocument(open);
            }
            DomCollection collection = editor.CreateCollection(new Uri(Path.Combine(Project, "build/scenes/" + name + ".scene")), true);
            DomEditor.Repository.Add(collection);
            // The light is created, moved to (x, 0, 0) and added to the root's gameObjectFolder
            // before OpenDocument, so the scene opens with the light already in it.
            var light = new DomObject(Pridaren.Games.Editors.Internal.GameObjectFolder.GameObjectElement, Light.Type);
            var placed = light.CreateInterface<Pridaren.Games.Editors.Internal.GameObject>();
            placed.Translation = new Vec3F(x, 0, 0);
            collection.RootDomObject.GetChild("gameObjectFolder").AddChild(Pridaren.Games.Editors.Internal.GameObjectFolder.GameObjectElement, light);
            var scene = (SceneDocument)editor.OpenDocument(collection, false);
            // The scene is made active by passing Activate a new Control whose Tag is the scene.
            editor.Activate(new Control { Tag = scene });
            return scene;
        }
    }

    /// <summary>Scripts run in the scene editor move its camera, see its selection, export and package its scene.</summary>
    [TestFixture, NonParallelizable]
    public class ScriptSceneTests
    {
        /// <summary>
        /// Takes the first game object, which is the light OpenScene added, and gives it a box
        /// extending 1 unit each way around its position. For example, a light at (10, 0, 0) gets
        /// the box (9, -1, -1) to (11, 1, 1), whose centre x of 10 is what ZoomToSelection is
        /// expected to look at.
        /// </summary>
        private static void SelectTheLight(SceneDocument scene)
        {
            DomObject light = scene.Game.GetFolder<IGameObjectFolder>().GameObjects[0].InternalObject;
            Vec3F at = light.CreateInterface<Pridaren.Games.Editors.Internal.GameObject>().Translation;
            light.CreateInterface<IBoundable>().BoundingBox = new Box(at - new Vec3F(1, 1, 1), at + new Vec3F(1, 1, 1));   // the bounds a model would give it
            scene.Selection.Set(new Path<DomObject>(light.GetPath()));
        }

        [Test]
        public void AScriptMovesTheCameraAndZoomsToTheSelection()
        {
            SceneDocument scene = ScriptEditor.OpenScene("camera", 10);
            var view = ScriptEditor.Host.Plugins.GetPlugin<SceneDesignView>();
            // The design view is activated before the scripts use CameraManager.SceneCamera.
            view.Activate(view.ActiveControl);
            ScriptEditor.Run(@"
from HdkApi.SceneEditor.Camera import CameraManager
from HdkApi.Core.Maths import Vector3
camera = CameraManager.SceneCamera
camera.Position = Vector3(0, 5, 40)
camera.LookAt = Vector3(0, 5, 0)
print('%g %g' % (camera.Position.Z, camera.LookAt.Y))
");
            // '%g' prints whole numbers without decimals, so Position.Z 40 and LookAt.Y 5 come out
            // as "40 5".
            Assert.AreEqual("40 5", ScriptEditor.Output.Trim());
            SelectTheLight(scene);
            ScriptEditor.Run(@"
from HdkApi.SceneEditor.Camera import CameraManager
CameraManager.SceneCamera.ZoomToSelection()
print('%g' % CameraManager.SceneCamera.LookAt.X)
");
            // After zooming to the light's box, LookAt.X equals the light's x of 10.
            Assert.AreEqual("10", ScriptEditor.Output.Trim());
        }

        [Test]
        public void AScriptHearsTheSelectionChange()
        {
            SceneDocument scene = ScriptEditor.OpenScene("selection");
            ScriptEditor.Run(@"
from HdkApi.SceneEditor.Selection import SelectionManager
def changed(sender, e): print('selection changed')
SelectionManager.SelectionChanged += changed
");
            SelectTheLight(scene);
            // The handler subscribed by the script runs when the selection is set from C#, outside
            // any script.
            StringAssert.Contains("selection changed", ScriptEditor.Output);
        }

        [Test]
        public void AScriptExportsTheSceneBetweenItsEvents()
        {
            SceneDocument scene = ScriptEditor.OpenScene("exported");
            scene.Dirty = true;
            ScriptEditor.Run(@"
from HdkApi.SceneEditor import SceneEditor
SceneEditor.OnExporting += lambda scene: print('exporting ' + scene.Path)
SceneEditor.OnExported += lambda scene: print('exported')
print(SceneEditor.Export(True))
");
            // "exported\nTrue" shows that OnExported prints before Export's result is printed.
            Assert.That(ScriptEditor.Output, Does.Contain("exporting").And.Contain("exported.scene").And.Contain("exported\nTrue"));
            Assert.IsTrue(File.Exists(Path.Combine(ScriptEditor.Project, "build/scenes/exported.scene")));
        }

        [Test]
        public void AScriptHearsThePackagingOfTheScene()
        {
            SceneDocument scene = ScriptEditor.OpenScene("packaged");
            scene.Dirty = true;
            // The scene is saved to disk, and Save must report success, before packaging is
            // started.
            Assert.IsTrue(ScriptEditor.Host.Plugins.GetPlugin<SceneFileCommands>().Save(scene));
            ScriptEditor.Run(@"
from HdkApi.SceneEditor import SceneEditor
SceneEditor.OnPackaging += lambda scene: print('heard packaging')
SceneEditor.OnPackaged += lambda scene: print('heard packaged ' + scene.Path)
");
            // Searches every top-level menu's drop-down items for exactly one "Package Scene"
            // item.
            ScriptEditor.Host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
                .Single(i => i.Text == "Package Scene").PerformClick();
            // Polls for up to 100 × 100 ms, pumping UI messages with DoEvents, until the
            // OnPackaged line shows up in Output after the click returns.
            for (int i = 0; i < 100 && !ScriptEditor.Output.Contains("heard packaged"); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.That(ScriptEditor.Output, Does.Match(@"heard packaging\n[\s\S]*heard packaged \S*packaged\.scene"));   // the editor writes its own lines between
        }
    }
}
