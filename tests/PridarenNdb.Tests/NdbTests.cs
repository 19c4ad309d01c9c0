/*
 * Tests the NDB plug-in, which lets a DomRepository read a binary scene database into a DOM tree.
 * WriteSquare writes a small .ndb file by hand. The tests read it through the SceneDb, Mesh and
 * IntersectRegion interfaces, build a Scene from it for picking by ray and by rectangle, and
 * render it for thumbnails. LoadPlugin runs once before them all: it sets the schema resolver,
 * starts the thumbnail, content type and NDB plug-ins, and makes a temporary folder for the run,
 * where the tests write their files.
 */
using System;
using System.IO;
using System.Text;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Plugins;
using Pridaren.Games.Editors;
using Pridaren.Graphics;
using Pridaren.Ndb;
using Pridaren.VectorMath;

namespace PridarenNdb.Tests
{
    [TestFixture]
    public class NdbTests
    {
        /// <summary>
        /// Shared by every test: the run's folder and the started plug-ins, both set once by
        /// LoadPlugin.
        /// </summary>
        private static string s_folder;
        private static PluginDictionary s_plugins;

        [OneTimeSetUp]
        public void LoadPlugin()
        {
            // The GUID in "N" format has no hyphens, so each run gets a fresh folder.
            s_folder = Path.Combine(Path.GetTempPath(), "PridarenNdbTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_folder);
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(TestContext.CurrentContext.TestDirectory, "schemas"));
            s_plugins = new PluginDictionary();
            s_plugins.Add(new ThumbnailService());
            s_plugins.Add(new ContentTypeService());
            s_plugins.Add(new NdbPlugin());
            // Starting the plug-ins must report nothing.
            Assert.IsEmpty(s_plugins.Start());
        }

        /// <summary>
        /// Strings are written as an int32 byte count followed by UTF-8 bytes;
        /// BinaryWriter.Write(string) would instead write a variable-length 7-bit count.
        /// </summary>
        private static void Write(BinaryWriter w, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        /// <summary>A scene database with one mesh: a square of two triangles at z = -10, positions and normals bound</summary>
        private static string WriteSquare()
        {
            // A GUID name lets tests write several squares into the one folder.
            string path = Path.Combine(s_folder, Guid.NewGuid().ToString("N") + ".ndb");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("NDB1"));
                Write(w, "square");
                w.Write(1); Write(w, "grey"); Write(w, "grey.cgfx"); Write(w, "grey.dds");
                w.Write(1); Write(w, "|root|square");
                w.Write(2);
                Write(w, "position"); w.Write(3); w.Write(4);
                // Four corners of three floats each, from (-1, -1) to (1, 1), all at z = -10.
                foreach (float f in new float[] { -1, -1, -10, 1, -1, -10, 1, 1, -10, -1, 1, -10 }) w.Write(f);
                Write(w, "normal"); w.Write(3); w.Write(1);
                // A single normal along +z, shared by every corner.
                foreach (float f in new float[] { 0, 0, 1 }) w.Write(f);
                w.Write(1); w.Write(0); w.Write(1);
                w.Write(3); w.Write(2); w.Write(2); Write(w, "position"); Write(w, "normal");
                // Pairs of indexes into the two bindings named just before, position then normal.
                // Corners 0, 1, 2 and 0, 2, 3 with normal 0 give the square's two triangles.
                foreach (int i in new[] { 0, 0, 1, 0, 2, 0, 0, 0, 2, 0, 3, 0 }) w.Write(i);
            }
            return path;
        }

        /// <summary>The square's scene graph, and a camera at the origin looking down -z at it</summary>
        private static Scene BuildSquareScene(out Camera camera)
        {
            DomCollection collection = new DomRepository().ReadCollection(new Uri(WriteSquare()));
            var scene = new Scene();
            // The builder turns the DOM root into scene nodes that the pick and render actions
            // walk.
            new SceneGraphBuilder().Build(collection.RootDomObject, scene);
            camera = new Camera();
            // Looking down -z with y up puts the square 10 units in front of the camera, centred
            // in view.
            camera.Set(Vec3F.ZeroVector, new Vec3F(0, 0, -1), Vec3F.YAxis);
            return scene;
        }

