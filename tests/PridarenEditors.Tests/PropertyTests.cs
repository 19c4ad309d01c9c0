/*
 * Tests for named properties, the property bag, undo recording, a property grid bound to an
 * editing context, and editor lookup by type name.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Collections;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Host.Internal;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Selection;

namespace PridarenEditors.Tests
{
    public class PropertyTests
    {
        public class Light : PropertyOwnerBase
        {
            public float Intensity { get; set; }
        }

        [Test]
        public void NamedPropertiesGoThroughTypeDescriptor()
        {
            var light = new Light();
            // Access by name goes through TypeDescriptor. A name the type lacks, such as "Colour"
            // on Light, throws InvalidOperationException.
            light.SetProperty("Intensity", 2.5f);
            Assert.AreEqual(2.5f, light.GetProperty("Intensity"));
            Assert.Throws<System.InvalidOperationException>(() => light.GetProperty("Colour"));
        }

        [Test]
        public void PropertyBagHoldsAddedValuesAndReportsSets()
        {
            var bag = new PropertyBag();
            bag.Add("Name", "door");
            PropertySetEventArgs set = null;
            bag.PropertySet += (s, e) => set = e;

            // Setting the value through the bag's descriptor raises PropertySet carrying the old
            // value, "door".
            System.ComponentModel.TypeDescriptor.GetProperties(bag)["Name"].SetValue(bag, "gate");

            Assert.AreEqual("gate", bag["Name"]);
            Assert.AreEqual("door", set.OldValue);
        }

        [Test]
        public void TreeAndPropertyChangesBecomeUndoableCommands()
        {
            var model = new TreeModel<string>("root");
            var recorder = new LogicalCommandRecorder<string>(new Multiselection<string>());
            // This recorder is never stored; it is created so that changes to the model reach the
            // command recorder.
            new TreeModelRecorder<string>(model, recorder);
            var light = new Light();

            // Both tree additions and the intensity change fall inside one logical command, so a
            // single Undo reverts all of them.
            recorder.DoLogicalCommand(() =>
            {
                ITree<string> child = model.CreateTree("lamp");
                model.Add(child);
                child.Add(model.CreateTree("bulb"));
                light.Intensity = 3;
                // The property change is reported by hand with old value 0 and new value 3, which
                // is what Undo and Redo restore.
                model.OnPropertySet(new PropertySetEventArgs(light, "Intensity", 0f, 3f));
            }, "Add lamp");

            recorder.CommandQueue.Undo();
            Assert.AreEqual(0, model.Count);
            Assert.AreEqual(0f, light.Intensity);
            recorder.CommandQueue.Redo();
            Assert.AreEqual("bulb", model[0][0].Value);
            Assert.AreEqual(3f, light.Intensity);
        }

        public class Lamp : Light
        {
            public string Colour { get; set; }
        }

        // edits a lamp's intensity only
        private class IntensityContext : PropertyEditingContext
        {
            public IntensityContext(object lamp) : base(new[] { lamp }) { }

            public override PropertyDescriptorCollection GetProperties()
            {
                // Only Intensity is offered, even though Lamp also has Colour.
                return new PropertyDescriptorCollection(new[] { TypeDescriptor.GetProperties(typeof(Lamp))["Intensity"] });
            }
        }

        [Test]
        public void AGridKeepsShowingTheContextsPropertiesAfterAnEdit()
        {
            var lamp = new Lamp();
            var grid = new Pridaren.Controls.PropertyEditing.PropertyGrid();
            var form = new Form();
            form.Controls.Add(grid);
            form.Show();
            grid.Bind(new IntensityContext(lamp));
            // The inner WinForms PropertyGrid is the first child control.
            var view = (PropertyGrid)grid.Controls[0];
            // an edit through the grid's row, then the refresh that the editors do after each command
            view.SelectedGridItem.PropertyDescriptor.SetValue(lamp, 4f);
            grid.RefreshProperties();

            // Climbs to the root grid item, whose first child holds the property rows.
            GridItem root = view.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            Assert.AreEqual(4f, lamp.Intensity);
            // After the refresh, the rows still list only Intensity and not Colour.
            Assert.AreEqual(new[] { "Intensity" }, root.GridItems[0].GridItems.Cast<GridItem>().Select(i => i.Label));
            Assert.AreEqual("Intensity", view.SelectedGridItem.Label);
            form.Dispose();
        }

        [Test]
        public void TypeEditorServiceFindsEditorsByTypeName()
        {
            var service = new TypeEditorService();
            var editor = new UITypeEditor();
            // The factory returns no editor for a null value.
            service.AddEditor("colour", value => value == null ? null : editor);

            Assert.AreSame(editor, service.GetEditor("colour", 1));
            Assert.IsNull(service.GetEditor("colour", null));
            // An unregistered type name gives null.
            Assert.IsNull(service.GetEditor("size", 1));
        }
    }
}
