using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// The game's construction grid: a square of Size with Subdivisions lines each way, at
    /// Height above the ground plane of the view's axis system (XZ for Y up). Points snap to
    /// its steps (Size / Subdivisions) when Snap is on. The graph builder draws it.
    /// </summary>
    public class Grid : RenderObject, IGrid
    {
        public static DomComplexType Type;
        public static DomMetaAttribute SizeMeta;
        public static DomMetaAttribute SubdivisionsMeta;
        public static DomMetaElement VerticesMeta;
        public static DomMetaAttribute SnapMeta;
        public static DomMetaAttribute HeightMeta;

        /// <summary>Reads the grid's type and attributes from the game type's "grid" child and registers Grid for it.</summary>
        public static void Register(DomComplexType gameType)
        {
            Type = gameType.GetChild("grid").Type;
            SizeMeta = Type.GetAttribute("size");
            SubdivisionsMeta = Type.GetAttribute("subdivisions");
            VerticesMeta = Type.GetChild("vertices");
            SnapMeta = Type.GetAttribute("snap");
            HeightMeta = Type.GetAttribute("height");
            DomInterfaceRegistry.RegisterInterface<Grid>(Type);
        }

        /// <summary>Sets a new grid's defaults: 100 units, 10 subdivisions, at height 0, no snapping.</summary>
        public void Construct()
        {
            Size = 100;
            Subdivisions = 10;
            Height = 0;
            Snap = false;
        }

        public float Size
        {
            get { return Convert.ToSingle(InternalObject.GetAttribute(SizeMeta)); }
            set { InternalObject.SetAttribute(SizeMeta, value); }
        }

        public int Subdivisions
        {
            get { return Convert.ToInt32(InternalObject.GetAttribute(SubdivisionsMeta)); }
            set { InternalObject.SetAttribute(SubdivisionsMeta, value); }
        }

        public float Height
        {
            get { return Convert.ToSingle(InternalObject.GetAttribute(HeightMeta)); }
            set { InternalObject.SetAttribute(HeightMeta, value); }
        }

        public bool Snap
        {
            get { return Convert.ToBoolean(InternalObject.GetAttribute(SnapMeta)); }
            set { InternalObject.SetAttribute(SnapMeta, value); }
        }

        public bool Visibility
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        /// <summary>Maps world space into the grid's (Y up) space, as a camera's AxisSystem does.</summary>
        public Matrix4F AxisSystem
        {
            get { return new Matrix4F(m_axisSystem); }
            set { m_axisSystem = new Matrix4F(value); }
        }

        /// <summary>The world point moved to the nearest grid step in the grid's plane (its height is kept).</summary>
        public Vec3F SnapPoint(Vec3F point)
        {
            float step = Size / Math.Max(1, Subdivisions);
            Vec3F local = m_axisSystem.Transform(point);
            local.X = (float)Math.Round(local.X / step) * step;
            local.Z = (float)Math.Round(local.Z / step) * step;
            return Matrix4F.Inverse(m_axisSystem).Transform(local);
        }

        /// <summary>Where the view ray through (x, y), each from -1 to 1, meets the grid's plane (snapped when Snap is on).</summary>
        public Vec3F Project(float x, float y, Camera camera)
        {
            Ray3F ray = camera.CreateRay(x, y);
            ray.Transform(Matrix4F.Multiply(Matrix4F.Inverse(camera.ViewMatrix), m_axisSystem));
            Vec3F local;
            if (Math.Abs(ray.Direction.Y) < 1e-6f)
                local = ray.Origin;
            else
                local = ray.Origin + ray.Direction * ((Height - ray.Origin.Y) / ray.Direction.Y);
            local.Y = Height;
            Vec3F world = Matrix4F.Inverse(m_axisSystem).Transform(local);
            return Snap ? SnapPoint(world) : world;
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            if (!m_visible)
                return TraverseState.Prune;
            RenderState state = new RenderState(action.RenderState);
            state.RenderMode = RenderMode.Wireframe | RenderMode.WireframeColor;
            state.WireframeColor = new Vec4F(0.3f, 0.3f, 0.3f, 1);
            traverseList.Add(new TraverseNode(this, action.TopMatrix, graphPath, state));
            return TraverseState.Continue;
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            float half = Size / 2, step = Size / Math.Max(1, Subdivisions);
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(Matrix4F.Inverse(m_axisSystem));
            Gl.glColor4f(state.WireframeColor.X, state.WireframeColor.Y, state.WireframeColor.Z, state.WireframeColor.W);
            Gl.glBegin(Gl.GL_LINES);
            for (int i = 0; i <= Math.Max(1, Subdivisions); i++)
            {
                float t = -half + i * step;
                Gl.glVertex3f(t, Height, -half);
                Gl.glVertex3f(t, Height, half);
                Gl.glVertex3f(-half, Height, t);
                Gl.glVertex3f(half, Height, t);
            }
            Gl.glEnd();
            Gl.glPopMatrix();
        }

        private bool m_visible = true;
        private Matrix4F m_axisSystem = new Matrix4F();
    }
}
