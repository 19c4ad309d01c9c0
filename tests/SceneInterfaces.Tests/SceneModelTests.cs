/*
 * NUnit tests of the SceneInterfaces DOM classes and the sound bank, run without an editor host.
 * Setup loads gap.xsd once and registers the scene classes and the grid against the game type.
 * Most tests construct an in-memory collection rooted at the gap game element and check its
 * default folders, bookmarks and sub-documents. The last test writes a bank file in a fresh temp
 * folder and reads its sounds.
 */
using System;
using System.IO;
using System.Xml;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Graphics;
using Pridaren.Games.Editors;
using Pridaren.VectorMath;
using SceneInterfaces;
using SceneInterfaces.Sound.SCREAM;

namespace SceneInterfacesTests
{
    [TestFixture]
    public class SceneModelTests
    {
        [OneTimeSetUp]
        public void RegisterTheSceneModel()
        {
            // The resolver must be set before Load, so the schema is found beside the test
            // assembly.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(TestContext.CurrentContext.TestDirectory, "schemas"));
            DomSchemaRegistry.Load("gap.xsd");
            // the program chooses this part's classes for the game types (and 076's grid)
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.Game>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.GameObjectFolder>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.GameObject>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.PrefabInstance>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.AssetFolder>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.PrefabFolder>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.PrototypeFolder>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.Layer>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.Bookmark>();
            Grid.Register(SceneInterfaces.Game.Type);
        }

        [Test]
        public void NewSceneHasItsFoldersAndBookmarksKeepTheirCamera()
        {
            // The file at this path is never written; the collection lives only in memory.
            var collection = new DomCollection(new Uri(Path.Combine(Path.GetTempPath(), "scene.gap")), new XmlQualifiedName("game", "gap"));
            // Construct supplies the defaults checked next: "Game Objects", a visible layer and a
            // grid of size 100.
            collection.RootDomObject.Construct();
            IGame game = collection.RootDomObject.CreateInterface<IGame>();
            Assert.AreEqual("Game Objects", game.GetFolder<IGameObjectFolder>().Name);
            Assert.IsTrue(game.GetFolder<Pridaren.Dom.Editors.ILayer>().Visible);
            Assert.AreEqual(100f, game.GridObject.Size);

            IBookmark root = game.RootBookmark;
            Assert.AreEqual("Bookmarks", root.Name);
            IBookmark mark = root.CreateBookmark();
            // The new mark is added explicitly, so it becomes SubBookmarks[0].
            root.SubBookmarks.Add(mark);
            var camera = new Camera();
            // Eye at (0, 2, 10), looking at (0, 2, 0), with Y up.
            camera.Set(new Vec3F(0, 2, 10), new Vec3F(0, 2, 0), Vec3F.YAxis);
            mark.Camera = camera;
            // Read again through the game, so the check covers the stored camera rather than the
            // object assigned.
            Camera back = game.RootBookmark.SubBookmarks[0].Camera;
            Assert.AreEqual(new Vec3F(0, 2, 10), back.Eye);
            Assert.AreEqual(new Vec3F(0, 2, 0), back.LookAtPoint);
        }

        [Test]
        public void ASubDocumentOfANewSceneSharesItsBookmarks()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SceneInterfacesTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The resource root is a fresh folder, and the sub-document path sits inside it.
            XmlResourceResolver.ResourceRoot = folder;
            var collection = new DomCollection(new Uri(Path.Combine(folder, "scene.gap")), new XmlQualifiedName("game", "gap"));
            collection.RootDomObject.Construct();
            var game = collection.RootDomObject.CreateInterface<SceneInterfaces.Game>();

            DomCollection sub = game.CreateSubDocumentCollection(Path.Combine(folder, "part.gap"));
            // The sub-document's bookmark folder equals the parent game's root bookmark.
            Assert.AreEqual(game.RootBookmark, sub.RootDomObject.CreateInterface<IGame>().GetFolder<IBookmark>());
        }

        [Test]
        public void APlacedPrefabInstanceWithoutAnOverrideHasNoChildren()
        {
            // A bare DomObject, neither constructed nor in any collection.
            var instance = new DomObject(SceneInterfaces.PrefabInstance.Type).CreateInterface<SceneInterfaces.PrefabInstance>();
            CollectionAssert.IsEmpty(instance.GetChildren());
        }

        [Test]
        public void BankListsItsSoundsAndABnkIsReadFromItsBankFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SceneInterfacesTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Only sfx.bank is written, and Load is given sfx.bnk. The first sound has no hide
            // element and the second has hide set to True.
            File.WriteAllText(Path.Combine(folder, "sfx.bank"),
                "<bank><sounds><sound><name>door</name></sound><sound><name>wind</name><hide>True</hide></sound></sounds></bank>");
            IBank bank = SceneInterfaces.Sound.SCREAM.SCREAM.CreateBank();
            bank.Load(Path.Combine(folder, "sfx.bnk"));
            Assert.AreEqual(2, bank.Sounds.Count);
            Assert.IsFalse(bank.GetSoundByName("door").Hidden);
            Assert.IsTrue(bank.GetSoundByName("wind").Hidden);
            // An unknown name gives null rather than throwing.
            Assert.IsNull(bank.GetSoundByName("rain"));
        }
    }
}
