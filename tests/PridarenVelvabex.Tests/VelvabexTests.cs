/*
 * Loads the Velvabex plug-in as the scene editor does, from that editor's build output. It then
 * reads a small document with two scenes and checks what the plug-in's Instance and LodGroup
 * interfaces report. NodeBounds gives every node a box of side 2, so the expected bounds can be
 * worked out by hand. The one-time setup keeps the second scene in the static s_room, which both
 * tests read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Editors.Host;
using Pridaren.Editors.Plugins;
using Pridaren.Games.Viewers;
using Pridaren.Velvabex;
using Pridaren.VectorMath;

namespace PridarenVelvabex.Tests
{
    /// <summary>Bounds of a node for the tests: a box of side 2 around its translate</summary>
    public class NodeBounds : DomObjectInterface, IBoundable
    {
        public Box CalculateBoundingBox()
        {
            Vec3F at = InternalObject.GetChild("translate").GetVector();
            // For seat at (1,2,3) this gives Min (0,1,2) and Max (2,3,4), which the instance test
            // expects.
            return new Box(at - new Vec3F(1, 1, 1), at + new Vec3F(1, 1, 1));
        }
        public Box BoundingBox { get; set; }
        /// <summary>
        /// The binding methods do nothing, and BoundingBox and Visible only hold whatever is set on
        /// them.
        /// </summary>
        public void BindBoundingBox(IList<DomObject> constraint) { }
        public void UnbindBoundingBox(IList<DomObject> constraint) { }
        public void BindInputDataSet(IList<DomObject> constraint) { }
        public bool Visible { get; set; }
    }

    [TestFixture]
    public class VelvabexTests
    {
        /// <summary>
        /// The same namespace is used by the document and by the nodeType lookup in setup, so the
        /// two must match.
        /// </summary>
        const string Ns = "http://tools.example/velvabex/1_23_0/velvabex";

        /// <summary>
        /// Scene chair has one node at 1 2 3 and one mesh. Scene room has a node holding an
        /// instance that targets chair through a '#' reference, and a LOD group with thresholds 10
        /// and 50 and nodes at x 0 and x 4.
        /// </summary>
        const string Document = @"<velvabex xmlns='" + Ns + @"'>
  <scene name='chair'><node name='seat'><translate>1 2 3</translate></node><mesh name='legs'/></scene>
  <scene name='room'>
    <node name='corner'><instance name='chair1' target='#chair'/></node>
    <lodgroup name='lods'><thresholds>10 50</thresholds>
      <node name='near'><translate>0 0 0</translate></node><node name='far'><translate>4 0 0</translate></node>
    </lodgroup>
  </scene>
</velvabex>";

        static DomObject s_room;

        [OneTimeSetUp]
        public void LoadThePluginAsTheSceneEditorDoes()
        {
            string test = TestContext.CurrentContext.TestDirectory;
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(test, "schemas"));
            DomSchemaRegistry.Load("velvabex.xsd");
            var plugins = new PluginDictionary();
            var manager = new PluginManagerService
            {
                PluginPath = Path.Combine(test, "../../../../../015_SceneEditor/bin/Debug/net48/plugins"),
                AssemblyList = "Pridaren.Velvabex.pll"
            };
            manager.LoadAssemblies(plugins);
            Assert.IsEmpty(plugins.Start());
            Assert.IsNotNull(plugins.TryGetPlugin<VelvabexPlugin>());
            // NodeBounds is attached to nodeType only, so meshes contribute no bounds.
            DomInterfaceRegistry.RegisterInterface<NodeBounds>(DomSchemaRegistry.GetComplexType(new XmlQualifiedName("nodeType", Ns)));

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, Document);
            DomPersister.RegisterPersister(new DomXmlPersister("xml"));
            // Index 1 picks the second scene, room.
            s_room = new DomRepository().ReadCollection(new Uri(path)).RootDomObject.GetChildren("scene")[1];
        }

        [Test]
        public void AnInstanceShowsTheNodesAndMeshesOfItsTargetSceneAndTheirBounds()
        {
            Instance instance = s_room.GetChildren("node")[0].GetChildren("instance")[0].CreateInterface<Instance>();
            List<DomObject> children = new List<DomObject>(instance.GetChildren());
            Assert.AreEqual(new[] { "seat", "legs" }, children.ConvertAll(c => (string)c.GetAttribute("name")));
            // Only seat is a node, so the instance's bounds are seat's box: (1,2,3) ± 1.
            Assert.AreEqual(new Vec3F(0, 1, 2), instance.BoundingBox.Min);
            Assert.AreEqual(new Vec3F(2, 3, 4), instance.BoundingBox.Max);

            var info = new Pridaren.Editors.Models.ItemInfo(new System.Windows.Forms.ImageList());
            instance.GetInfo(info);
            Assert.AreEqual("chair1", info.Label);
        }

        [Test]
        public void ALodGroupKeepsTheTransformPartsItIsGivenAndMovesItsBounds()
        {
            LodGroup lod = s_room.GetChildren("lodgroup")[0].CreateInterface<LodGroup>();
            // The thresholds text "10 50" is read as floats.
            Assert.AreEqual(new[] { 10f, 50f }, lod.Thresholds);
            Assert.AreEqual(2, lod.Nodes.Count);

            lod.Translation = new Vec3F(1, 2, 3);   // no translate element yet: it is made
            Assert.AreEqual(new Vec3F(1, 2, 3), lod.Translation);
            Assert.AreSame(lod.TranslationObject, lod.InternalObject.GetChild("translate"));

            // angles stored in another order are given as the xyz angles of the same rotation
            lod.Rotation = new Vec3F(0.3f, -0.5f, 1.1f);
            // rotOrd is changed after the angles are set, so Rotation has to turn the stored
            // angles, read in zyx order, into xyz angles of the same rotation. The matrices are
            // compared entry by entry within 1e-4 to allow for float rounding.
            lod.RotationObject.SetAttribute("rotOrd", "zyx");
            Matrix4F expected = new EulerAngles3F(new Vec3F(0.3f, -0.5f, 1.1f), EulerAngleOrder.ZYX).GetMatrix();
            Matrix4F actual = new EulerAngles3F(lod.Rotation, EulerAngleOrder.XYZ).GetMatrix();
            for (int i = 0; i < 16; i++)
                Assert.AreEqual(expected.M[i], actual.M[i], 1e-4);

            // The new transform holds only a translation of 10 on x. Near (0,0,0) and far (4,0,0)
            // give x ranges -1..1 and 3..5, so their union moved by 10 is 9..15, with -1..1 on y
            // and z.
            lod.Transform = new Matrix4F(new Vec3F(10, 0, 0));
            Box box = lod.CalculateBoundingBox();
            Assert.AreEqual(new Vec3F(9, -1, -1), box.Min);
            Assert.AreEqual(new Vec3F(15, 1, 1), box.Max);
        }
    }
}
