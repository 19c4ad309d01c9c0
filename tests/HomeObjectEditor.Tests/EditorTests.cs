using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Home.Object;
using Home.ObjectEditor;
using Home.ObjectEditor.Commands;
using NUnit.Framework;
using Pridaren.Dom.Editors;

namespace HomeObjectEditor.Tests
{
    /// <summary>Each test runs a job of the editor that EditorStart starts.</summary>
    [TestFixture, NonParallelizable]
    public class EditorTests : EditorStart
    {
        [Test]
        public void OpeningAnObjectBindsTheTreeAndOverview()
        {
            Assert.AreEqual(m_chair, OnUi(() => ObjectEditorApplication.Editor.CurrentObject.Uuid));
            Assert.Greater(OnUi(() => ObjectEditorApplication.Editor.TreeLister.Nodes.Count), 0);
        }

        [Test]
        public void SaveWritesTheObjectAndItsValidationLog()
        {
            string[] rows = null;
            string objectFile = OnUi(() =>
            {
                ObjectDocumentEditor editor = ObjectEditorApplication.Editor;
                // The header is selected in the grid before it is edited, so the grid is showing
                // the header when the save happens.
                editor.PropertyGrid.SelectItem(editor.CurrentObject.GetComponent("header"));
                // The edit goes through an EditProperty command, from "" to "Ann", rather than a
                // direct setter.
                new EditProperty(editor.CurrentObject.GetComponent("header"), "author", "", "Ann").Do();
                editor.Plugins.GetPlugin<ObjectEditorFileCommands>().Save(DomDocument.ActiveDocument);
                // the grid still shows the header's fields
                System.Windows.Forms.GridItem root = editor.PropertyGrid.SelectedGridItem;
                // Walks up from the selected row to the grid's root item.
                while (root.Parent != null)
                    root = root.Parent;
                // Collects the labels two levels below the root: the property rows inside each
                // top-level group.
                rows = root.GridItems.Cast<System.Windows.Forms.GridItem>().SelectMany(c => c.GridItems.Cast<System.Windows.Forms.GridItem>()).Select(i => i.Label).ToArray();
                return editor.CurrentObject.ObjectFileUri.LocalPath;
            });
            StringAssert.Contains(">Ann<", File.ReadAllText(objectFile));
            // After the save the grid must still list the header's own fields, with no "Comparer"
            // row.
            Assert.That(rows, Has.Member("author").And.No.Member("Comparer"));
            // The validation log is written into the same folder as the object file.
            Assert.IsTrue(File.Exists(Path.Combine(Path.GetDirectoryName(objectFile), ObjectManager.ValidationsFilename)));
        }

        [Test]
        public void HeaderNameIsChosenFromTheLocalisedItems()
        {
            // The first choice is empty; the rest are the references of the object's localised
            // items.
            CollectionAssert.AreEqual(new[] { "", "chair_name" }, OnUi(() => Choices(Shown("header"), "name")));
        }

        [Test]
        public void FurnitureModelIsChosenFromTheResources()
        {
            CollectionAssert.AreEqual(new[] { "", "chair.mdl" }, OnUi(() => Choices(Shown("furniture"), "model")));
        }

        [Test]
        public void MapFormatIsChosenFromItsValues()
        {
            string[] choices = OnUi(() =>
            {
                // Builds a new clothing object and nests bags down to a map: model from the
                // component's "models" list, material from that model's "materials", map from that
                // material's "maps".
                IObjectDef shirt = ObjectManager.Instance.CreateObject();
                shirt.AddComponent(shirt.CreateComponent("clothing"));
                ObjectBag model = shirt.AddObjectBag("model", (ObjectList)shirt.GetComponent("clothing").GetData("models"));
                ObjectBag material = shirt.AddObjectBag("material", (ObjectList)model["materials"]);
                ObjectBag map = shirt.AddObjectBag("map", (ObjectList)material["maps"]);
                ObjectEditorApplication.Editor.PropertyGrid.SelectItem(map);
                return Choices(ObjectEditorApplication.Editor.PropertyGrid.SelectedObject, "format");
            });
            CollectionAssert.AreEqual(new[] { "generated", "resource" }, choices);
        }

