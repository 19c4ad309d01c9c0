/*
 * Drives the scene editor through its real plug-ins and main window. A one-time setup makes a
 * project, reuses or creates the process-wide application host, adds the editor, view, lister,
 * palette and Mode menu plug-ins, and shows the main form. Each test opens a scene through Open
 * and changes it the way a user would: palette drops, Project tree commands, property grid
 * editors, drops on grid rows. It then checks the model, the drawing or the saved file, and closes
 * the document. Protected WinForms handlers and private fields are reached through reflection.
 * Tests share the host, view and palette, so each closes its scene and some put the mode or the
 * active context back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Host;
using Pridaren.Editors.Services;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using SceneEditor.Controls;
using SceneEditor.Graphics;
using TreeNode = Sce.Atf.Controls.TreeControl.Node;

// a namespace of its own: the fixture runs after SceneFileTests, whose plug-ins it shares (the plug-ins are process-wide)
namespace SceneEditor.Tests.Views
{
    /// <summary>The design view, the listers, the palette and the Mode menu of the scene editor, in its window.</summary>
    [TestFixture, NonParallelizable]
    public class DesignViewTests
    {
        /// <summary>
        /// Project root from SceneProject.Make; the scene, sound, model and object paths in the
        /// tests are built under it.
        /// </summary>
        private string m_project;
        /// <summary>
        /// This can be the host an earlier fixture created, because the plug-in dictionary is a
        /// process-wide singleton.
        /// </summary>
        private ApplicationHostService m_host;
        private SceneConfigEditor m_editor;
        private SceneDesignView m_view;
        private ScenePalette m_palette;

        [OneTimeSetUp]
        public void StartEditor()
        {
            m_project = SceneProject.Make();
            // the host that an earlier fixture made, else a new one (its services are the ones the plug-ins find)
            m_host = Pridaren.Collections.Singleton<Pridaren.Editors.Plugins.PluginDictionary>.Instance.TryGetPlugin<ApplicationHostService>()
                ?? new ApplicationHostService("DesignViewTests");
            // LevelEditorApplication keeps its plug-ins in a private static field, and setting it
            // to this host's collection makes lookups through that field find the plug-ins added
            // here.
            typeof(LevelEditorApplication).GetField("m_plugins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_host.Plugins);
            m_editor = SceneProject.Plugin(m_host.Plugins, () => new SceneConfigEditor("scene"));
            SceneProject.Plugin(m_host.Plugins, () => new LevelEditorPlugin());
            SceneProject.Plugin(m_host.Plugins, () => new EditorShell.EditorShell());
            // m_palette and m_view are assigned inside the array, so the tests drive the same
            // instances the host holds.
            foreach (var plugin in new Pridaren.Editors.Plugins.IPlugin[] { new RenderContextService(), new PickModeService(),
                new ShowCommands(), new SceneLister(), m_palette = new ScenePalette(), new TypeDropConverter(), m_view = new SceneDesignView(),
                new AssetLister(), new SceneEditor.Sound.BankLister(), new ContentTypeService() })
                m_host.Plugins.Add(plugin);
            // the Mode menu (an internal plug-in, as the program adds it)
            m_host.Plugins.Add((Pridaren.Editors.Plugins.IPlugin)Activator.CreateInstance(
                typeof(LevelEditorApplication).Assembly.GetType("SceneEditor.Modes.SceneEditorModePlugin"), true));
            // Both internal plug-ins are created by type name from the application's assembly,
            // with nonPublic set so that their non-public constructors can be used.
            m_host.Plugins.Add((Pridaren.Editors.Plugins.IPlugin)Activator.CreateInstance(typeof(LevelEditorApplication).Assembly.GetType("SceneEditor.SceneAssetCommands"), true));
            // the velvabex schema and plug-in, as the editor's start loads them
            MdlXmlPersister.Namespace = DomSchemaRegistry.Load("velvabex.xsd").TargetNamespace;
            // The persister's namespace comes from the loaded velvabex schema, and the model tests
            // build their velvabex files with this same namespace.
            SceneProject.Plugin(m_host.Plugins, () => new Pridaren.Velvabex.VelvabexPlugin());
            // Start runs after every plug-in is added; the form is then shown and activated so the
            // view's controls can take focus.
            m_host.Start();
            m_host.MainForm.Show();
            m_host.MainForm.Activate();
        }

        [OneTimeTearDown]
        public void StopEditor()
        {
            // The form is only hidden, so a later fixture that finds this host can use it again.
            m_host.MainForm.Hide();
        }

        /// <summary>Opens a new scene and shows the design view's tab, as a click on it does.</summary>
        private SceneDocument Open(string name)
        {
            // Each test passes its own file name, so saved scenes in build/scenes don't overwrite
            // one another.
            DomCollection collection = m_editor.CreateCollection(new Uri(Path.Combine(m_project, "build/scenes/" + name)), true);
            // The collection goes into the shared DomEditor repository before OpenDocument builds
            // the scene over it.
            DomEditor.Repository.Add(collection);
            var scene = (SceneDocument)m_editor.OpenDocument(collection, false);
            // Showing the view's control through the host service and then pumping messages brings
            // its tab forward before Select runs.
            m_host.Plugins.GetPlugin<IControlHostService>().Show(m_view.ActiveControl);
            Application.DoEvents();
            // under Xvfb the form is never the active window, so focus alone raises no Enter; a click selects the control
            m_view.ActiveControl.Select();
            return scene;
        }

        /// <summary>
        /// Builds a game object of the type, constructs it, gives it a default name and adds it
        /// through the recorder's logical command. The clean-scene test relies on this: the scene
        /// is dirty after Add.
        /// </summary>
        private static DomObject Add(SceneDocument scene, DomComplexType type)
        {
            IGameObjectFolder objects = scene.Game.GetFolder<IGameObjectFolder>();
            var added = new DomObject(Pridaren.Games.Editors.Internal.GameObjectFolder.GameObjectElement, type);
            added.Construct();
            Annotations.SetDefaultName(added);
            scene.Recorder.DoLogicalCommand(() => objects.GameObjects.Add(added.CreateInterface<IGameObject>()), "Add");
            return added;
        }

        /// <summary>
        /// Matches the top menu with '&amp;' accelerators removed and the item by its exact text,
        /// so Single throws if either is missing or repeated. The drop-down is shown and hidden
        /// first, so items filled or updated on opening are read in their current state.
        /// </summary>
        private ToolStripMenuItem MenuItem(string menu, string item)
        {
            var top = m_host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text.Replace("&", "") == menu);
            top.ShowDropDown();
            top.HideDropDown();
            return top.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == item);
        }

        /// <summary>
        /// Invokes a protected drag handler by name. The point is converted to screen coordinates
        /// as DragEventArgs expects, and keyState 1 is the left mouse button held down.
        /// </summary>
        private static void Drag(DesignControl control, string handler, IDataObject data, Point point)
        {
            Point screen = control.PointToScreen(point);
            var e = new DragEventArgs(data, 1, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        [Test]
        public void TheDesignViewShowsTheSceneAndTakesTheViewCommands()
        {
            SceneDocument scene = Open("design.scene");
            DomObject region = Add(scene, CircleRegion.Type);
            scene.Selection.Set(new Pridaren.Collections.Path<DomObject>(region.GetPath()));

            DesignControl control = m_view.ActiveControl;
            Assert.IsTrue(control.Visible);
            // The tab shows the path with '*' because the added region is not yet saved.
            Assert.AreEqual(scene.PathName + "*", control.Parent.Text);
            // Open selected the view's control, which made the view the active command context.
            Assert.AreSame(m_view, CommandContext.ActiveContext);
            Assert.IsTrue(MenuItem("View", "Fit in Active View").Enabled);
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void APaletteTypeDraggedIntoTheDesignViewFollowsTheMouseAndIsSaved()
        {
            SceneDocument scene = Open("drop.scene");
            DesignControl control = m_view.ActiveControl;
            var data = new DataObject(new[] { CircleRegion.Type });
            Drag(control, "OnDragEnter", data, new Point(10, 10));
            // The first DragOver, at a quarter of the width, puts a ghost object in the scene, and
            // the second, at three quarters, has to move it.
            Drag(control, "OnDragOver", data, new Point(control.Width / 4, control.Height / 2));
            // The ghost is already in the folder during the drag, so Single finds it before the
            // drop.
            IRenderableNode ghost = scene.Game.GetFolder<IGameObjectFolder>().GameObjects.Single().As<IRenderableNode>();
            Pridaren.VectorMath.Vec3F first = ghost.Translation;
            Drag(control, "OnDragOver", data, new Point(control.Width * 3 / 4, control.Height / 2));
            Pridaren.VectorMath.Vec3F moved = ghost.Translation;
            // The drop is at the same point as the last DragOver, so the dropped object should
            // keep the moved translation.
            Drag(control, "OnDragDrop", data, new Point(control.Width * 3 / 4, control.Height / 2));

            Assert.AreNotEqual(first, moved);
            IGameObject dropped = scene.Game.GetFolder<IGameObjectFolder>().GameObjects.Single();
            Assert.AreEqual("Circle Region", dropped.InternalObject.GetAttribute("name"));
            Assert.AreEqual(moved, dropped.As<IRenderableNode>().Translation);
            Assert.AreSame(dropped.InternalObject, scene.Selection.LastSelected.Last);
            scene.Write();
            // Each coordinate is written with the round-trip format and the invariant culture, so
            // a value such as 0.25 reads "0.25" and never "0,25". The three are joined by spaces
            // as the saved file is expected to hold them.
            string translate = string.Join(" ", new[] { moved.X, moved.Y, moved.Z }.Select(f => f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
            Assert.That(File.ReadAllText(scene.PathName), Does.Contain("circleRegionType").And.Contain(translate));
            m_editor.CloseDocument(scene);
        }

        /// <summary>Draws the view as its paint does, raising what a renderer throws (Mono's paint would show a red cross).</summary>
        private static void Paint(Control control)
        {
            // OnPaint is called directly with a graphics from CreateGraphics, so a renderer's
            // exception reaches the test wrapped in a TargetInvocationException.
            using (System.Drawing.Graphics graphics = control.CreateGraphics())
                typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new PaintEventArgs(graphics, control.ClientRectangle) });
        }

        [Test]
        public void EveryPaletteItemIsDroppedIntoTheDesignViewSelectedMovedSavedAndOpenedAgain()
        {
            SceneDocument scene = Open("palette.scene");
            DesignControl control = m_view.ActiveControl;
            // Design Mode's palette (an earlier fixture's host started before the mode menu was added: the menu fills it)
            MenuItem("Mode", "Audio Mode").PerformClick();
            // Clicking Audio Mode and then Design Mode makes the Mode plug-in refill the palette
            // with Design Mode's categories.
            MenuItem("Mode", "Design Mode").PerformClick();
            var types = new List<DomComplexType>();
            // The tags of the palette's leaf nodes are the DomComplexTypes that a drop carries as
            // its data.
            foreach (TreeNode category in m_palette.TreeControl.Root.Children)
            {
                category.Expanded = true;
                types.AddRange(category.Children.Select(n => (DomComplexType)n.Tag));
            }
            // If these types are missing, the test fails here instead of the loop below running
            // over fewer types.
            Assert.That(types.Select(t => t.Name.Name), Has.Member("arcadeGameType").And.Member("videoScreenType").And.Member("soundZone2Type").And.Member("soundPortalType"));
            foreach (DomComplexType type in types)
            {
                var data = new DataObject(new[] { type });
                Drag(control, "OnDragEnter", data, new Point(10, 10));
                Drag(control, "OnDragOver", data, new Point(control.Width / 4, control.Height / 2));
                // Earlier drops stay in the folder, so Last is the ghost this drag just added.
                IRenderableNode ghost = scene.Game.GetFolder<IGameObjectFolder>().GameObjects.Last().As<IRenderableNode>();
                Pridaren.VectorMath.Vec3F first = ghost.Translation;
                Drag(control, "OnDragOver", data, new Point(control.Width * 3 / 4, control.Height / 2));
                Drag(control, "OnDragDrop", data, new Point(control.Width * 3 / 4, control.Height / 2));
                // The drop selects the new object, so the end of the last selected path is that
                // object.
                DomObject dropped = scene.Selection.LastSelected.Last;
                Assert.AreEqual(type, dropped.Type);
                // The type name is the failure message, so it names the palette item that did not
                // move.
                Assert.AreNotEqual(first, dropped.CreateInterface<IRenderableNode>().Translation, type.Name.Name);
                // Painting after each drop makes a renderer that throws for this type fail in that
                // same pass of the loop.
                Paint(control);
            }
            // Audio Mode draws the sound objects (a portal's zones, a zone's subzones)
            MenuItem("Mode", "Audio Mode").PerformClick();
            Paint(m_view.ActiveControl);
            // Back to Design Mode, the palette state that the other tests use.
            MenuItem("Mode", "Design Mode").PerformClick();
            scene.Write();
            m_editor.CloseDocument(scene);

            // The scene is opened again from disk with false, over the existing file, and the read
            // types must equal the dropped types in drop order.
            var opened = (SceneDocument)m_editor.OpenDocument(m_editor.CreateCollection(new Uri(scene.PathName), false), true);
            Assert.That(opened.Game.GetFolder<IGameObjectFolder>().GameObjects.Select(o => o.InternalObject.Type), Is.EqualTo(types));
            m_editor.CloseDocument(opened);
        }

        /// <summary>Adds a child of the element to the object, as the Project tree's menu item "Add (element)" does.</summary>
        private void AddInProjectTree(SceneDocument scene, DomObject parent, string element)
        {
            // The parent is selected and the tree control activated, so the popup tags are the
            // ones the Project tree's menu offers for that parent.
            scene.Selection.Set(new Pridaren.Collections.Path<DomObject>(parent.GetPath()));
            SceneLister lister = m_host.Plugins.GetPlugin<SceneLister>();
            lister.Activate(lister.TreeControl);
            // Pairs each command plug-in with each of its popup tags and keeps the one whose meta
            // element has the given name. Single throws if no plug-in or several plug-ins offer
            // it.
            var add = m_host.Plugins.GetPlugins<ICommandPlugin>().SelectMany(p => p.GetPopupCommandTags(lister, null).Select(t => Tuple.Create(p, t)))
                .Single(c => c.Item2 is DomMetaElement && ((DomMetaElement)c.Item2).Name == element);
            ((ICommandClient)add.Item1).DoCommand(add.Item2);
            // Makes the design view the active context again after the lister took it.
            m_view.Activate(m_view.ActiveControl);
        }

        [Test]
        public void SpeechesAddedToAnNpcAreNumberedFromZeroAndSaved()
        {
            SceneDocument scene = Open("npc.scene");
            DomObject npc = Add(scene, Npc.Type);
            AddInProjectTree(scene, npc, "speech");
            AddInProjectTree(scene, npc, "speech");
            // Two adds give indexes 0 and 1 in child order, and the same check after reopening
            // shows they are written and read back.
            Assert.That(npc.GetChildren(Npc.DialogueElement).Select(s => s.GetAttribute("index")), Is.EqualTo(new[] { 0, 1 }));
            scene.Write();
            m_editor.CloseDocument(scene);

            var opened = (SceneDocument)m_editor.OpenDocument(m_editor.CreateCollection(new Uri(scene.PathName), false), true);
            DomObject read = opened.Game.GetFolder<IGameObjectFolder>().GameObjects.Single().InternalObject;
            Assert.That(read.GetChildren(Npc.DialogueElement).Select(s => s.GetAttribute("index")), Is.EqualTo(new[] { 0, 1 }));
            m_editor.CloseDocument(opened);
        }

        [Test]
        public void ASoundPortalsZoneSlotClickedInTheProjectTreeSelectsNothing()
        {
            SceneDocument scene = Open("portal.scene");
            DomObject portal = Add(scene, SceneEditor.Sound.SoundPortal.Type);
            AddInProjectTree(scene, portal, "zone");
            // Pumps messages for one second so the lister's timed update shows the new zone slot.
            for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end; )
                Application.DoEvents();
            TreeNode objects = m_host.Plugins.GetPlugin<SceneLister>().TreeControl.Root.Children.Single(n => n.Label == "Game Objects");
            objects.Expanded = true;
            // The portal's node is the one whose tag is the Dom object itself.
            TreeNode node = objects.Children.Single(n => n.Tag == portal);
            node.Expanded = true;
            // the slot where a zone reference can be dropped: no Dom object (the view highlighting the selection threw)
            node.Children.Single(n => !(n.Tag is DomObject)).Selected = true;
            Assert.IsNull(scene.Selection.LastSelected);
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void ACamerasPathAddedInTheProjectTreeIsAPolylineFromItsOrigin()
        {
            SceneDocument scene = Open("camera.scene");
            DomObject camera = Add(scene, HomeCamera.Type);
            AddInProjectTree(scene, camera, "path");
            DomObject path = camera.GetChild(HomeCamera.PathElement);
            Assert.That(path.GetChildren("point"), Is.Not.Empty);
            // the path's first point stays at the camera
            DomObject origin = path.GetChildren("point")[0].GetChild("position");
            // The first point's position is set to 1, 2, 3 and is expected to read back as 0, 0,
            // 0, the camera's origin.
            origin.Value = new float[] { 1, 2, 3 };
            Assert.AreEqual(new float[] { 0, 0, 0 }, origin.Value);
            m_editor.CloseDocument(scene);
        }

        /// <summary>The grid's drop-down, where the user picks from the control an editor shows.</summary>
        private class DropDown : IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            /// <summary>
            /// Set by each test to act on the control the editor shows, for example to select a
            /// list item.
            /// </summary>
            public Action<Control> Pick;
            /// <summary>
            /// Only the editor service is provided, so an editor that asks for any other service
            /// gets null.
            /// </summary>
            public object GetService(Type service) { return service == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null; }
            public void DropDownControl(Control control)
            {
                // The control is placed in a shown form so it has a handle and its items before
                // Pick runs, and the form is disposed once Pick returns.
                using (var shown = new Form())
                {
                    shown.Controls.Add(control);
                    shown.Show();
                    Pick(control);
                }
            }
            /// <summary>
            /// Nothing to do here, since the form is disposed when DropDownControl returns.
            /// </summary>
            public void CloseDropDown() { }
            /// <summary>
            /// The editors under test only drop down a control, so a dialog request throws.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { throw new NotSupportedException(); }
        }

        /// <summary>The grid's row of the type's attribute, as the schema names it.</summary>
        private static System.ComponentModel.PropertyDescriptor Row(DomComplexType type, string name)
        {
            // Single throws if the type has no descriptor of that name or has more than one.
            return DomPropertyEditingContext.GetPropertyDescriptors(type).Single(d => d.Name == name);
        }

        [Test]
        public void ASceneObjectsUuidIsPickedFromTheObjectBrowserAndItsModelFromTheObjectsModels()
        {
            // ObjectManager is a single process-wide instance, so only the first test that reaches
            // this point creates it.
            if (Home.Object.ObjectManager.Instance == null)
                Home.Object.ObjectManager.Create(Path.Combine(m_project, "build/objects"), m_project, Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"), false);
            // the object database that the browser searches (a rebuild reads the published catalogue)
            Directory.CreateDirectory(Path.Combine(m_project, "Build/OfflineContent/Objects"));
            File.WriteAllText(Path.Combine(m_project, "Build/OfflineContent/Objects/ObjectCatalogue.xml"), "<object_catalogue xmlns=\"http://home.scedev.net/schema/objectcatalogue\" />");
            Home.Object.Search.Finder.Create(false);
            // The chair's localised phrase "Red Chair" is set on the name item and tied to it
            // through the header component; Write stores the object so the browser can list it.
            Home.Object.IObjectDef chair = Home.Object.ObjectManager.Instance.CreateObject();
            Home.Object.ObjectLocalisedItem name = chair.CreateLocalisedItem("chair_name");
            name.SetLocalisedPhrase("en-GB", "Red Chair");
            chair.AddLocalisedItem(name);
            chair.GetComponent("header").SetValue("name", "chair_name");
            chair.Metadata.SetData("furniture", "seating");
            // furniture/chair.mdl is the resource the dispModel editor is expected to offer as
            // "chair.mdl", after "default".
            chair.AddLocalResource(chair.CreateLocalResource("model", "furniture/chair.mdl"));
            chair.Write();
            // the model's exported velvabex, which the scene object draws
            Directory.CreateDirectory(Path.Combine(m_project, "Intermediate/furniture"));
            File.WriteAllText(Path.Combine(m_project, "Intermediate/furniture/chair.velvabex"), "<velvabex xmlns='" + MdlXmlPersister.Namespace + "'><scene name='chair'/></velvabex>");

            SceneDocument scene = Open("browse.scene");
            DomObject sceneObject = Add(scene, EmbeddedObject.Type);
            // The uuid row's editor is a drop-down whose control is an object browser.
            var uuid = (System.Drawing.Design.UITypeEditor)Row(EmbeddedObject.Type, "uuid").GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            Assert.AreEqual(System.Drawing.Design.UITypeEditorEditStyle.DropDown, uuid.GetEditStyle(null));
            var browser = new DropDown { Pick = control =>
            {
                ListView list = ((Home.Object.ObjectBrowser)control).BrowserList;
                // The list fills after the browser is shown, so messages are pumped for up to ten
                // seconds until it has items.
                for (DateTime end = DateTime.Now.AddSeconds(10); list.Items.Count == 0 && DateTime.Now < end; )
                    Application.DoEvents();
                list.Items.Cast<ListViewItem>().Single(i => i.Text == "Red Chair").Selected = true;
            } };
            // EditValue returns the uuid of the picked object as a string.
            object picked = uuid.EditValue(null, browser, "");
            Assert.AreEqual(chair.Uuid.ToString(), picked);
            // Setting the uuid through the row is expected to fill the object name attribute from
            // the object's localised name as well.
            Row(EmbeddedObject.Type, "uuid").SetValue(sceneObject, picked);
            Assert.AreEqual("Red Chair", sceneObject.GetAttribute(EmbeddedObject.ObjectNameAttribute));

            var models = (System.Drawing.Design.UITypeEditor)Row(EmbeddedObject.Type, "dispModel").GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            string[] offered = null;
            // This editor reads the edited object from the context's Instance to list that
            // object's models.
            models.EditValue(new Context { Instance = sceneObject }, new DropDown { Pick = control => offered = ((ListBox)control).Items.Cast<string>().ToArray() }, "");
            // "default" comes first, then the model file name without its folder:
            // furniture/chair.mdl gives "chair.mdl".
            Assert.That(offered, Is.EqualTo(new[] { "default", "chair.mdl" }));
            m_editor.CloseDocument(scene);
        }

        /// <summary>The row's context, as the grid gives it to an editor: the edited object.</summary>
        private class Context : System.ComponentModel.ITypeDescriptorContext
        {
            public object Instance { get; set; }
            /// <summary>
            /// Only Instance carries data, and OnComponentChanging returns true so that an editor
            /// may go ahead with the change.
            /// </summary>
            public System.ComponentModel.IContainer Container { get { return null; } }
            public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public object GetService(Type service) { return null; }
        }

        [Test]
        public void ALuaGamesGameIsPickedFromTheBuildsMiniGamesFolders()
        {
            // A folder under Build/MiniGames is what the game editor offers, and with quiz as the
            // only folder, index 0 picks it.
            Directory.CreateDirectory(Path.Combine(m_project, "Build/MiniGames/quiz"));
            var games = (System.Drawing.Design.UITypeEditor)Row(LuaGame.Type, "game").GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            object picked = games.EditValue(null, new DropDown { Pick = control => ((ListBox)control).SelectedIndex = 0 }, "");
            Assert.AreEqual("quiz", picked);
        }

        [Test]
        public void ALightsColourIsTypedInTheGridAndGoesThroughItsConverter()
        {
            SceneDocument scene = Open("light.scene");
            DomObject light = Add(scene, Light.Type);
            var grid = new Pridaren.Controls.PropertyEditing.PropertyGrid { Dock = DockStyle.Fill };
            var form = new Form();
            form.Controls.Add(grid);
            form.Show();
            grid.Bind(new DomPropertyEditingContext(new[] { light }, scene));
            grid.SelectedPropertyDescriptor = Row(Light.Type, "colour");
            // The wrapped WinForms grid is read from a private field, so the row's descriptor is
            // the one that grid holds rather than the schema's.
            var shown = (System.Windows.Forms.PropertyGrid)typeof(Pridaren.Controls.PropertyEditing.PropertyGrid).GetField("m_grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
            System.ComponentModel.PropertyDescriptor row = shown.SelectedGridItem.PropertyDescriptor;
            // the text typed in the row, as the grid hands it over (Mono's grid takes text only in a row of text)
            Assert.AreEqual(typeof(string), row.PropertyType);
            // The text goes through the colour converter: "1, 0.5, 2" is stored as 1, 0.5, 1, so
            // the third component, 2, becomes 1.
            row.SetValue(light, "1, 0.5, 2");
            Assert.AreEqual(new float[] { 1, 0.5f, 1 }, light.GetAttribute(Light.ColourElement));
            // GetValue formats the stored floats back as comma-separated text.
            Assert.AreEqual("1, 0.5, 1", row.GetValue(light));
            form.Close();
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void AnAssetReadForTheViewShowsItsNameWhileLoadingAndNoProgressOnceIdle()
        {
            // a file of over 3000 bytes, read and added as the renderers do with an object's model
            string source = Path.Combine(m_project, "build/sounds/sound.scene");
            Directory.CreateDirectory(Path.GetDirectoryName(source));
            File.WriteAllText(source, "<gap:game xmlns:gap='gap' name='" + new string('s', 3000) + "'/>");
            SceneDocument scene = Open("load.scene");
            ToolStripItemCollection status = m_host.MainForm.Controls.OfType<StatusStrip>().Single().Items;
            // Reading the collection into the editor's repository sets the loading message, and
            // the status is read before any idle.
            DomEditor.Repository.Add(DomEditor.Repository.ReadCollection(new Uri(source)));
            Assert.AreEqual("Loading asset sound... ", status[0].Text);
            Assert.IsTrue(status[0].Available);

            // the window's message loop goes idle once (a dialog's, closed by its first idle: after the view's, hooked first)
            var idle = new Form();
            EventHandler close = (s, e) => idle.Close();
            Application.Idle += close;
            idle.ShowDialog();
            // Unhooked, so later idles do not close other forms.
            Application.Idle -= close;
            // Once the loop has idled, no status item is visible, neither the loading text nor any
            // progress item.
            Assert.That(status.Cast<ToolStripItem>().Where(i => i.Available), Is.Empty);
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void TheProjectTreeAndThePaletteShowTheirItemsNames()
        {
            SceneDocument scene = Open("tree.scene");
            TreeNode root = m_host.Plugins.GetPlugin<SceneLister>().TreeControl.Root;
            Assert.AreEqual("Game", root.Label);
            // Equivalent rather than equal, so the order of the folders is not asserted.
            Assert.That(root.Children.Select(n => n.Label), Is.EquivalentTo(new[] { "Assets", "Game Objects", "Layers", "Prefabs", "Prototypes" }));
            // an object added to the (empty) folder shows under it once the lister's update timer has run
            Add(scene, CircleRegion.Type);
            for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end; )
                Application.DoEvents();
            TreeNode objects = root.Children.Single(n => n.Label == "Game Objects");
            objects.Expanded = true;
            Assert.That(objects.Children.Select(n => n.Label), Is.EqualTo(new[] { "Circle Region" }));
            Assert.That(m_palette.TreeControl.Root.Children.Select(n => n.Label), Has.Member("Objects").And.Member("Sound"));
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void AVelvabexModelThatAPlacedObjectsAssetNamesIsDrawnInTheDesignView()
        {
            Directory.CreateDirectory(Path.Combine(m_project, "build/models"));
            // One triangle on (0,0,0), (1,0,0) and (1,2,0) bounds the mesh with max (1, 2, 0), the
            // value asserted below.
            File.WriteAllText(Path.Combine(m_project, "build/models/box.mdl"), "<velvabex xmlns='" + MdlXmlPersister.Namespace + "'><scene name='box'>" +
                "<mesh name='cube'><vertices>0 0 0 1 0 0 1 2 0</vertices><triangles>0 1 2</triangles></mesh></scene></velvabex>");
            string path = Path.Combine(m_project, "build/scenes/model.scene");
            // The locator's asset ref '#model' picks the first of the two assets that share one
            // file.
            File.WriteAllText(path, "<gap:game xmlns='http://home.soltaza.net/schema/sceneeditor/1_3_0' xmlns:gap='gap' " +
                "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='Game'><gap:gameObjectFolder name='Game Objects'>" +
                "<gap:gameObject xsi:type='gap:locatorType' name='box'><gap:asset ref='#model'/></gap:gameObject></gap:gameObjectFolder>" +
                "<gap:assetFolder name='Assets'><gap:asset xsi:type='gap:scriptedAssetType' name='model' source='file://resource_root//build/models/box.mdl'/>" +
                "<gap:asset xsi:type='gap:scriptedAssetType' name='again' source='file://resource_root//build/models/box.mdl'/>" + // two assets of one model open
                "</gap:assetFolder><gap:grid/><gap:toc><gap:entry name='gameObjectFolder' location='#Game Objects'/><gap:entry name='assetFolder' location='#Assets'/></gap:toc></gap:game>");
            DomCollection collection = m_editor.CreateCollection(new Uri(path), false);
            var scene = (SceneDocument)m_editor.OpenDocument(collection, true);

            DomObject locator = scene.Game.GetFolder<IGameObjectFolder>().GameObjects.Single().InternalObject;
            Func<SceneNode, IEnumerable<SceneNode>> all = null;
            // Declared as null first so the lambda can call itself; it yields a node and then all
            // of its descendants, depth first.
            all = n => new[] { n }.Concat(n.Children.SelectMany(all));
            // Exactly one mesh is drawn among all the nodes under the locator's scene node.
            Pridaren.Velvabex.Mesh mesh = all(m_view.FindNode(locator)).SelectMany(n => n.RenderObjects).OfType<Pridaren.Velvabex.Mesh>().Single();
            Assert.AreEqual(new Pridaren.VectorMath.Vec3F(1, 2, 0), mesh.BoundingBox.Max);
            // the object is bounded by its model (else the view culls it): its asset reference is drawn as part of it
            // (the game editor reads that from the schema for the palette's types, if the palette came before it)
            Pridaren.Games.Editors.Internal.GameObject.PopulateRenderableAssetInfo(locator.Type);
            // Once its asset reference counts as renderable, the locator's bounding box reaches
            // the mesh's max.
            Assert.AreEqual(mesh.BoundingBox.Max, locator.CreateInterface<IBoundable>().CalculateBoundingBox().Max);
            m_editor.CloseDocument(scene);
        }

        /// <summary>The open dialog, answered with the file the user would pick.</summary>
        private class ChosenFile : IFileDialogService
        {
            /// <summary>
            /// The path handed back as if the user had picked it; InitialDirectory is only stored.
            /// </summary>
            public string File;
            public string InitialDirectory { get; set; }
            /// <summary>
            /// Returns OK with File; the other dialog methods throw, since the command under test
            /// opens only one file.
            /// </summary>
            public DialogResult OpenFileName(ref string fileName, string filter) { fileName = File; return DialogResult.OK; }
            public DialogResult OpenFileNames(ref string[] fileNames, string filter) { throw new NotSupportedException(); }
            public DialogResult SaveFileName(ref string fileName, string filter) { throw new NotSupportedException(); }
            public DialogResult ConfirmFileClose(string message) { throw new NotSupportedException(); }
        }

        [Test]
        public void AnAssetAddedInTheProjectTreeAsksForItsFileShowsInTheAssetsTabSavesAndUndoes()
        {
            // as the editor's start makes it (a scene's assets take their resource type from it)
            if (Home.Object.ObjectManager.Instance == null)
                Home.Object.ObjectManager.Create(Path.Combine(m_project, "build/objects"), m_project, Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"), false);
            // opened as File > Open does (read after the Assets tab was bound to it)
            string path = Path.Combine(m_project, "build/scenes/assets.scene");
            File.WriteAllText(path, "<gap:game xmlns='http://home.soltaza.net/schema/sceneeditor/1_3_0' xmlns:gap='gap' name='Game'>" +
                "<gap:gameObjectFolder name='Game Objects'/><gap:assetFolder name='Assets'/><gap:grid/><gap:toc><gap:entry name='gameObjectFolder' location='#Game Objects'/>" +
                "<gap:entry name='assetFolder' location='#Assets'/></gap:toc></gap:game>");
            var scene = (SceneDocument)m_editor.OpenDocument(m_editor.CreateCollection(new Uri(path), false), true);
            var folder = scene.Game.GetFolder<Pridaren.Dom.Editors.IAssetFolder>();
            // Selecting the asset folder makes the Project tree offer that folder's add commands.
            scene.Selection.Set(new Pridaren.Collections.Path<DomObject>(folder.InternalObject.GetPath()));
            SceneLister lister = m_host.Plugins.GetPlugin<SceneLister>();
            lister.Activate(lister.TreeControl);
            // the Project tree's menu on the asset folder: the asset commands' Add, no bare "Add asset"
            var menu = m_host.Plugins.GetPlugins<ICommandPlugin>().SelectMany(p => p.GetPopupCommandTags(lister, null).Select(t => Tuple.Create(p, t))).ToList();
            Assert.IsFalse(menu.Any(c => c.Item2 is DomMetaElement && ((DomMetaElement)c.Item2).Name == "asset"));
            // The asset commands' tag is matched by its ToString text.
            var add = menu.Single(c => c.Item2.ToString() == "AddAsset");
            var client = (ICommandClient)add.Item1;
            string file = Path.Combine(m_project, "build/sounds/rain.mp3");
            // The command's private dialog field is replaced, so DoCommand gets rain.mp3 without
            // showing a dialog.
            add.Item1.GetType().GetField("m_fileDialogService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(add.Item1, new ChosenFile { File = file });
            Assert.IsTrue(client.CanDoCommand(add.Item2));
            client.DoCommand(add.Item2);

            // The Assets tab's tree is read from AssetLister's private field.
            var tree = (Sce.Atf.Controls.TreeControl)typeof(AssetLister).GetField("m_treeControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_host.Plugins.GetPlugin<AssetLister>());
            // The label is the file name without its extension: rain.mp3 shows as "rain".
            Assert.That(tree.Root.Children.Select(n => n.Label), Is.EqualTo(new[] { "rain" }));
            // Undo removes the asset and Redo brings it back before the write, so the saved file
            // still has to contain it.
            scene.CommandQueue.Undo();
            Assert.IsEmpty(folder.Assets);
            scene.CommandQueue.Redo();
            scene.Write();
            // The saved source is rooted at resource_root and followed by the project-relative
            // path build/sounds/rain.mp3.
            Assert.That(File.ReadAllText(scene.PathName), Does.Contain("name=\"rain\" source=\"file://resource_root/build/sounds/rain.mp3\""));
            m_editor.CloseDocument(scene);
            // Gives the command context back to the design view after the lister was activated.
            m_view.Activate(m_view.ActiveControl);
        }

        [Test]
        public void TheGridCommandsAreUncheckedWithNoScene()
        {
            // Command is a private nested enum of DesignView, and each tag is parsed into it by
            // name.
            Type command = typeof(DesignView).GetNestedType("Command", BindingFlags.NonPublic);
            // A view created here has no scene open.
            var view = new SceneDesignView();
            foreach (string tag in new[] { "SnapToGrid", "DisplayGrid" })
            {
                var state = new CommandState(tag, true);
                view.UpdateCommand(Enum.Parse(command, tag), state);
                Assert.IsFalse(state.Check);
            }
        }

        [Test]
        public void ASavedSceneStaysCleanWhileTheViewKeepsItsBoundsUpToDate()
        {
            SceneDocument scene = Open("clean.scene");
            Assert.IsFalse(scene.Dirty);
            Add(scene, Light.Type);
            Assert.IsTrue(scene.Dirty);
            Assert.AreEqual(scene.PathName + "*", m_view.ActiveControl.Parent.Text);
            scene.Write();
            // Tick runs the repository's constraints and Refresh repaints the view; neither one
            // may make the saved scene dirty again.
            DomEditor.Repository.ConstraintManager.Tick();
            m_view.ActiveControl.Refresh();
            Assert.IsFalse(scene.Dirty);
            // Once the scene is saved, its tab shows the path without the '*'.
            Assert.AreEqual(scene.PathName, m_view.ActiveControl.Parent.Text);
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void EachHubGameDrawsTheFootprintItsTypeNames()
        {
            SceneDocument scene = Open("games.scene");
            // Each hub game type is paired with the game type name its renderer is expected to
            // report.
            var games = new[] { Tuple.Create(BowlingGame.Type, "Bowling"), Tuple.Create(PoolGame.Type, "Pool"), Tuple.Create(ChessGame.Type, "Chess"), Tuple.Create(DraughtsGame.Type, "Draughts") };
            foreach (var game in games)
            {
                DomObject placed = Add(scene, game.Item1);
                Assert.AreEqual(game.Item2, m_view.FindNode(placed).RenderObjects.OfType<RenderHubGame>().First().GameType);
                if (game.Item2 == "Bowling")
                    Assert.AreEqual(18.288f, placed.CreateInterface<IBoundable>().CalculateBoundingBox().Max.Z, 1e-3f, "the lane");
            }
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void ABowlingGameGetsItsFourSeatsAndAVideoScreenItsFourCorners()
        {
            SceneDocument scene = Open("corners.scene");
            DomObject bowling = Add(scene, BowlingGame.Type);
            // The seats are checked right after the BowlingGame interface is created on the
            // object.
            bowling.CreateInterface<BowlingGame>();
            Assert.That(bowling.GetChildren(BowlingGame.SeatElement).Select(s => s.GetAttribute("name")), Is.EqualTo(new[] { "Seat 0", "Seat 1", "Seat 2", "Seat 3" }));
            DomObject screen = Add(scene, VideoScreen.Type);
            IList<DomObject> points = screen.CreateInterface<VideoScreen>().Points;
            Assert.That(points.Select(p => p.GetAttribute("index")), Is.EqualTo(new[] { 0, 1, 2, 3 }));
            // The fourth corner, index 3, sits at (0.5, 0, -0.5).
            Assert.AreEqual(new float[] { 0.5f, 0, -0.5f }, points[3].Value);
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void EachShapedPointSoundsEmitterIsSizedByTheAttributesItsTypeNames()
        {
            SceneDocument scene = Open("sounds.scene");
            // Each sound type with the attribute that sizes its emitter and the box max expected
            // when it is 2. A sphere of radius 2 reaches (2,2,2), a cube with extent_x 2 gives (1,
            // 0.5, 0.5), a cone of length 2 gives (2,2,0) and a cylinder of height 2 gives
            // (1,1,2).
            var sounds = new[] { Tuple.Create(SceneEditor.Sound.SpherePointSound.Type, "radius", new Pridaren.VectorMath.Vec3F(2, 2, 2)),
                Tuple.Create(SceneEditor.Sound.CubePointSound.Type, "extent_x", new Pridaren.VectorMath.Vec3F(1, 0.5f, 0.5f)),
                Tuple.Create(SceneEditor.Sound.ConePointSound.Type, "length", new Pridaren.VectorMath.Vec3F(2, 2, 0)),
                Tuple.Create(SceneEditor.Sound.CylinderPointSound.Type, "height", new Pridaren.VectorMath.Vec3F(1, 1, 2)) };
            foreach (var sound in sounds)
            {
                DomObject emitter = Add(scene, sound.Item1).GetChild("emitter");
                // Set through the recorder as a logical command, the way the other edits in these
                // tests are made.
                scene.Recorder.DoLogicalCommand(() => emitter.SetAttribute(sound.Item2, 2f), "Size");
                // The type name is the failure message.
                Assert.AreEqual(sound.Item3, emitter.CreateInterface<IBoundable>().CalculateBoundingBox().Max, sound.Item1.Name.Name);
            }
            m_editor.CloseDocument(scene);
        }

        [Test]
        public void ASoundDroppedFromTheSoundSourcesOnTheSoundRowSetsItAndIsSaved()
        {
            string sounds = Path.Combine(m_project, "build/sounds");
            Directory.CreateDirectory(sounds);
            // A bank file in the sounds folder that holds one sound, rain.
            File.WriteAllText(Path.Combine(sounds, "drop.bank"), "<bank><sounds><sound><name>rain</name></sound></sounds></bank>");
            string path = Path.Combine(m_project, "build/scenes/sounddrop.scene");
            File.WriteAllText(path, "<gap:game xmlns='http://home.soltaza.net/schema/sceneeditor/1_3_0' xmlns:gap='gap' " +
                "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='Game'><gap:gameObjectFolder name='Game Objects'>" +
                "<gap:gameObject xsi:type='pointSoundType' name='tap'/></gap:gameObjectFolder><gap:assetFolder name='Assets'>" +
                "<gap:asset xsi:type='gap:scriptedAssetType' name='drop' source='file://resource_root//build/sounds/drop.bnk'/></gap:assetFolder><gap:grid/>" +
                "<gap:toc><gap:entry name='gameObjectFolder' location='#Game Objects'/><gap:entry name='assetFolder' location='#Assets'/></gap:toc></gap:game>");
            var scene = (SceneDocument)m_editor.OpenDocument(m_editor.CreateCollection(new Uri(path), false), true);
            // The point sound tap is the only game object in the scene.
            DomObject tap = scene.Game.GetFolder<IGameObjectFolder>().GameObjects.Single().InternalObject;
            scene.Selection.Set(new Pridaren.Collections.Path<DomObject>(tap.GetPath()));
            var grid = m_host.Plugins.GetPlugin<DomPropertyEditor>().PropertyGrid;
            m_host.Plugins.GetPlugin<IControlHostService>().Show(grid);
            System.Threading.Thread.Sleep(50);   // the grid binds to the new selection on a 10 ms timer
            Application.DoEvents();
            // The grid's row view, whose rows are found by point.
            var rows = grid.Controls.OfType<Pridaren.Controls.PropertyEditing.PropertyGridView>().Single();

            // the sound as the Sound Sources tab drags it, dropped on the row that shows "Sound"
            var banks = (SceneEditor.Sound.BankTreeAdaptor)typeof(SceneEditor.Sound.BankLister).GetField("m_treeAdaptor", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(m_host.Plugins.GetPlugin<SceneEditor.Sound.BankLister>());
            // The dragged data is a tree path: the bank node drop, then its first child, the sound
            // rain.
            var rain = new Pridaren.Collections.Path<System.Windows.Forms.TreeNode>(new[] { banks.GetBank("drop"), banks.GetBank("drop").Nodes[0] });
            // Scans down the middle of the row view one pixel at a time for the first point whose
            // descriptor is named Sound.
            Point row = Enumerable.Range(0, rows.Height).Select(y => new Point(rows.Width / 2, y)).First(p => rows.GetDescriptorAt(p)?.Name == "Sound");
            var data = new DataObject(rain);
            Point screen = rows.PointToScreen(row);
            // These DragOver arguments are kept so that the Effect set by the handler can be
            // checked; keyState 0 means no button or key is down.
            var over = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
            typeof(Control).GetMethod("OnDragOver", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rows, new object[] { over });
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rows, new object[] { new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None) });

            Assert.AreEqual(DragDropEffects.All, over.Effect);
            Assert.AreEqual("rain", tap.GetAttribute("sound"));
            Assert.AreEqual("ScreamBank", tap.GetAttribute("sound_type"));
            scene.Write();
            m_editor.CloseDocument(scene);
            // Checked after closing, from the file on disk.
            Assert.That(File.ReadAllText(path), Does.Contain("sound=\"rain\" sound_type=\"ScreamBank\""));
        }

        [Test]
        public void TheModeMenuLimitsThePaletteToSoundsInAudioMode()
        {
            SceneDocument scene = Open("mode.scene");
            // Builds a new list on each call, so each assertion sees the palette as it is after
            // the latest click.
            Func<IEnumerable<string>> categories = () => m_palette.TreeControl.Root.Children.Select(n => n.Label).ToList();
            MenuItem("Mode", "Audio Mode").PerformClick();
            Assert.That(categories(), Is.EqualTo(new[] { "Sound" }));
            // The clicked item is shown checked.
            Assert.IsTrue(MenuItem("Mode", "Audio Mode").Checked);
            MenuItem("Mode", "Design Mode").PerformClick();
            // Design Mode brings Games and Objects back beside Sound.
            Assert.That(categories(), Has.Member("Games").And.Member("Objects").And.Member("Sound"));
            m_editor.CloseDocument(scene);
        }
    }
}
