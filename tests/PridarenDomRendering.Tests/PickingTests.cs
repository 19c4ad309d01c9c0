/*
 * Builds a scene graph of three boxes from a small schema and checks ray and rectangle picking,
 * render-state propagation and the translate gizmo. BoxRenderer is the render object registered
 * for boxType, and each box's traverse node gets world bounds of the box position ± 1. Each box is
 * built into the scene on its own, so scene child i belongs to box i, and the tests index both
 * lists that way. The camera sits at the origin looking down -Z on a 200×200 viewport.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace PridarenDomRendering.Tests
{
    /// <summary>Draws a box of side 2 at the object's position; picking goes by the box's world bounds</summary>
    public class BoxRenderer : RenderObject
    {
        [DomComplexType("boxType", PickingTests.Ns)]
        public static DomComplexType Type = null;

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            // The position attribute must hold three floats, as the schema's float list does here.
            Vec3F position = new Vec3F((float[])InternalObject.GetAttribute("position"));
            TraverseNode node = action.GetUnusedNode();
            node.Init(this, action.TopMatrix, graphPath, action.RenderState);
            // The bounds use the position attribute directly, not action.TopMatrix.
            node.WorldSpaceBoundingBox = new Box(position - new Vec3F(1, 1, 1), position + new Vec3F(1, 1, 1));
            traverseList.Add(node);
            return action.TraverseState;
        }
    }

    [TestFixture]
    public class PickingTests
    {
        public const string Ns = "urn:test:boxes";

        const string Xsd = @"<?xml version='1.0'?>
<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='urn:test:boxes' targetNamespace='urn:test:boxes' elementFormDefault='qualified'>
  <xs:simpleType name='vectorType'><xs:list itemType='xs:float'/></xs:simpleType>
  <xs:complexType name='boxType'>
    <xs:sequence><xs:element name='box' type='boxType' minOccurs='0' maxOccurs='unbounded'/></xs:sequence>
    <xs:attribute name='position' type='vectorType'/>
  </xs:complexType>
  <xs:element name='scene' type='boxType'/>
</xs:schema>";

        /// <summary>
        /// The root's own position is never drawn, because only the box children are built into the
        /// scene.
        /// </summary>
        const string Document = @"<?xml version='1.0'?>
<scene xmlns='urn:test:boxes' position='0 0 -100'>
  <box position='0 0 -10'/>
  <box position='0 0 -5'/>
  <box position='-4 0 -10'/>
</scene>";

        Scene m_scene;
        IList<DomObject> m_boxes;
        Camera m_camera;
        PickAction m_pick;

        [SetUp]
        public void BuildScene()
        {
            // A new folder for each test keeps its files apart.
            string folder = Path.Combine(Path.GetTempPath(), "PickingTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "boxes.xsd"), Xsd);
            File.WriteAllText(Path.Combine(folder, "scene.xml"), Document);
            // When the guard is skipped, the resolver stays on an earlier test's folder and only
            // scene.xml is read from this one.
            if (BoxRenderer.Type == null)
            {
                DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(folder);
                DomSchemaRegistry.Load("boxes.xsd");
                DomPersister.RegisterPersister(new DomXmlPersister("xml"));
                DomInterfaceRegistry.RegisterInterface<BoxRenderer>();
            }
            DomCollection collection = new DomRepository().ReadCollection(new Uri(Path.Combine(folder, "scene.xml")));
            m_boxes = collection.RootDomObject.GetChildren("box");
            m_scene = new Scene();
            foreach (DomObject box in m_boxes)
                new SceneGraphBuilder().Build(box, m_scene);
            m_camera = new Camera();
            m_camera.Set(Vec3F.ZeroVector, new Vec3F(0, 0, -1), Vec3F.YAxis);
            // The viewport centre is pixel (100,100).
            m_pick = new PickAction(new RenderStateGuardian()) { ViewportWidth = 200, ViewportHeight = 200 };
        }

        [Test]
        public void ARayPicksTheNearestBoxFirst()
        {
            Vec3F hitPoint = new Vec3F();
            // The centre ray runs down -Z, hitting boxes 0 and 1 but not box 2, whose x span is
            // -5..-3.
            Assert.IsTrue(m_pick.Intersect(m_camera, 100, 100, m_scene, ref hitPoint));
            HitRecord[] hits = m_pick.GetHits(true);
            Assert.AreEqual(2, hits.Length);
            Assert.AreSame(m_boxes[1], hits[0].GraphPath[0].DomObject);
            Assert.AreSame(m_boxes[0], hits[1].GraphPath[0].DomObject);
            // Box 1 spans z -6..-4, so the ray meets its near face at z = -4.
            Assert.AreEqual(-4, hitPoint.Z, 1e-4);

            // A pixel near the top-right corner misses every box.
            Assert.IsFalse(m_pick.Intersect(m_camera, 199, 5, m_scene, ref hitPoint));
        }

        [Test]
        public void ARectanglePicksTheBoxesInsideItAndHiddenNodesAreLeftOut()
        {
            // At depth 10 the half-width is 10·tan(π/8) ≈ 4.14, so box 2's edge at x = -3 projects
            // to about pixel 100 − 100·3/4.14 ≈ 28, inside the 0–30 band; boxes 0 and 1 fall near
            // the centre.
            Assert.IsTrue(m_pick.Intersect(m_camera, Rectangle.FromLTRB(0, 80, 30, 120), m_scene));
            HitRecord[] hits = m_pick.GetHits(true);
            Assert.AreEqual(1, hits.Length);
            Assert.AreSame(m_boxes[2], hits[0].GraphPath[0].DomObject);

            // Hides box 2's node, so the same rectangle then picks nothing.
            m_scene.Children[2].IsVisibile = false;
            Assert.IsFalse(m_pick.Intersect(m_camera, Rectangle.FromLTRB(0, 80, 30, 120), m_scene));
        }

        [Test]
        public void StatesLaidOnANodeReachItsTraverseNodesUntilTakenOut()
        {
            RenderState highlight = new RenderState { RenderMode = RenderMode.Wireframe | RenderMode.WireframeColor, WireframeColor = new Vec4F(0, 1, 0, 1) };
            // Marks the wireframe flags as forced on the node's children too.
            highlight.OverrideChildState = highlight.RenderMode;
            m_scene.Children[1].StateStack.Push(highlight);

            List<TraverseNode> nodes = new List<TraverseNode>(m_pick.BuildTraverseList(m_camera, m_scene));
            Assert.AreEqual(RenderMode.Solid | RenderMode.Lit | RenderMode.DepthTest, nodes[0].RenderState.RenderMode);
            // Node 1 keeps the default Solid|Lit|DepthTest flags and adds the pushed wireframe
            // flags.
            Assert.AreEqual(RenderMode.Solid | RenderMode.Lit | RenderMode.DepthTest | RenderMode.Wireframe | RenderMode.WireframeColor, nodes[1].RenderState.RenderMode);
            Assert.AreEqual(new Vec4F(0, 1, 0, 1), nodes[1].RenderState.WireframeColor);

            // Remove should report true for a state that was pushed.
            Assert.IsTrue(m_scene.Children[1].StateStack.Remove(highlight));
            nodes = new List<TraverseNode>(m_pick.BuildTraverseList(m_camera, m_scene));
            Assert.AreEqual(nodes[0].RenderState.RenderMode, nodes[1].RenderState.RenderMode);
        }

        [Test]
        public void TheTranslateGizmoMovesAlongTheAxisItWasPickedBy()
        {
            TranslatorControl gizmo = new TranslatorControl(1);
            // Places the gizmo at z = -10, straight ahead of the camera.
            Matrix4F at = new Matrix4F(new Vec3F(0, 0, -10));
            Assert.AreEqual(HitElement.XAxis, gizmo.OnHit(new HitRecord(), 0.08f, 0.003f, m_pick, m_camera, at));
            // From x 0.08 to 0.2 is 0.12 of the half-width, which at depth 10 is 0.12 × 4.142 ≈
            // 0.497; the y change is dropped because the move stays on the picked X axis.
            Vec3F move = gizmo.OnDrag(new HitRecord(), 0.2f, 0.1f, m_pick, m_camera, at);
            // 0.12 of the half-width of the view, at depth 10
            Assert.AreEqual(0.12 * 10 * Math.Tan(Math.PI / 8), move.X, 0.01);
            Assert.AreEqual(0, move.Y, 1e-4);
            Assert.AreEqual(0, move.Z, 1e-4);
        }
    }
}