        [Test]
        public void AddListItemNamesTheSelectedListsItem()
        {
            string[] texts = OnUi(() =>
            {
                IObjectDef shirt = ObjectManager.Instance.CreateObject();
                shirt.AddComponent(shirt.CreateComponent("clothing"));
                ObjectEditorApplication.Editor.PropertyGrid.SelectItem((ObjectList)shirt.GetComponent("clothing").GetData("models"));
                // Menu text may carry an "&" mnemonic marker, so it is stripped before comparing.
                ToolStripMenuItem menu = ObjectEditorApplication.Host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text.Replace("&", "") == "Object");
                // The drop-down is opened and closed once before its items are read, so any items
                // set up when it opens are present.
                menu.ShowDropDown();
                menu.HideDropDown();
                return menu.DropDownItems.OfType<ToolStripMenuItem>().Select(m => m.Text).ToArray();
            });
            Assert.That(texts, Has.Member("Add model"));
        }

        [Test]
        public void FurnitureApplianceHasItsCategory()
        {
            Assert.AreEqual("Furniture Specific", OnUi(() => ((ICustomTypeDescriptor)Shown("furniture")).GetProperties()["appliance"].Category));
        }

        [Test]
        public void FurnitureCategoryIsTheMetadataItemThatTheDccFacadeEdits()
        {
            // the DCC object editor's furniture facade reads its category and appliance lists here
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../050_HomeDccObjectIds/config/HomeIds.xml"), Path.Combine(m_tools, "config/HomeIds.xml"), true);
            // "Config" is a separate folder from "config" on a case-sensitive disk;
            // Localisation.xml is written under the capitalised name.
            Directory.CreateDirectory(Path.Combine(m_tools, "Config"));
            File.WriteAllText(Path.Combine(m_tools, "Config/Localisation.xml"), "<Localisation />");
            string[] seen = OnUi(() =>
            {
                ObjectDocumentEditor editor = ObjectEditorApplication.Editor;
                IObjectDef chair = editor.CurrentObject;
                var facade = new Home.Object.Controls.Facade.FurnitureFacade();
                ((Home.Object.Controls.IObjectFacade)facade).Attach(chair.Uuid, new Home.Dcc.Object.SceneInfo(Path.Combine(m_project, "art/chair/chair.max"), "HomeIpc"));
                // The category is set through the facade first, so the grid row should already
                // show "Seating".
                facade.Category = "Seating";
                editor.PropertyGrid.SelectItem(chair.Metadata);
                object shown = editor.PropertyGrid.SelectedObject;
                PropertyDescriptorCollection rows = ((ICustomTypeDescriptor)shown).GetProperties();
                // Records the row count and the first row's name and value before the edit, for
                // example "1 furniture = Seating".
                string before = rows.Count + " " + rows[0].Name + " = " + rows[0].GetValue(shown);
                // Edits the row through the grid's command, then reads the category back through
                // the facade to show that both go through the same metadata item.
                new EditProperty(chair.Metadata, rows[0].Name, "Seating", "Tables").Do();
                return new[] { before, facade.Category };
            });
            CollectionAssert.AreEqual(new[] { "1 furniture = Seating", "Tables" }, seen);
        }

        /// <summary>What the grid shows for a component of the open object, once selected in it.</summary>
        private static object Shown(string component)
        {
            ObjectDocumentEditor editor = ObjectEditorApplication.Editor;
            editor.PropertyGrid.SelectItem(editor.CurrentObject.GetComponent(component));
            return editor.PropertyGrid.SelectedObject;
        }

        /// <summary>The names that the property's drop-down editor offers.</summary>
        private static string[] Choices(object shown, string property)
        {
            PropertyDescriptor descriptor = ((ICustomTypeDescriptor)shown).GetProperties()[property];
            DropDownService service = new DropDownService();
            ((UITypeEditor)descriptor.GetEditor(typeof(UITypeEditor))).EditValue(null, service, descriptor.GetValue(shown));
            return service.Names;
        }

