using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using HdkApi.SceneEditor;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Games.Editors;
using Sce.Atf.Applications;
using SceneEditor;

namespace HdkApiSceneEditor.Tests
{
    /// <summary>A script run in the scene editor adds a menu item and counts the saves of 015's SceneFileCommands.</summary>
    [TestFixture, NonParallelizable]
    public class ScriptTests
    {
        private class TestPythonService : BasicPythonService
        {
            public readonly StringBuilder Output = new StringBuilder();
            public override void Print(string message) { Output.Append(message); }
            public override void PrintError(string message) { Output.Append(message); }
            public override void PrintMessage(string message) { Output.Append(message); }
            public override void Clear() { }
            public override void Focus() { }
            public override void ProcessHelpCommand(string command) { }
        }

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
            // a tools tree with the project beside it, as SceneEditor.Tests starts the editor
            string top = Path.Combine(Path.GetTempPath(), "hdkscenetests" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(top, "Tools"), project = Path.Combine(top, "project");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            Directory.CreateDirectory(Path.Combine(project, "build/scenes"));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"External\" /><ProjectRoots><Path>[HDKRoot]/../project/</Path></ProjectRoots>" +
                "<SourceControl>None</SourceControl><SceneVersion>1.3.0</SceneVersion></HomeToolsConfig>");
            Home.Core.FileUtils.Primer.Initialise(tools);
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(TestContext.CurrentContext.TestDirectory, "Schema") + "/");
            DomSchemaRegistry.Load("sceneeditor.xsd");
            DomXmlPersister.ResourceRoot = Home.Core.PathUtils.Simplify(Home.Core.PathUtils.GetProjectRoot());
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
