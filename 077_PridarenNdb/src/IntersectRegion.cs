using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Internal;
using Pridaren.VectorMath;
using Pridaren.Games.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using IIntersectable = Pridaren.Games.Editors.IIntersectable;

namespace Pridaren.Ndb
{
    /// <summary>
    /// This class implements region picking and frustum culling
    /// </summary>
    public class IntersectRegion : DomObjectInterface, IIntersectable
    {
        /// <summary>
        /// Flat x,y,z position array taken from the mesh when attaching; three floats per vertex.
        /// </summary>
        private float[] m_position;
        private Region m_region;
        private Vec3F m_normal;

        /// <summary>
        /// Attaches to region objects and caches their position data
        /// </summary>
        /// <param name="domObject"></param>
        /// <returns></returns>
        protected override bool CanAttach(DomObject domObject)
        {
            // Region data is captured here, so geometry edits made after attaching are not seen by
            // intersection tests.
            bool match = Region.Type.IsAssignableFrom(domObject.Type);
            if (!match)
                return false;

            m_region = domObject.CreateInterface<Region>();
            // Fails with KeyNotFoundException if the mesh has no "position" vertex data.
            m_position = m_region.VDataMap["position"].Data;
            return true;

        }


        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint, out Vec3F nearestVert)
        {
            // A null list means the caller does not want the hit indices.
            List<uint> userData = null;
            return IntersectRay(ray, backfaceCull, out intersectionPoint, out nearestVert, userData);
           
        }

