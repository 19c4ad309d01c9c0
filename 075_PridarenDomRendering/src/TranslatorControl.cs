/*
 * Positions an object by dragging a gizmo, drawn at a scale that tracks the camera's distance.
 * Every drawn part carries a pick name equal to its HitElement value, 1 to 6. OnHit stores the
 * chosen part in m_hit and the starting point in m_start. OnDrag measures from m_start, so OnHit
 * must run before each drag. Draw also reads m_hit to turn the hit arrow yellow.
 */
using System;
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Dom.Rendering
{
    /// <summary>The parts of a translate gizmo: its three axes and the three planes between them.</summary>
    public enum HitElement
    {
        None = 0,
        XAxis = 1,
        YAxis = 2,
        ZAxis = 3,
        /// <summary>
        /// Values 4 to 6 match the pick names Draw pushes for the plane squares (i + 4).
        /// </summary>
        WallXY = 4,
        WallYZ = 5,
        WallXZ = 6,
        /// <summary>
        /// These aliases share the axis values, so a cast from 1 to 3 gives the same member as
        /// XAxis, YAxis or ZAxis.
        /// </summary>
        Xelement = XAxis,
        Yelement = YAxis,
        Zelement = ZAxis
    }

    /// <summary>
    /// A translate gizmo (three arrows and three plane squares) drawn at a manipulator's
    /// transform with a constant size on screen. OnHit finds the part under the view point (from
    /// the pick names it was drawn with, else from where the parts lie on screen) and where the
    /// drag starts; OnDrag gives the world-space move since then: along the axis, in the plane,
    /// or, with FreeFormProjection, in the plane facing the view.
    /// </summary>
    public class TranslatorControl
    {
        /// <summary>
        /// Multiplies the result of Scale; at 1 the arrows are 0.15 of the view's height at the
        /// gizmo.
        /// </summary>
        public TranslatorControl(float size)
        {
            m_size = size;
        }

        /// <summary>
        /// When true, every part drags in the camera-facing plane through the gizmo, so axis and
        /// plane limits are dropped.
        /// </summary>
        public bool FreeFormProjection { get; set; }

        /// <summary>Queues the action's render object to draw the gizmo over the scene.</summary>
        public void Traverse(Stack<SceneNode> graphPath, IRenderAction action, ICollection<TraverseNode> traverseList)
        {
            RenderState state = new RenderState();
            state.RenderMode = RenderMode.Smooth | RenderMode.SolidColor | RenderMode.DisableZBuffer;
            traverseList.Add(new TraverseNode(action.RenderObject, action.TopMatrix, graphPath, state));
        }

        public void Render(IRenderAction action, Camera camera, RenderState state, Matrix4F manipulatorToWorld)
        {
            Draw(camera, manipulatorToWorld, false);
        }

        public void RenderPick(IRenderAction action, Camera camera, RenderState state, Matrix4F manipulatorToWorld)
        {
            Draw(camera, manipulatorToWorld, true);
        }

        public HitElement OnHit(HitRecord hit, float x, float y, IRenderAction action, Camera camera, Matrix4F manipulatorToWorld)
        {
            m_hit = HitElement.None;
            // A pick name of 0 is defined (None), so it gives None without the screen-space
            // fallback; values outside 0 to 6 fall back to FindElement.
            if (hit != null && hit.RenderObjectData.Count > 0 && Enum.IsDefined(typeof(HitElement), (int)hit.RenderObjectData[0]))
                m_hit = (HitElement)hit.RenderObjectData[0];
            else
                m_hit = FindElement(x, y, camera, manipulatorToWorld);
            // Must come after m_hit is set, because DragPoint picks its axis or plane from m_hit.
            m_start = DragPoint(x, y, camera, manipulatorToWorld);
            return m_hit;
        }

        public Vec3F OnDrag(HitRecord hit, float x, float y, IRenderAction action, Camera camera, Matrix4F manipulatorToWorld)
        {
            return DragPoint(x, y, camera, manipulatorToWorld) - m_start;
        }

        /// <summary>The world point under the view point on the hit part's axis or plane.</summary>
        private Vec3F DragPoint(float x, float y, Camera camera, Matrix4F m)
        {
            Ray3F ray = camera.CreateRay(x, y);
            // The ray is made in view space; the inverse view matrix carries it into world space,
            // where the gizmo's axes live.
            ray.Transform(Matrix4F.Inverse(camera.ViewMatrix));
            Vec3F origin = m.Translation;
            Vec3F[] axes = { Vec3F.Normalize(m.XAxis), Vec3F.Normalize(m.YAxis), Vec3F.Normalize(m.ZAxis) };
            Vec3F normal;
            if (FreeFormProjection || m_hit == HitElement.None)
                normal = Vec3F.Normalize(camera.WorldEye - origin);
            else if (m_hit <= HitElement.ZAxis)
            {
                // The point of the axis nearest to the ray.
                Vec3F axis = axes[(int)m_hit - 1];
                // Closest point of the line origin + axis * t to the ray, with both directions
                // treated as unit length. Example: X axis at the origin and a ray from (2, 5, 0)
                // along (0, -1, 0): b = 0, d = -2, e = 5, t = 2, giving (2, 0, 0).
                Vec3F w = origin - ray.Origin;
                float b = Vec3F.Dot(axis, ray.Direction), d = Vec3F.Dot(axis, w), e = Vec3F.Dot(ray.Direction, w);
                float denominator = 1 - b * b;
                // A ray nearly parallel to the axis makes the denominator vanish; t = 0 then
                // returns the gizmo origin.
                float t = Math.Abs(denominator) < 1e-6f ? 0 : (b * e - d) / denominator;
                return origin + axis * t;
            }
            else if (m_hit == HitElement.WallXY)
                normal = axes[2];
            else if (m_hit == HitElement.WallYZ)
                normal = axes[0];
            else
                normal = axes[1];
            // A plane seen edge-on gives no stable crossing, so the gizmo origin is returned
            // instead.
            float facing = Vec3F.Dot(normal, ray.Direction);
            if (Math.Abs(facing) < 1e-6f)
                return origin;
            // Ray-plane crossing: the distance along the ray is the origin's offset along the
            // normal divided by the ray's slope toward it.
            return ray.Origin + ray.Direction * (Vec3F.Dot(normal, origin - ray.Origin) / facing);
        }

        /// <summary>The part nearest the view point on screen, within a tenth of the gizmo's size.</summary>
        private HitElement FindElement(float x, float y, Camera camera, Matrix4F m)
        {
            float scale = Scale(camera, m);
            // Points end up in divided clip coordinates, the same space the x and y arguments are
            // compared in.
            Matrix4F toClip = Matrix4F.Multiply(camera.ViewMatrix, camera.ProjectionMatrix);
            Vec2F origin = Screen(m.Translation, toClip);
            Vec2F point = new Vec2F(x, y);
            Vec3F[] axes = { Vec3F.Normalize(m.XAxis), Vec3F.Normalize(m.YAxis), Vec3F.Normalize(m.ZAxis) };
            HitElement best = HitElement.None;
            float bestDistance = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                Vec2F end = Screen(m.Translation + axes[i] * scale, toClip);
                Vec2F segment = end - origin;
                // t is clamped to [0, 1], so the distance is measured to the arrow segment, not to
                // the whole line.
                float t = Math.Max(0, Math.Min(1, Vec2F.Dot(point - origin, segment) / Math.Max(1e-12f, Vec2F.Dot(segment, segment))));
                float distance = (origin + segment * t - point).Length;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = (HitElement)(i + 1);
                }
            }
            int[,] walls = { { 0, 1 }, { 1, 2 }, { 0, 2 } };
            for (int i = 0; i < 3; i++)
            {
                // Measures to the centre of each plane square, which spans 0 to WallSize along
                // both of its axes.
                Vec2F corner = Screen(m.Translation + (axes[walls[i, 0]] + axes[walls[i, 1]]) * (scale * WallSize / 2), toClip);
                float distance = (corner - point).Length;
                // The comparison is strict and the squares are tested after the arrows, so an
                // arrow wins a tie.
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = (HitElement)(i + 4);
                }
            }
            // The 0.1 limit is in the same clip units as x and y, where the full view spans 2.
            return bestDistance <= 0.1f ? best : HitElement.None;
        }

        private static Vec2F Screen(Vec3F world, Matrix4F toClip)
        {
            Vec4F clip;
            toClip.Transform(new Vec4F(world.X, world.Y, world.Z, 1), out clip);
            // Guards the divide when the point lies on the camera plane.
            float w = clip.W != 0 ? clip.W : 1;
            return new Vec2F(clip.X / w, clip.Y / w);
        }

        /// <summary>The world length of the arrows: a fixed share of the view's height at the gizmo.</summary>
        private float Scale(Camera camera, Matrix4F m)
        {
            Frustum f = camera.Frustum;
            float height = f.Top - f.Bottom;
            if (!f.IsOrtho)
                height *= Math.Abs(camera.ViewMatrix.Transform(m.Translation).Z) / f.Near;
            return height * 0.15f * m_size;
        }

        private void Draw(Camera camera, Matrix4F manipulatorToWorld, bool picking)
        {
            float scale = Scale(camera, manipulatorToWorld);
            Matrix4F m = new Matrix4F();
            // Normalizing removes the manipulator's own scale, so only the camera-based scale
            // sizes the gizmo.
            m.XAxis = Vec3F.Normalize(manipulatorToWorld.XAxis) * scale;
            m.YAxis = Vec3F.Normalize(manipulatorToWorld.YAxis) * scale;
            m.ZAxis = Vec3F.Normalize(manipulatorToWorld.ZAxis) * scale;
            m.Translation = manipulatorToWorld.Translation;
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(m);
            Vec3F[] axes = { Vec3F.XAxis, Vec3F.YAxis, Vec3F.ZAxis };
            for (int i = 0; i < 3; i++)
            {
                if (picking)
                    Gl.glPushName(i + 1);
                // Each arrow is coloured by its unit axis read as RGB, so X, Y and Z show red,
                // green and blue; the hit arrow shows yellow.
                Vec3F color = m_hit == (HitElement)(i + 1) ? new Vec3F(1, 1, 0) : axes[i];
                Gl.glColor3f(color.X, color.Y, color.Z);
                Util3D.DrawArrowDisplayList(Vec3F.ZeroVector, axes[i], 0.03f);
                if (picking)
                    Gl.glPopName();
            }
            int[,] walls = { { 0, 1 }, { 1, 2 }, { 0, 2 } };
            for (int i = 0; i < 3; i++)
            {
                if (picking)
                    Gl.glPushName(i + 4);
                Vec3F a = axes[walls[i, 0]] * WallSize, b = axes[walls[i, 1]] * WallSize;
                Gl.glColor3f(0.8f, 0.8f, 0.2f);
                // Picking draws filled quads so the inside of a square can be hit; normal drawing
                // shows only its outline.
                Gl.glBegin(picking ? Gl.GL_QUADS : Gl.GL_LINE_LOOP);
                Gl.glVertex3f(0, 0, 0);
                Gl.glVertex3f(a.X, a.Y, a.Z);
                Gl.glVertex3f(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
                Gl.glVertex3f(b.X, b.Y, b.Z);
                Gl.glEnd();
                if (picking)
                    Gl.glPopName();
            }
            Gl.glPopMatrix();
        }

        private const float WallSize = 0.3f;
        private readonly float m_size;
        private HitElement m_hit;
        private Vec3F m_start;
    }
}
