using System;
using System.Collections.Generic;
using System.Drawing;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// Picks the objects of a scene under a point (by ray) or inside a rectangle (by frustum) of
    /// a view of ViewportWidth by ViewportHeight pixels. Render objects that implement
    /// IGeometricPick pick themselves; others are tested through their IIntersectable, or by the
    /// world-space bounds their traverse nodes carry; IRenderPick objects with none of these
    /// (manipulators) draw themselves with pick names in OpenGL selection mode, when a context is
    /// current. Hits come nearest first.
    /// </summary>
    public class PickAction : RenderAction, IPickAction
    {
        public PickAction(RenderStateGuardian guardian)
            : base(guardian)
        {
        }

        /// <summary>When set, only hits whose path holds an object with this interface count.</summary>
        public Type TypeFilter { get; set; }

        /// <summary>Picks at pixel (x, y); hitPoint gets the nearest world-space point hit.</summary>
        public bool Intersect(Camera camera, int x, int y, Scene scene, ref Vec3F hitPoint)
        {
            Ray3F ray = camera.CreateRay(2f * x / Math.Max(1, ViewportWidth) - 1, 1 - 2f * y / Math.Max(1, ViewportHeight));
            ray.Transform(Matrix4F.Inverse(camera.ViewMatrix));
            Traverse(scene, camera);
            m_hits.Clear();
            List<TraverseNode> rendered = new List<TraverseNode>();
            foreach (TraverseNode node in TraverseList)
            {
                if (node.RenderObject is IRenderPick && !(node.RenderObject is IGeometricPick) && node.RenderObject.GetIntersectable() == null && node.WorldSpaceBoundingBox == null)
                {
                    rendered.Add(node);
                    continue;
                }
                HitRecord hit = IntersectRay(node, ray, camera);
                if (hit != null && PassesFilter(hit))
                    m_hits.Add(hit);
            }
            foreach (HitRecord hit in PickRendered(camera, x, y, rendered))
                if (PassesFilter(hit))
                    m_hits.Add(hit);
            m_hits.Sort(new HitRecordComparer());
            foreach (HitRecord hit in m_hits)
            {
                if (hit.HasWorldIntersection)
                {
                    hitPoint = hit.WorldIntersection;
                    break;
                }
            }
            return m_hits.Count > 0;
        }

        /// <summary>As above; normal gets the surface normal at the nearest point hit, where it is known.</summary>
        public bool Intersect(Camera camera, int x, int y, Scene scene, ref Vec3F hitPoint, ref Vec3F normal)
        {
            if (!Intersect(camera, x, y, scene, ref hitPoint))
                return false;
            foreach (HitRecord hit in m_hits)
            {
                if (hit.HasWorldIntersection)
                {
                    if (hit.HasNormal)
                        normal = hit.Normal;
                    break;
                }
            }
            return true;
        }

        /// <summary>Forgets the last pick.</summary>
        public void Clear()
        {
            m_hits.Clear();
            TraverseList.Clear();
        }

        /// <summary>Picks the objects inside the pixel rectangle.</summary>
        public bool Intersect(Camera camera, Rectangle rectangle, Scene scene)
        {
            Frustum frustum = SubFrustum(camera, rectangle);
            Matrix4F view = camera.ViewMatrix;
            Traverse(scene, camera);
            m_hits.Clear();
            foreach (TraverseNode node in TraverseList)
            {
                List<uint> data = new List<uint>();
                IGeometricPick geometric = node.RenderObject as IGeometricPick;
                bool inside;
                if (geometric != null)
                {
                    Matrix4F localToView = Matrix4F.Multiply(node.Transform, view);
                    Matrix4F viewToLocal = Matrix4F.Inverse(localToView);
                    Frustum local = SubFrustum(camera, rectangle);
                    local.Transform(viewToLocal);
                    inside = geometric.IntersectFrustum(local, viewToLocal.Transform(Vec3F.ZeroVector), node.RenderState, data);
                }
                else
                {
                    Box box = WorldBounds(node);
                    inside = box != null && frustum.Contains(box.Transform(view));
                }
                if (!inside)
                    continue;
                HitRecord hit = new HitRecord(node.GraphPath, node.RenderObject, node.Transform, 0, 0, data);
                if (PassesFilter(hit))
                    m_hits.Add(hit);
            }
            return m_hits.Count > 0;
        }

        /// <summary>The hits of the last pick; with sort, nearest first, else in the order the scene was traversed.</summary>
        public HitRecord[] GetHits(bool sort)
        {
            List<HitRecord> hits = new List<HitRecord>(m_hits);
            if (!sort)
                hits.Sort((a, b) => TraverseList.IndexOf(FindNode(a)) - TraverseList.IndexOf(FindNode(b)));
            return hits.ToArray();
        }

        /// <summary>Picks the manipulators of the scene at pixel (x, y): their hits carry the pick names they drew with.</summary>
        public HitRecord[] PickManipulators(Camera camera, int x, int y, Scene scene)
        {
            Traverse(scene, camera);
            List<TraverseNode> manipulators = new List<TraverseNode>();
            foreach (TraverseNode node in TraverseList)
                if (node.RenderObject is IManipulator)
                    manipulators.Add(node);
            List<HitRecord> hits = PickRendered(camera, x, y, manipulators);
            hits.Sort(new HitRecordComparer());
            return hits.ToArray();
        }

        /// <summary>
        /// Draws the nodes in OpenGL selection mode through a small window around the pixel; each
        /// hit's first name is its node, the rest are the names its render object pushed. The
        /// depth is turned back into a distance from the eye.
        /// </summary>
        private List<HitRecord> PickRendered(Camera camera, int x, int y, List<TraverseNode> nodes)
        {
            List<HitRecord> hits = new List<HitRecord>();
            if (nodes.Count == 0 || !Gl.Live)
                return hits;
            uint[] buffer = new uint[16384];
            Gl.glSelectBuffer(buffer.Length, buffer);
            Gl.glRenderMode(Gl.GL_SELECT);
            Gl.glInitNames();
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Glu.gluPickMatrix(x, ViewportHeight - y, PickSize, PickSize, new[] { 0, 0, ViewportWidth, ViewportHeight });
            Util3D.glMultMatrixf(camera.ProjectionMatrix);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Util3D.glLoadMatrixf(camera.ViewMatrix);
            for (int i = 0; i < nodes.Count; i++)
            {
                Gl.glPushName(i);
                Draw(nodes[i], camera);
                Gl.glPopName();
            }
            int count = Gl.glRenderMode(Gl.GL_RENDER);
            Frustum f = camera.Frustum;
            for (int h = 0, p = 0; h < count && p + 3 <= buffer.Length; h++)
            {
                int names = (int)buffer[p];
                float z = 2 * (buffer[p + 1] / (float)uint.MaxValue) - 1;
                float depth = f.IsOrtho ? f.Near + (z + 1) / 2 * (f.Far - f.Near)
                    : 2 * f.Far * f.Near / ((f.Far + f.Near) - z * (f.Far - f.Near));
                if (names > 0 && buffer[p + 3] < nodes.Count)
                {
                    TraverseNode node = nodes[(int)buffer[p + 3]];
                    List<uint> data = new List<uint>();
                    for (int n = 1; n < names; n++)
                        data.Add(buffer[p + 3 + n]);
                    hits.Add(new HitRecord(node.GraphPath, node.RenderObject, node.Transform, depth, depth, data));
                }
                p += 3 + names;
            }
            return hits;
        }

        private TraverseNode FindNode(HitRecord hit)
        {
            foreach (TraverseNode node in TraverseList)
                if (node.RenderObject == hit.RenderObject && node.GraphPath == hit.GraphPath)
                    return node;
            return null;
        }

        private HitRecord IntersectRay(TraverseNode node, Ray3F ray, Camera camera)
        {
            Vec3F point, vertex = new Vec3F(), normal = new Vec3F();
            List<uint> data = new List<uint>();
            bool hit;
            bool known = true;
            IGeometricPick geometric = node.RenderObject as IGeometricPick;
            IIntersectable intersectable = node.RenderObject.GetIntersectable();
            if (geometric != null)
            {
                hit = geometric.IntersectRay(ray, camera, node.RenderState, node.Transform, this, out point, out vertex, out normal, data);
            }
            else if (intersectable != null)
            {
                Ray3F local = ray;
                local.Transform(Matrix4F.Inverse(node.Transform));
                bool cull = (node.RenderState.RenderMode & RenderMode.CullBackFace) != 0;
                hit = intersectable.IntersectRay(local, cull, out point, out vertex, out normal);
                if (hit)
                {
                    point = node.Transform.Transform(point);
                    vertex = node.Transform.Transform(vertex);
                    node.Transform.TransformNormal(normal, out normal);
                    normal = Vec3F.Normalize(normal);
                }
            }
            else
            {
                Box box = WorldBounds(node);
                hit = box != null && box.Intersects(ray);
                point = hit ? BoxEntry(box, ray) : new Vec3F();
                known = false;
            }
            if (!hit)
                return null;
            float depth = Vec3F.Dot(point - ray.Origin, ray.Direction);
            HitRecord record = new HitRecord(node.GraphPath, node.RenderObject, node.Transform, depth, depth, data);
            record.WorldIntersection = point;
            if (known)
            {
                record.NearestVert = vertex;
                record.Normal = normal;
            }
            return record;
        }

        private static Box WorldBounds(TraverseNode node)
        {
            return node.WorldSpaceBoundingBox;
        }

        /// <summary>Where the ray enters the box (the slab method); the origin if it starts inside.</summary>
        private static Vec3F BoxEntry(Box box, Ray3F ray)
        {
            float tNear = 0;
            float[] origin = ray.Origin.ToArray(), dir = ray.Direction.ToArray(), min = box.Min.ToArray(), max = box.Max.ToArray();
            for (int i = 0; i < 3; i++)
            {
                if (dir[i] == 0)
                    continue;
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                tNear = Math.Max(tNear, Math.Min(t1, t2));
            }
            return ray.Origin + ray.Direction * tNear;
        }

        private bool PassesFilter(HitRecord hit)
        {
            if (TypeFilter == null)
                return true;
            foreach (SceneNode node in hit.GraphPath)
                if (node.DomObject != null && DomInterfaceRegistry.CanCreateInterface(node.DomObject, TypeFilter))
                    return true;
            return false;
        }

        /// <summary>The part of the camera's view-space frustum that a pixel rectangle covers.</summary>
        private Frustum SubFrustum(Camera camera, Rectangle rectangle)
        {
            Frustum f = camera.Frustum;
            float w = Math.Max(1, ViewportWidth), h = Math.Max(1, ViewportHeight);
            float left = f.Left + (f.Right - f.Left) * rectangle.Left / w;
            float right = f.Left + (f.Right - f.Left) * rectangle.Right / w;
            float top = f.Top - (f.Top - f.Bottom) * rectangle.Top / h;
            float bottom = f.Top - (f.Top - f.Bottom) * rectangle.Bottom / h;
            Frustum result = new Frustum();
            if (f.IsOrtho)
                result.SetOrtho(left, right, bottom, top, f.Near, f.Far);
            else
                result.SetPerspective(left, right, bottom, top, f.Near, f.Far);
            return result;
        }

        private const int PickSize = 5;
        private readonly List<HitRecord> m_hits = new List<HitRecord>();
    }
}
