/*
 * Runs Python against the object editor that the EditorStart base starts, doing the UI work inside
 * OnUi and asserting on the value it returns. The first test runs a script file from the editor's
 * Script line, saves the active document once, clears Output and clicks the script's menu item.
 * The second feeds lines straight to the Python service. NonParallelizable because both tests
 * drive the same editor and its single Output window.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Home.Editors;
using HomeObjectEditor.Tests;
using Home.ObjectEditor;
using Home.ObjectEditor.Commands;
using NUnit.Framework;
using Pridaren.Dom.Editors;

namespace HdkApiObjectEditor.Tests
{
    /// <summary>A script run from the started object editor's script command line adds a menu item and counts saves.</summary>
    [TestFixture, NonParallelizable]
    public class ScriptTests : EditorStart
    {
        /// <summary>
        /// The script keeps a list of saved objects through the OnSaved event and adds a "Scripts"
        /// menu whose "Count saves" item prints how many saves it has seen.
        /// </summary>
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
            string script = Path.Combine(m_project, "ui_example.py");
            File.WriteAllText(script, Script);
            string output = OnUi(() =>
            {
                var line = (TextBox)ObjectEditorApplication.Host.MainForm.Controls.Find("Script", true).Single();
                line.Text = "exec(open(r'" + script + "').read())";
                // OnKeyDown is protected, so reflection is used to send Enter to the script line
                // the way a key press would; setting Text alone does not run it.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(line, new object[] { new KeyEventArgs(Keys.Enter) });
                ObjectEditorApplication.Host.Plugins.GetPlugin<ObjectEditorFileCommands>().Save(DomDocument.ActiveDocument);
                ObjectEditorApplication.Host.Plugins.GetPlugin<EditorPythonService>().Clear();   // the save's validation writes there too
                ToolStripMenuItem menu = ObjectEditorApplication.Host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "Scripts");
                menu.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Count saves").PerformClick();
                return ObjectEditorApplication.Host.MainForm.Controls.Find("Output", true).Single().Text;
            });
            // A single save gives "saves: 1"; Trim removes the line end that print adds.
            Assert.AreEqual("saves: 1", output.Trim());
        }

        [Test]
        public void ALineWithAPythonErrorShowsTheErrorAndTheNextLineRuns()
        {
            string output = OnUi(() =>
            {
                var python = ObjectEditorApplication.Host.Plugins.GetPlugin<EditorPythonService>();
                python.Clear();
                // The division error is shown in Output, and the next command still runs:
                // Vector3's Y prints as 2.0, which is the line Output must end with.
                python.ProcessCommand("print(1/0)");
                python.ProcessCommand("print(Vector3(1, 2, 3).Y)");   // HdkApi.Core's Public type, imported
                return ObjectEditorApplication.Host.MainForm.Controls.Find("Output", true).Single().Text;
            });
            Assert.That(output, Does.Contain("ZeroDivisionError").And.EndWith("\n2.0\n"));
        }
    }
}