        private class DropDownService : IWindowsFormsEditorService, IServiceProvider
        {
            public string[] Names;
            /// <summary>
            /// Only the editor service is supplied; every other request gets null.
            /// </summary>
            public object GetService(Type type) { return type == typeof(IWindowsFormsEditorService) ? this : null; }
            /// <summary>
            /// The control is taken to be a ListBox of strings; the cast throws for any other
            /// control or item type.
            /// </summary>
            public void DropDownControl(Control control) { Names = ((ListBox)control).Items.Cast<string>().ToArray(); }
            public void CloseDropDown() { }
            /// <summary>
            /// Any dialog the editor asks for is treated as cancelled.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
        }

        [Test]
        public void DeletingAComponentIsUndone()
        {
            bool[] has = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                DeleteItem delete = new DeleteItem(o.GetComponent("furniture"), false);
                delete.Do();
                // Checks the component is gone after Do and back after Undo, giving { false, true
                // }.
                bool afterDelete = o.Components.ContainsKey("furniture");
                delete.Undo();
                return new[] { afterDelete, o.Components.ContainsKey("furniture") };
            });
            CollectionAssert.AreEqual(new[] { false, true }, has);
        }

        [Test]
        public void AGameSpawnerIsAddedWithoutTheOtherKindsMemberAndStaysSoOnceReopened()
        {
            // Runs the same flow twice, once answering "arcade" and once answering "mini game".
            foreach (bool arcade in new[] { true, false })
            {
                string members = OnUi(() =>
                {
                    IObjectDef o = ObjectManager.Instance.CreateObject();
                    // answers Add Component with the game spawner, then the arcade-or-mini-game question
                    var answer = new System.Windows.Forms.Timer { Interval = 100 };
                    answer.Tick += (s, e) =>
                    {
                        // OpenForms is copied to an array first, because clicking a button can
                        // close a form and change the collection during the loop.
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                        {
                            if (form is AddComponentForm)
                            {
                                ListBox list = (ListBox)form.Controls.Find("AddComponentListBox", true)[0];
                                // Single throws unless exactly one listed definition is
                                // "game_spawner".
                                list.SelectedItem = list.Items.Cast<ComponentDefinition>().Single(d => d.Component == "game_spawner");
                                ((Button)form.Controls.Find("AddButton", true)[0]).PerformClick();
                            }
                            else if (form is AddComponentOptionsForm)
                            {
                                ((RadioButton)form.Controls.Find(arcade ? "radioButtonArcade" : "radioButtonMini", true)[0]).Checked = true;
                                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
                            }
                        }
                    };
                    answer.Start();
                    new AddComponent(o).Do();
                    // The timer is stopped once Do returns, so later tests' forms are not
                    // answered.
                    answer.Stop();
                    o.Write();
                    // Clearing the cache makes GetObject read the written file, so the check
                    // covers what was stored.
                    ObjectManager.Instance.ClearCache(o.Uuid);
                    ObjectComponent spawner = ObjectManager.Instance.GetObject(o.Uuid).GetComponent("game_spawner");
                    // For the arcade case this gives "arcade game_type: arcade". Keys are sorted
                    // so the order is fixed.
                    return string.Join(" ", spawner.GetData().Keys.OrderBy(k => k)) + ": " + spawner.GetData("game_type");
                });
                Assert.AreEqual(arcade ? "arcade game_type: arcade" : "game_type mini_game: mini_game", members);
            }
        }

        [Test]
        public void PastingALocalisedItemRenamesTheCopy()
        {
            string[] references = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                // Clones "chair_name" into the same object, so the copy's reference clashes with
                // the original's.
                IParentable copy = ((IObjectClonable)o.GetLocalisedItem("chair_name")).Clone(o);
                new PasteItem(null, copy).Do();
                return o.LocalisedItems.Select(i => i.Reference).ToArray();
            });
            // The pasted copy is renamed by adding a number, giving "chair_name1".
            CollectionAssert.Contains(references, "chair_name1");
        }

        [Test]
        public void PastingAListOntoAComponentInsertsAList()
        {
            object[] seen = OnUi(() =>
            {
                ObjectComponent furniture = ObjectEditorApplication.Editor.CurrentObject.GetComponent("furniture");
                ObjectList copied = (ObjectList)furniture.GetData("seats");
                PasteItem paste = new PasteItem(furniture, copied);
                paste.Do();
                // Returns the "seats" data after the paste, the paste's copy and the original
                // list.
                return new[] { furniture.GetData("seats"), paste.Copied, copied };
            });
            Assert.IsInstanceOf<ObjectList>(seen[0]);
            // After the paste, the component's "seats" is the command's copy and a different
            // instance from the list that was passed in.
            Assert.AreSame(seen[0], seen[1]);
            Assert.AreNotSame(seen[2], seen[1]);
        }

        [Test]
        public void ResourceOverridesAreWrittenAndTheirDeleteIsUndone()
        {
            string resources = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                ObjectLocalResource model = (ObjectLocalResource)o.GetResource(o.Resources[0].Name);
                // The last two arguments are written as min_age 12 and parental_control_level 3,
                // as the final assert shows.
                ResourceOverride german = new ResourceOverride("de-DE", "furniture/chair_de.mdl", 12, 3);
                model.AddResourceOverride(german);
                DeleteResourceOverride delete = new DeleteResourceOverride(model, german, false);
                // Two Do/Undo rounds check that undo can be repeated; the override stays in place
                // before the write.
                delete.Do();
                delete.Undo();
                delete.Do();
                delete.Undo();
                // the override list comes back in front, its rows shown, beside the properties
                Assert.IsTrue(ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Visible);
                Assert.IsTrue(ObjectEditorControlHost.GetControl<PropertyContainer>().Visible);
                o.Write();
                return File.ReadAllText(o.ResourceFileUri.LocalPath);
            });
            StringAssert.Contains("<override locale=\"de-DE\" file=\"furniture/chair_de.mdl\" min_age=\"12\" parental_control_level=\"3\"", resources);
        }
    
        [Test]
        public void PreviewOnTargetStartsTheRunToolWithTheObject()
        {
            // The run tool is put in an "sn" folder beside the tools folder, and SN_PS3_PATH
            // points at it.
            string sn = Path.Combine(Path.GetDirectoryName(m_tools), "sn");
            Directory.CreateDirectory(Path.Combine(sn, "bin"));
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "ps3run.exe"), Path.Combine(sn, "bin/ps3run.exe"));
            Environment.SetEnvironmentVariable("SN_PS3_PATH", sn);
            OnUi(() => { ObjectEditorApplication.Host.Plugins.GetPlugin<ObjectCommands>().DoCommand(ObjectCommands.Command.kViewOnPS3); return 0; });
            string log = Path.Combine(sn, "bin/ps3run.log");
            // Waits up to 100 × 100 ms, about ten seconds, for the run tool to write its log.
            for (int i = 0; i < 100 && !File.Exists(log); i++) Thread.Sleep(100);
            StringAssert.Contains("--object " + m_chair + " --context furniture", File.ReadAllText(log));
        }

        [Test]
        public void ImportingLocalisationSetsThePhrasesOfTheTable()
        {
            string table = Path.Combine(m_project, "phrases.xml");
            // In each PHRASE, the "REF" text names the localised item and each locale id carries
            // its translation, here fr-FR.
            File.WriteAllText(table, "<PHRASES><PHRASE><TEXT ID=\"REF\">chair_name</TEXT><TEXT ID=\"fr-FR\">Chaise</TEXT></PHRASE></PHRASES>");
            Home.Localisation.Localisation phrases = new Home.Localisation.Localisation();
            phrases.LoadLocalisationsFromFile(table);
            string french = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                LocalisationExport.LocalisationExportCommandClient.Import(o, phrases);
                return o.GetLocalisedItem("chair_name").GetLocalisedPhrase("fr-FR");
            });
            Assert.AreEqual("Chaise", french);
        }
    }
}