        [Test]
        public void AnNdbFileOpensThroughTheRepositoryAndStaysUnwritten()
        {
            string path = WriteSquare();
            byte[] before = File.ReadAllBytes(path);
            // The file is read through the repository alone, with no editor.
            DomCollection collection = new DomRepository().ReadCollection(new Uri(path));
            Assert.IsNotNull(collection);

            SceneDb scene = collection.RootDomObject.CreateInterface<SceneDb>();
            Assert.AreEqual("square", scene.Name);
            Assert.AreEqual("grey", scene.Shaders[0].Name);
            Mesh mesh = scene.Meshes[0];
            Assert.AreEqual("|root|square", mesh.Name);
            Assert.AreEqual(4, mesh.VDataMap["position"].Count);
            // The bounding box spans the corners, so both ends lie at z = -10.
            Box box = scene.CalculateBoundingBox();
            Assert.AreEqual(new Vec3F(-1, -1, -10), box.Min);
            Assert.AreEqual(new Vec3F(1, 1, -10), box.Max);

            DomEditor.Repository.Add(collection);
            // Once added to the editor repository, an NDB collection is read-only, and removing it
            // again must leave the file byte for byte as it was.
            Assert.IsTrue(collection.IsReadOnly);
            DomEditor.Repository.Remove(collection);
            CollectionAssert.AreEqual(before, File.ReadAllBytes(path));
        }

