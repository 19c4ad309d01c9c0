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
            // one editor for all the script tests: the script API binds to the editor's plug-ins once
            ApplicationHostService host = ScriptEditor.Host;
            var fileCommands = host.Plugins.GetPlugin<SceneFileCommands>();
            ScriptEditor.Run(Script);

            SceneDocument scene = ScriptEditor.OpenScene("room");
            scene.Dirty = true;
            Assert.IsTrue(fileCommands.Save(scene));

            ToolStripMenuItem menu = host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "Scripts");
            host.Plugins.GetPlugin<Home.Editors.EditorPythonService>().Clear();   // the save's validation writes there too
            menu.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Count saves").PerformClick();
            Assert.AreEqual("saves: 1", ScriptEditor.Output.Trim());
        }
    }
}
