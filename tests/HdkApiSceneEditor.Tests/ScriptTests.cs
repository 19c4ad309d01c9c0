using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HdkApi.SceneEditor;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Games.Editors;
using TestHosts;
using SceneEditor;
using SceneEditor.Tests;

namespace HdkApiSceneEditor.Tests
{
    /// <summary>A script run in the scene editor adds a menu item and counts the saves of 015's SceneFileCommands.</summary>
    [TestFixture, NonParallelizable]
    public class ScriptTests
    {
        private const string Script = @"
from HdkApi.SceneEditor import SceneEditor
from HdkApi.SceneEditor.UserInterface import MenuManager
saved = []
def on_saved(scene): saved.append(scene)
SceneEditor.OnSaved += on_saved
item = MenuManager.CreateMenuItem('Count saves')
def on_execute(sender, e): print('saves: %d' % len(saved))
item.Execute += on_execute
MenuManager.CreateMenu('Scripts').AddMenuItem(item)
";

        [Test]
        public void AScriptMenuItemReportsTheSavesItsEventSaw()
        {
            string project = SceneProject.Make();
            var host = new ApplicationHostService("HdkApiSceneEditorTests");
            var editor = new SceneConfigEditor("scene");
            var fileCommands = new SceneFileCommands();
            typeof(LevelEditorApplication).GetField("m_plugins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, host.Plugins);
            host.Plugins.Add(new LevelEditorPlugin());
            host.Plugins.Add(editor);
            host.Plugins.Add(fileCommands);
            host.Plugins.Add(new Home.Editors.ScriptCommandClient());
            host.Start();

            var python = new TestPythonService();
            string script = Path.Combine(project, "ui_example.py");
            File.WriteAllText(script, Script);
            python.LoadAssembly(typeof(HdkApi.SceneEditor.SceneEditor).Assembly);
            python.RunFile(script, false);

            DomCollection collection = editor.CreateCollection(new Uri(Path.Combine(project, "build/scenes/room.scene")), true);
            DomEditor.Repository.Add(collection);
            var scene = (SceneDocument)editor.OpenDocument(collection, false);
            editor.Activate(new Control { Tag = scene });
            scene.Dirty = true;
            Assert.IsTrue(fileCommands.Save(scene));

            ToolStripMenuItem menu = host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "Scripts");
            menu.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Count saves").PerformClick();
            Assert.AreEqual("saves: 1", python.Output.ToString().Trim());
        }
    }
}