        [Test]
        public void AnNdbFileInAFolderWithASpaceOpens()
        {
            // The folder name holds a space, which the file URI escapes, and the read must still
            // find the file.
            string path = Path.Combine(s_folder, "my scenes", "square.ndb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Move(WriteSquare(), path);
            DomCollection collection = new DomRepository().ReadCollection(new Uri(path));
            Assert.AreEqual("square", collection.RootDomObject.CreateInterface<SceneDb>().Name);
        }

        [Test]
        public void ARayPicksTheRegionAtItsTriangle()
        {
            Camera camera;
            Scene scene = BuildSquareScene(out camera);
            var pick = new PickAction(new RenderStateGuardian()) { ViewportWidth = 200, ViewportHeight = 200 };

            Vec3F hit = new Vec3F(), normal = new Vec3F();
            // Pixel (110, 90) lies right of the centre of the 200 by 200 view and, counting y
            // downwards, above it. The ray there hits the square nearest its (1, 1) corner.
            Assert.IsTrue(pick.Intersect(camera, 110, 90, scene, ref hit, ref normal));
            HitRecord record = pick.GetHits(true)[0];
            Assert.IsInstanceOf<RegionRenderer>(record.RenderObject);
            Assert.AreEqual(-10, hit.Z, 1e-4);
            Assert.AreEqual(new Vec3F(1, 1, -10), record.NearestVert);
            // The normal comes back as the one bound in the file.
            Assert.AreEqual(new Vec3F(0, 0, 1), normal);

            // between the square's corner and the view's edge: inside nothing
            Assert.IsFalse(pick.Intersect(camera, 199, 5, scene, ref hit));
        }

        [Test]
        public void ARayFromBehindTheRegionHitsItOnlyWithoutBackfaceCulling()
        {
            DomCollection collection = new DomRepository().ReadCollection(new Uri(WriteSquare()));
            IntersectRegion region = null;
            // For visits the tree, and region keeps the first non-null interface found, since
            // later objects are tried only while it is still null.
            DomObject.For(collection.RootDomObject, o => { if (region == null) region = o.CreateInterface<IntersectRegion>(); });

            var ray = new Ray3F(new Vec3F(0.5f, 0.5f, -20), new Vec3F(0, 0, 1));   // facing the square's back
            Vec3F hit;
            // The square faces +z. With culling on (true), the ray from its back misses; with
            // culling off, it hits 10 units along at z = -10.
            Assert.IsFalse(region.IntersectRay(ray, true, out hit));
            Assert.IsTrue(region.IntersectRay(ray, false, out hit));
            Assert.AreEqual(-10, hit.Z, 1e-4);
        }

        [Test]
        public void TheBoxConstraintsSetTheRegionBoxThatARectanglePicksBy()
        {
            var repository = new DomRepository();
            DomCollection collection = repository.ReadCollection(new Uri(WriteSquare()));
            repository.Add(collection);
            // The scene shares the repository's constraint manager, and Tick runs the constraints
            // that set the bounding boxes read below.
            var scene = new Scene { ConstraintManager = repository.ConstraintManager };
            new SceneGraphBuilder().Build(collection.RootDomObject, scene);
            scene.ConstraintManager.Tick();

            SceneDb db = collection.RootDomObject.CreateInterface<SceneDb>();
            Assert.AreEqual(new Vec3F(1, 1, -10), db.Meshes[0].BoundingBox.Max);
            Assert.AreEqual(new Vec3F(-1, -1, -10), db.BoundingBox.Min);
            var camera = new Camera();
            camera.Set(Vec3F.ZeroVector, new Vec3F(0, 0, -1), Vec3F.YAxis);
            var pick = new PickAction(new RenderStateGuardian()) { ViewportWidth = 200, ViewportHeight = 200 };
            // The rectangle covers the whole view, so it takes in the region by its box.
            Assert.IsTrue(pick.Intersect(camera, new System.Drawing.Rectangle(0, 0, 200, 200), scene));
            Assert.IsInstanceOf<RegionRenderer>(pick.GetHits(true)[0].RenderObject);
        }

        [Test]
        public void AnNdbAssetGetsAThumbnailOfItsRegions()
        {
            DomSchemaRegistry.Load("gap.xsd");
            DomInterfaceRegistry.RegisterInterface<Pridaren.Games.Editors.Internal.Asset>();   // as GameEditor does
            var asset = new DomObject(Pridaren.Games.Editors.Internal.Asset.Type).CreateInterface<Pridaren.Games.Editors.Internal.Asset>();
            // The asset's object becomes the root of a collection in a repository before SourceUri
            // points it at a new square file.
            new DomRepository().Add(new DomCollection(new Uri(Path.Combine(s_folder, "assets.gap")), asset.InternalObject));
            asset.SourceUri = new DomUri(new Uri(WriteSquare()).AbsoluteUri);

            // The thumbnail service renders the NDB file the asset points to.
            var image = (System.Drawing.Bitmap)s_plugins.GetPlugin<ThumbnailService>().ResolveThumbnail(asset);
            Assert.AreNotEqual(0, image.GetPixel(48, 48).A);   // the square, centred in view
            // The corner pixel stays transparent, away from the square.
            Assert.AreEqual(0, image.GetPixel(1, 1).A);
        }

        [Test]
        public void TheRegionDrawsItsDisplayList()
        {
            Camera camera;
            Scene scene = BuildSquareScene(out camera);
            string png = Path.Combine(s_folder, "square.png");
            var generator = new ThumbnailGenerator();
            // The render context is made before Generate and destroyed after it.
            generator.CreateRenderContext(64, 64);
            generator.Generate(scene, new RenderAction(new RenderStateGuardian()), camera, png);
            generator.DestroyRenderContext();
            using (var image = new System.Drawing.Bitmap(png))
            {
                Assert.AreNotEqual(0, image.GetPixel(32, 32).A);   // the square fills the middle
                Assert.AreEqual(0, image.GetPixel(1, 1).A);        // the corner stays clear
            }
        }
    }
}
