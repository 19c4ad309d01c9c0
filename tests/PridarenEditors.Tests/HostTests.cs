/*
 * Drives the main window's menus and the control host. The Commands plug-in registers Save, Undo
 * and a "grid" toggle, and places a Notes text box in the left group, all during Init. The first
 * test starts the host, clicks menu items and opens the drop-downs, then checks the counts, the
 * check mark, the disabled Undo, the shortcut and the Notes tab. The second test holds a drag over
 * a tab and expects its page to come to the front.
 */
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Editors.Host;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace PridarenEditors.Tests
{
    public class HostTests
    {
        /// <summary>A plug-in with a Save it can do, a Grid toggle and an Undo it cannot do.</summary>
        private class Commands : CommandPlugin
        {
            /// <summary>
            /// Flipped each time the grid command runs.
            /// </summary>
            public bool Grid;
            /// <summary>
            /// Counts every command run whose tag is not "grid".
            /// </summary>
            public int Saves;

            protected override bool Init(PluginDictionary plugins)
            {
                // Nothing is registered if the base Init fails.
                if (!base.Init(plugins))
                    return false;
                CommandService.RegisterCommand(StandardCommand.FileSave, CommandVisibility.Menu, this);
                CommandService.RegisterCommand(StandardCommand.EditUndo, CommandVisibility.Menu, this);
                // The "Show/Grid" path puts Grid in a Show submenu under View, which the test
                // reaches as View, item 0, item 0.
                CommandService.RegisterCommand("grid", StandardMenu.View, null, "Show/Grid", "Grid",
                    Keys.None, null, CommandVisibility.ToolbarAndMenu, this);
                plugins.GetPlugin<IControlHostService>().RegisterControl(new TextBox { Name = "Notes", Text = "typed lines" }, StandardControlGroup.Left, null);
                return true;
            }

            /// <summary>
            /// Every tag can run except EditUndo, which is why Undo shows disabled.
            /// </summary>
            public override bool CanDoCommand(object tag) { return !Equals(tag, StandardCommand.EditUndo); }

            public override void DoCommand(object tag)
            {
                if (Equals(tag, "grid"))
                    Grid = !Grid;
                else
                    Saves++;
            }

            /// <summary>
            /// Only the grid command gets a check mark, and only while Grid is true.
            /// </summary>
            public override void UpdateCommand(object tag, CommandState state) { state.Check = Equals(tag, "grid") && Grid; }
        }

        [Test]
        public void MainWindowMenusRunRegisteredCommands()
        {
            var host = new ApplicationHostService("HostTests");
            var commands = new Commands();
            host.Plugins.Add(commands);
            host.Start();
            host.MainForm.Show();

            MenuStrip menus = host.MainForm.MainMenuStrip;
            Assert.AreEqual(new[] { "&File", "&Edit", "&View" }, new[] { menus.Items[0].Text, menus.Items[1].Text, menus.Items[2].Text });
            var file = (ToolStripMenuItem)menus.Items[0];
            var edit = (ToolStripMenuItem)menus.Items[1];
            var grid = (ToolStripMenuItem)((ToolStripMenuItem)((ToolStripMenuItem)menus.Items[2]).DropDownItems[0]).DropDownItems[0];

            // The first File item is Save, so this makes Saves 1.
            file.DropDownItems[0].PerformClick();
            grid.PerformClick();
            // Each menu is opened before the assertions read the items' Checked and Enabled
            // states.
            edit.ShowDropDown();
            file.ShowDropDown();
            ((ToolStripMenuItem)menus.Items[2]).ShowDropDown();

            Assert.AreEqual(1, commands.Saves);
            Assert.IsTrue(commands.Grid);
            Assert.IsTrue(grid.Checked);
            Assert.IsFalse(edit.DropDownItems[0].Enabled);
            // FileSave is expected to carry the standard Ctrl+S shortcut.
            Assert.AreEqual(Keys.Control | Keys.S, ((ToolStripMenuItem)file.DropDownItems[0]).ShortcutKeys);
            Assert.AreEqual("Notes", FindTab(host.MainForm, "Notes"));
            host.MainForm.Hide();
        }

        [Test]
        public void ADragHeldOverATabBringsItsPageToTheFront()
        {
            var form = new Form();
            var host = new ControlHostService(form);
            var sources = new Panel { Name = "Sound Sources" };
            var properties = new Panel { Name = "Properties" };
            // Both panels are expected to share one TabControl, with properties on tab 1.
            host.RegisterControl(sources, StandardControlGroup.Left1, null);
            host.RegisterControl(properties, StandardControlGroup.Left, null);
            form.Show();
            var area = (TabControl)sources.Parent.Parent;
            System.Drawing.Rectangle tab = area.GetTabRect(1);
            // The centre of tab 1 is converted to screen coordinates, which is what DragEventArgs
            // carries.
            System.Drawing.Point over = area.PointToScreen(new System.Drawing.Point(tab.X + tab.Width / 2, tab.Y + tab.Height / 2));
            // OnDragOver is protected, so it is invoked through reflection.
            typeof(Control).GetMethod("OnDragOver", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(area, new object[] { new DragEventArgs(new DataObject("rain"), 1, over.X, over.Y, DragDropEffects.All, DragDropEffects.None) });

            Assert.AreSame(properties.Parent, area.SelectedTab);
            form.Close();
        }

        /// <summary>
        /// Searches depth-first for a TabPage with the given text, returning that text or null if
        /// none exists.
        /// </summary>
        private static string FindTab(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is TabPage && control.Text == text)
                    return text;
                string found = FindTab(control, text);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