        /// <summary>
        /// Intersect a ray with this object's geometry
        /// </summary>
        /// <param name="ray">The ray to intersect.</param>
        /// <param name="backfaceCull">Whether to use backface culling in the intersection computation.</param>
        /// <param name="intersectionPoint">The resulting point at which the ray intersects the geometry.</param>
        /// <returns>True if the ray intersects the geometry, otherwise false.</returns>
        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint)
        {
            Vec3F nearestVert;
            return IntersectRay(ray, backfaceCull, out intersectionPoint, out nearestVert);
        }

        /// <summary>
        /// Intersect a ray with the geometry of the specified scene node.
        /// </summary>
        /// <param name="ray">The ray to intersect</param>
        /// <param name="graphPath">The scene graph path to match when intersecting</param>
        /// <param name="intersectionPoint">The returned point of intersection on the geometry.</param>
        /// <param name="renderState">The render state used by the nodes at the time of the intersection.</param>
        /// <param name="userData">The returned array indices associated with the points of intersection</param>
        /// <returns>True if the ray intersects the geometry, otherwise false.</returns>
        public bool IntersectRay(Ray3F ray, SceneNode[] graphPath, RenderState renderState, out Vec3F intersectionPoint, List<uint> userData)
        {
            bool backfaceCull = (renderState.RenderMode & RenderMode.Culling) != 0;
            Vec3F nearestVert;
            return IntersectRay(ray, backfaceCull, out intersectionPoint, out nearestVert, userData);
        }

        /// <summary>As above, with the unit normal of the polygon hit nearest the ray's origin.</summary>
        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F normal)
        {
            bool hit = IntersectRay(ray, backfaceCull, out intersectionPoint, out nearestVert);
            normal = m_normal;
            return hit;
        }

        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint, out Vec3F nearestVert, List<uint> userData)
        {
            m_normal = new Vec3F(0, 0, 0);
            // Zero vectors are the out values returned when nothing is hit.
            intersectionPoint = new Vec3F(0, 0, 0);
            nearestVert = new Vec3F(0, 0, 0);
            List<Vec3F> intersections = new List<Vec3F>();
            List<Vec3F> nearestVerts = new List<Vec3F>();
            List<Vec3F> normals = new List<Vec3F>();
           
            foreach (PrimSet ps in m_region.PrimSets)
            {
                AddIntersections(ps, ray, backfaceCull, intersections, nearestVerts, normals);
            }

            float distIntersect = float.MaxValue;
            int index = 0;
            foreach (Vec3F p in intersections)
            {
                Vec3F d = ray.Origin - p;
                // Keeps the hit nearest the ray origin. The index counter keeps nearestVerts
                // paired with intersections.
                if (d.LengthSquared < distIntersect)
                {
                    intersectionPoint = p;
                    nearestVert = nearestVerts[index];
                    m_normal = normals[index];
                    distIntersect = (ray.Origin - p).LengthSquared;
                }
                index++;
            }

            return (intersections.Count > 0);
        }

        /// <summary>
        /// Used to return whether or not any part of the bounding volume lies inside the view frustum.
        /// </summary>
        /// <param name="frustum">The view frustum of the camera used to render the scene.</param>
        /// <param name="graphPath">The scene graph path of the node that is being culled.</param>
        /// <param name="renderState">The render state associated with the node being culled.</param>
        /// <param name="userData">All potentially visible vertex indices.</param>
        /// <returns>Will cull the geometry if the bounding volume was outside the view frustum, otherwise
        /// will return false to indicate inconclusive culling results.</returns>
        public bool IntersectFrustum(Frustum frustum, Vec3F eye, SceneNode[] graphPath, RenderState renderState, List<uint> userData)
        {
            // Back faces are culled only when the render state has culling enabled.
            bool backfaceCull = (renderState.RenderMode & RenderMode.Culling) != 0;
            return IntersectFrustum(frustum, eye, backfaceCull, userData);
        }

        /// <summary>
        /// Returns true as soon as any one polygon lies inside the frustum. userData is never
        /// filled.
        /// </summary>
        public bool IntersectFrustum(Frustum frustum, Vec3F eye, bool backfaceCull, List<uint> userData)
        {

            foreach (PrimSet ps in m_region.PrimSets)
            {

                int itemSize = ps.ItemSize;
                int count = ps.Count;
                int[] indexes = ps.Indexes;
                Vec3F[] iVerts = new Vec3F[itemSize];

                List<String> bindings = ps.Bindings;
                int bindingCount = bindings.Count;
                // Each vertex of a primitive takes one index per binding, so one primitive spans
                // bindingCount * itemSize indexes. For example, 2 bindings on triangles gives 6.
                int primFactor = bindingCount * itemSize;

                // The <= bound covers the last full primitive; any trailing partial primitive is
                // skipped.
                int limit = indexes.Length - primFactor;
                for (int param = 0; param <= (limit); param += primFactor)
                {
                    int j = param + primFactor - bindingCount;
                    for (int i = param, k = 0; i <= j; i += bindingCount, k++)
                    {
                        // The position index is assumed to be the first binding of each vertex,
                        // and it is scaled by 3 to reach the float offset.
                        int ndx = indexes[i] * 3;
                        iVerts[k] = new Vec3F( m_position[ndx], m_position[ndx + 1], m_position[ndx + 2]);
                    }

                    if (frustum.ContainsPolygon(iVerts, eye, backfaceCull))
                    {
                        return true;
                    }
                }

            }
            return false;
        }


        #region Private Methods


        /// <summary>
        /// Uses the same index walk as IntersectFrustum, adding one entry per polygon the ray
        /// crosses.
        /// </summary>
        private void AddIntersections(PrimSet ps, Ray3F ray, bool backfaceCull, List<Vec3F> intersections, List<Vec3F> nearestVerts, List<Vec3F> normals)
        {

            int itemSize = ps.ItemSize;
            int count = ps.Count;
            int[] indexes = ps.Indexes;
            Vec3F[] iVerts = new Vec3F[itemSize];

            List<String> bindings = ps.Bindings;
            int bindingCount = bindings.Count;
            int primFactor = bindingCount * itemSize;

            int limit = indexes.Length - primFactor;
            for (int param = 0; param <= (limit); param += primFactor)
            {
                int j = param + primFactor - bindingCount;
                for (int i = param, k = 0; i <= j; i += bindingCount, k++)
                {
                    int ndx = indexes[i] * 3;
                    iVerts[k] = new Vec3F(m_position[ndx], m_position[ndx + 1], m_position[ndx + 2]);
                }


                Vec3F intersectVec;
                Vec3F nearestVert;
                if (ray.IntersectPolygon(iVerts, out intersectVec, out nearestVert, backfaceCull))
                {
                    intersections.Add(intersectVec);
                    nearestVerts.Add(nearestVert);
                    normals.Add(Vec3F.Normalize(Vec3F.Cross(iVerts[1] - iVerts[0], iVerts[2] - iVerts[0])));
                }

            }
        }

        #endregion
    }
}
