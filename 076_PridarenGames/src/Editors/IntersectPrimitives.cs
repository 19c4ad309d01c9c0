/*
 * Ray and frustum picking against the polygon primitives of a mesh in the DOM. The class attaches
 * to a primitive set that has primitive sizes and indices and is not a triangle strip. On each
 * query it takes the mesh from the object's grandparent and calls InitData to find the position
 * binding and the position data. It then rebuilds every primitive as a polygon of positions and
 * tests it. The ray test keeps the hit closest to the ray origin; the frustum test returns at the
 * first polygon the frustum contains.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Pipelines.Geometry;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors
{
    public class IntersectPrimitives : DomObjectInterface, IGeometricPick, IIntersectable
    {
        #region IGeometricPick implementation


        /// <summary>
        /// Indices are interleaved, with bindingCount entries per vertex and the position entry at
        /// offset m_primIndex. Example: with bindingCount 2 and m_primIndex 0, a triangle's
        /// positions come from primitiveIndices[0], [2] and [4], and the next primitive starts at
        /// pos 6.
        /// </summary>
        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F normal, List<uint> userData)
        {
            intersectionPoint = new Vec3F();
            nearestVert = new Vec3F();
            normal = new Vec3F();
            // The sentinel doubles as the result: the method returns true only if some polygon hit
            // lowered it.
            float shortestDist = float.MaxValue;
            IMesh mesh = TryGetMesh();
            if (mesh != null)
            {
                InitData(mesh);
                // With no position binding there is nothing to build polygons from, so the result
                // is a miss.
                if (m_primIndex == -1)
                    return false;
                int[] primitiveSizes = m_primitives.PrimitiveSizes;
                int[] primitiveIndices = m_primitives.PrimitiveIndices;
                int numPrims = primitiveSizes.Length;
                int bindingCount = m_primitives.BindingCount;
                int pos = 0;
                for (int i = 0; i < numPrims; ++i)
                {
                    Vec3F[] polyPoints = new Vec3F[primitiveSizes[i]];
                    for (int j = 0; j < primitiveSizes[i]; ++j)
                    {
                        // The vertex number times the stride gives a float offset whose first
                        // three floats are X, Y and Z. Example: vertex 5 with stride 3 reads
                        // floats 15, 16 and 17.
                        int startIndex = primitiveIndices[pos + (j * bindingCount) + m_primIndex] * m_stride;
                        polyPoints[j].X = m_vertexBuffer[startIndex];
                        polyPoints[j].Y = m_vertexBuffer[startIndex+1];
                        polyPoints[j].Z = m_vertexBuffer[startIndex+2];
                    }

                    Vec3F hitPoint = new Vec3F();
                    Vec3F hitVertex = new Vec3F();
                    Vec3F hitNormal = new Vec3F();
                    if(ray.IntersectPolygon(polyPoints, ref hitPoint, ref hitVertex, ref hitNormal, backfaceCull))
                    {
                        // Squared length keeps the same ordering as true distance without a square
                        // root.
                        float dist = (ray.Origin - hitPoint).LengthSquared;
                        if(dist < shortestDist)
                        {
                            shortestDist = dist;
                            intersectionPoint = hitPoint;
                            nearestVert = hitVertex;
                            normal = hitNormal;
                        }
                    }
                        
                    // Skip this primitive's block of indices, which holds one entry per binding
                    // for each of its vertices.
                    pos += primitiveSizes[i] * bindingCount;
                }
            }
            return shortestDist < float.MaxValue;
        }

        /// <summary>
        /// Shortcut that keeps only the hit point and passes null userData.
        /// </summary>
        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint)
        {
            Vec3F unusedVert;
            Vec3F unusedNormal;
            return IntersectRay(ray, backfaceCull, out intersectionPoint, out unusedVert, out unusedNormal, null);
        }

        public bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F normal)
        {
            return IntersectRay(ray, backfaceCull, out intersectionPoint, out nearestVert, out normal, null);
        }


        #endregion

        #region IIntersectable implementation


        /// <summary>
        /// Tests the ray as given, with backface culling taken from the render mode.
        /// </summary>
        public bool IntersectRay(Ray3F ray, Pridaren.Graphics.Camera camera, Pridaren.Graphics.RenderState renderState, Matrix4F localToWorld, IRenderAction renderAction, out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F surfaceNormal, List<uint> userData)
        {
            // check render mode to see if backface culling is enabled
            bool backfaceCull = (renderState.RenderMode & Pridaren.Dom.Rendering.RenderModes.DrawSolidCull) != 0;
            return IntersectRay(ray, backfaceCull, out intersectionPoint, out nearestVert, out surfaceNormal, userData);
        }

        public bool IntersectFrustum(Frustum frustum, Vec3F eye, Pridaren.Graphics.RenderState renderState, List<uint> userData)
        {
            // check render mode to see if backface culling is enabled
            bool backfaceCull = (renderState.RenderMode & Pridaren.Dom.Rendering.RenderModes.DrawSolidCull) != 0;
            IMesh mesh = TryGetMesh();
            if (mesh != null)
            {
                InitData(mesh);
                if (m_primIndex == -1)
                    return false;
                int[] primitiveSizes = m_primitives.PrimitiveSizes;
                int[] primitiveIndices = m_primitives.PrimitiveIndices;
                int numPrims = primitiveSizes.Length;
                int bindingCount = m_primitives.BindingCount;
                int pos = 0;
                for (int i = 0; i < numPrims; ++i)
                {
                    Vec3F[] polyPoints = new Vec3F[primitiveSizes[i]];
                    for (int j = 0; j < primitiveSizes[i]; ++j)
                    {
                        int startIndex = primitiveIndices[pos + (j * bindingCount) + m_primIndex] * m_stride;
                        polyPoints[j].X = m_vertexBuffer[startIndex];
                        polyPoints[j].Y = m_vertexBuffer[startIndex + 1];
                        polyPoints[j].Z = m_vertexBuffer[startIndex + 2];
                    }

                    // Any single contained polygon counts as a hit, so the primitives after it are
                    // not tested.
                    if (frustum.ContainsPolygon(polyPoints, eye, backfaceCull))
                        return true;
                    pos += primitiveSizes[i] * bindingCount;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Caches the primitive set that the intersect methods read. Triangle strips are rejected
        /// and the cached reference is cleared. Any other type attaches only when both sizes and
        /// indices are non-null.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            m_primitives = domObject.CreateInterface<IPrimitiveSet>();
            int[] primSizes = null;
            int[] primIndices = null;
            if (m_primitives != null)
            {
                if (m_primitives.PrimitiveType != "TRISTRIPS")
                {
                    primSizes = m_primitives.PrimitiveSizes;
                    primIndices = m_primitives.PrimitiveIndices;
                    return primSizes != null && primIndices != null;
                }
                else
                {
                    m_primitives = null;
                }
            }
            return false;
        }

        /// <summary>
        /// The mesh is the parent of this object's parent. If either link is missing the result is
        /// null, and both intersect methods then report no hit.
        /// </summary>
        private IMesh TryGetMesh()
        {
            IMesh mesh = null;
            DomObject primitives = InternalObject.Parent;
            if (primitives != null)
            {
                DomObject triangles = primitives.Parent;
                if (triangles != null)
                {
                    mesh = triangles.CreateInterface<IMesh>();
                }
            }
            return mesh;
        }

        /// <summary>
        /// Runs on every query, so the binding index, buffer and stride follow the mesh's current
        /// data. m_primIndex is -1 when there is no "position" binding.
        /// </summary>
        private void InitData(IMesh mesh)
        {
            m_primIndex = m_primitives.FindBinding("position");
            if (m_primIndex != -1)
            {
                foreach (IDataSet dataSet in mesh.DataSets)
                {
                    if (dataSet.Name == "position")
                    {
                        m_vertexBuffer = dataSet.Data;
                        m_stride = dataSet.ElementSize;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Set in CanAttach; the intersect methods read its sizes, indices and binding count.
        /// </summary>
        private IPrimitiveSet m_primitives;
        /// <summary>
        /// Flat float array of vertex data from the mesh's "position" data set.
        /// </summary>
        private float[] m_vertexBuffer;
        /// <summary>
        /// Number of floats per vertex in m_vertexBuffer.
        /// </summary>
        private int m_stride;
        /// <summary>
        /// Offset of the position entry within each vertex's group of indices, or -1.
        /// </summary>
        private int m_primIndex;
    }
}
