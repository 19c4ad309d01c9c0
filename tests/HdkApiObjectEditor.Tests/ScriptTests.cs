using System.IO;
using System.Linq;
using System.Windows.Forms;
using HdkApi.ObjectEditor;
using HomeObjectEditor.Tests;
using Home.ObjectEditor;
using Home.ObjectEditor.Commands;
using NUnit.Framework;
using Pridaren.Dom.Editors;
using TestHosts;

namespace HdkApiObjectEditor.Tests
{
    /// <summary>A script run in the started object editor adds a menu item and counts saves.</summary>
    [TestFixture, NonParallelizable]
    public class ScriptTests : EditorStart
    {
        private const string Script = @"
from HdkApi.ObjectEditor import ObjectEditor
from HdkApi.ObjectEditor.UserInterface import MenuManager
saved = []
def on_saved(obj): saved.append(obj)
ObjectEditor.OnSaved += on_saved
item = MenuManager.CreateMenuItem('Count saves')
def on_execute(sender, e): print('saves: %d' % len(saved))
item.Execute += on_execute
MenuManager.CreateMenu('Scripts').AddMenuItem(item)
";

        [Test]
        public void AScriptMenuItemReportsTheSavesItsEventSaw()
        {
            var python = new TestPythonService();
            string script = Path.Combine(m_project, "ui_example.py");
            File.WriteAllText(script, Script);
            string output = OnUi(() =>
            {
                python.LoadAssembly(typeof(ObjectEditor).Assembly);
                python.RunFile(script, false);
                ObjectEditorApplication.Host.Plugins.GetPlugin<ObjectEditorFileCommands>().Save(DomDocument.ActiveDocument);
                ToolStripMenuItem menu = ObjectEditorApplication.Host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "Scripts");
                menu.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Count saves").PerformClick();
                return python.Output.ToString();
            });
            Assert.AreEqual("saves: 1", output.Trim());
        }
    }
}
