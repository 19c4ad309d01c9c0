/*
 * NUnit tests for game documents on one application host that is shared across all tests and
 * started once. StartHost makes a unique temp folder as the resource root, loads the gap schema
 * and starts a host with the game editor, edit commands, group commands and a layer lister. The
 * tests then open or create documents through that editor. They cover grouping with undo, redo and
 * saving, linear constraints, layer visibility, prefab overrides, grid snapping, curves and
 * instancers.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Editors.Services;
using Pridaren.Games.Editors;
using Pridaren.Games.Editors.Internal;
using Pridaren.Games.Editors.Linears;
using IGame = Pridaren.Games.Editors.IGame;
using ILayer = Pridaren.Games.Editors.ILayer;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace PridarenGames.Tests
{
    [TestFixture]
    public class GameDocumentTests
    {
        /// <summary>
        /// Set once in StartHost and shared by every test in the fixture.
        /// </summary>
        private static string s_folder;
        private static GameEditor s_editor;
        private static StandardEditCommands s_editCommands;
        private static GroupCommands s_groupCommands;
        private static ApplicationHostService s_host;

        [OneTimeSetUp]
        public void StartHost()
        {
            // A GUID in "N" form makes the folder name unique for each run.
            s_folder = Path.Combine(Path.GetTempPath(), "PridarenGamesTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_folder);
            XmlResourceResolver.ResourceRoot = s_folder;   // as the scene editor sets it
            // Schemas come from the "schemas" folder under the test directory. gap.xsd must be
            // loaded before any game DOM objects are built.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(TestContext.CurrentContext.TestDirectory, "schemas"));
            DomSchemaRegistry.Load("gap.xsd");
            DomFilePersister.DefaultXmlResolver = new XmlResourceResolver();   // resource_root links resolve under the root
            var host = new ApplicationHostService("PridarenGamesTests");
            s_editor = new GameEditor("gap");
            s_editCommands = new StandardEditCommands();
            s_groupCommands = new GroupCommands();
            // Every plug-in is added before Start.
            host.Plugins.Add(s_editor);
            host.Plugins.Add(s_editCommands);
            host.Plugins.Add(s_groupCommands);
            host.Plugins.Add(new Pridaren.Games.Editors.LayerLister());
            host.Start();
            s_host = host;
        }

        private static GameDocument NewDocument(string name)
        {
            // Names a file that does not exist yet in the temp folder.
            DomCollection collection = s_editor.CreateCollection(new Uri(Path.Combine(s_folder, name)), true);
            DomEditor.Repository.Add(collection);
            var document = (GameDocument)s_editor.OpenDocument(collection, false);
            // Activating a control whose Tag is the document makes the group and edit commands act
            // on it.
            s_editor.Activate(new System.Windows.Forms.Control { Tag = document });
            return document;
        }

        private static IGameObject AddObject(IGameObjectFolder folder, Vec3F min, Vec3F max)
        {
            // Builds a game object with the given bounds and adds it to the folder.
            var obj = new DomObject(GameObjectFolder.GameObjectElement, GameObject.Type).CreateInterface<IGameObject>();
            obj.As<IBoundable>().BoundingBox = new Box(min, max);
            folder.GameObjects.Add(obj);
            return obj;
        }

        [Test]
        public void NewGameGroupsObjectsUndoablyAndSaves()
        {
            GameDocument document = NewDocument("level.gap");
            IGame game = document.Game;
            IGameObjectFolder objects = game.GetFolder<IGameObjectFolder>();
            Assert.IsNotNull(objects);
            Assert.IsNotNull(game.GetFolder<ILayer>());
            Assert.AreEqual(100f, game.GridObject.Size);

            DomObject root = document.MasterCollection.RootDomObject;
            IGameObject a = null, b = null;
            // Both additions form one logical command, named "Add".
            document.Recorder.DoLogicalCommand(() =>
            {
                a = AddObject(objects, new Vec3F(0, 0, 0), new Vec3F(2, 2, 2));
                b = AddObject(objects, new Vec3F(8, 0, 0), new Vec3F(10, 2, 2));
            }, "Add");
            document.Selection.SetRange(new[] { new Path<DomObject>(a.InternalObject.GetPath()), new Path<DomObject>(b.InternalObject.GetPath()) });

            // the group takes both objects and stands at the centre of their bounds
            Assert.IsTrue(s_groupCommands.CanDoCommand(StandardCommand.Group));
            s_groupCommands.DoCommand(StandardCommand.Group);
            Assert.AreEqual(1, objects.GameObjects.Count);
            var group = objects.GameObjects[0].As<IGameObjectGroup>();
            Assert.IsNotNull(group);
            CollectionAssert.AreEquivalent(new[] { a, b }, group.GameObjects);
            // The union of the two bounds runs from (0,0,0) to (10,2,2), so its centre is (5,1,1).
            Assert.AreEqual(new Vec3F(5, 1, 1), group.As<IRenderableNode>().Translation);

            s_editCommands.DoCommand(StandardCommand.EditUndo);
            Assert.AreEqual(2, objects.GameObjects.Count);

            // Redo regroups before the write. The file is then read back through a fresh
            // repository, so the check reflects what is on disk.
            s_editCommands.DoCommand(StandardCommand.EditRedo);
            Assert.IsTrue(document.Write());
            DomCollection reread = new DomRepository().ReadCollection(document.MasterCollection.Uri);
            IGame readGame = reread.RootDomObject.CreateInterface<IGame>();
            Assert.AreEqual(2, readGame.GetFolder<IGameObjectFolder>().GameObjects[0].As<IGameObjectGroup>().GameObjects.Count);
        }

        [Test]
        public void AConstraintReadWithItsInputAndOutputMovesTheOutputAlongTheLinear()
        {
            string path = Path.Combine(s_folder, "rider.gap");
            // The file holds a line from (0,0,0) to (4,0,0) and a rider constrained to it at param
            // 0.5, with the line as input and the rider as output.
            File.WriteAllText(path, "<gap:game xmlns:gap='gap' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='Game'><gap:gameObjectFolder name='Game Objects'>" +
                "<gap:gameObject xsi:type='gap:polyLineType' name='line'><gap:point><gap:position>0 0 0</gap:position></gap:point><gap:point><gap:position>4 0 0</gap:position></gap:point></gap:gameObject>" +
                "<gap:gameObject name='rider'><gap:translate>0 0 0</gap:translate><gap:constraints xsi:type='gap:constrainToLinearType' param='0.5'>" +
                "<gap:input ref='#line'/><gap:output ref='#rider'/></gap:constraints></gap:gameObject></gap:gameObjectFolder>" +
                "<gap:toc><gap:entry name='gameObjectFolder' location='#Game Objects'/></gap:toc></gap:game>");
            var document = (GameDocument)s_editor.OpenDocument(s_editor.CreateCollection(new Uri(path), false), true);
            // The rider is the folder's second object.
            IGameObject rider = document.Game.GetFolder<IGameObjectFolder>().GameObjects[1];

            // bound as the design view builds the object's node, then ticked as the view's scene is
            new Pridaren.Dom.Rendering.SceneGraphBuilder().Build(rider.InternalObject, null);
            DomEditor.Repository.ConstraintManager.Tick();
            // Half way along the 4-unit line puts the rider at (2,0,0).
            Assert.AreEqual(new Vec3F(2, 0, 0), rider.As<IRenderableNode>().Translation);
        }

        [Test]
        public void ALayerWhoseMemberLostItsTargetIsUntickedInTheLayersTree()
        {
            string path = Path.Combine(s_folder, "layers.gap");
            // The layer's only member references "#gone", which nothing in the file defines.
            File.WriteAllText(path, "<gap:game xmlns:gap='gap' name='Game'><gap:layers name='Layers'><gap:ref ref='#gone'/></gap:layers>" +
                "<gap:toc><gap:entry name='layers' location='#Layers'/></gap:toc></gap:game>");
            var document = (GameDocument)s_editor.OpenDocument(s_editor.CreateCollection(new Uri(path), false), true);
            s_editor.Activate(new System.Windows.Forms.Control { Tag = document });

            // as a click on the layer's check box does
            var tree = Controls(s_host.MainForm).OfType<Pridaren.Editors.Host.Internal.TreeModelControl<DomObject>>().Single(c => c.Name == "Layers");
            var node = tree.Nodes[0];
            node.Checked = false;
            tree.OnAfterCheck(node);
            // Unticking the layer's node sets its Visibility to false.
            Assert.IsFalse(document.Game.GetFolder<ILayer>().Visibility);
        }

        /// <summary>
        /// Yields every descendant, each parent before its children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> Controls(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control child in parent.Controls)
            {
                yield return child;
                foreach (System.Windows.Forms.Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        [Test]
        public void APrefabInstanceGetsOneOverridePerNestedPrefab()
        {
            var outer = new DomObject(Prefab.Type);
            var middle = new DomObject(Prefab.Type);
            // This makes three levels of prefab: outer holds middle, and middle holds an inner
            // one.
            middle.AddChild(Prefab.SubPrefabElement, new DomObject(Prefab.Type));
            outer.AddChild(Prefab.SubPrefabElement, middle);

            var instance = new DomObject(PrefabInstance.Type).CreateInterface<PrefabInstance>();
            instance.PrefabReference = outer.CreateInterface<IPrefab>();
            // Outer's override has one sub-override for middle, and that one has one for the inner
            // prefab.
            Assert.AreEqual(1, instance.PrefabOverride.SubOverrides[0].SubOverrides.Count);
        }

        [Test]
        public void GridSnapsToItsSubdivisionsInItsPlane()
        {
            Grid grid = (Grid)NewDocument("snap.gap").Game.GridObject;
            // X rounds 14/25 up to 25 and Z rounds -40/25 down to -50, while Y stays at 13, off
            // the grid's plane.
            grid.Subdivisions = 4;   // 100 / 4: steps of 25
            Assert.AreEqual(new Vec3F(25, 13, -50), grid.SnapPoint(new Vec3F(14, 13, -40)));
        }

        [Test]
        public void ACurveAtItsEndGivesItsLastPoint()
        {
            Curve curve = new DomObject(Curve.Type).CreateInterface<Curve>();
            curve.Construct();   // (0,0,0) to (1,0,0)
            Matrix4F end = curve.Interpolate(1f);   // a constraint at param 1 reads it
            Assert.IsNotNull(end);
            // A tolerance of 1e-5 allows for float rounding.
            Assert.AreEqual(1f, end.Translation.X, 1e-5f);
        }

        /// <summary>
        /// Builds a two-point line, sets whether it is closed, and attaches a modifier of the given
        /// type as the interface T.
        /// </summary>
        private static T AddInstancer<T>(DomComplexType type, bool closed) where T : class
        {
            PolyLine line = new DomObject(PolyLine.Type).CreateInterface<PolyLine>();
            line.Construct();   // (0,0,0) to (1,0,0)
            line.IsClosed = closed;
            var modifier = new DomObject(PolyLine.ModifierElement, type);
            line.InternalObject.AddChild(PolyLine.ModifierElement, modifier);
            return modifier.CreateInterface<T>();
        }

        [Test]
        public void AnIntervalInstancerOfLengthZeroPlacesNoCopies()
        {
            var instancer = AddInstancer<IntervalInstancer>(IntervalInstancer.Type, false);
            instancer.IntervalLength = 0f;
            // With an interval length of zero, the instancer returns no copies.
            Assert.IsEmpty(instancer.GetAllInstances());
        }

        [Test]
        public void ARandomAerialInstancerOnAClosedLineOfTwoPointsPlacesNoCopies()
        {
            var instancer = AddInstancer<RandomAerialInstancer>(RandomAerialInstancer.Type, true);
            Assert.IsEmpty(instancer.GetAllInstances());   // one copy asked for, no area
        }
    }
}
