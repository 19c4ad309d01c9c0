using System;
using System.Collections.Generic;
using System.Drawing;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// Picks the objects of a scene under a point (by ray) or inside a rectangle (by frustum) of
    /// a view of ViewportWidth by ViewportHeight pixels. Render objects that implement
    /// IGeometricPick pick themselves; others are tested through their IIntersectable, or by the
    /// world-space bounds their traverse nodes carry. Hits come nearest first.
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
            Traverse(scene, camera);
            m_hits.Clear();
            foreach (TraverseNode node in TraverseList)
            {
                HitRecord hit = IntersectRay(node, ray, camera);
                if (hit != null && PassesFilter(hit))
                    m_hits.Add(hit);
            }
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

        private readonly List<HitRecord> m_hits = new List<HitRecord>();
    }
}
