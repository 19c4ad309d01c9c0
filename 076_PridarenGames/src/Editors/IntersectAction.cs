using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    ///<summary>
    /// Class for intersecting a render object list with a Ray.</summary>
    public class IntersectAction
    {
        /// <summary>
        /// Finds the list of intersections with the list of DomObjects and the given ray</summary>
        /// <param name="objects">List of DomObject objects to be tested with ray intersection</param>
        /// <param name="ray">Ray object to be used for intersection tests</param>
        /// <param name="intersectionPoint">[out parameter] point of intersection, if any intersected</param>
        /// <returns>true if ray intersected with any of the supplied objects</returns>
        public bool Do(IEnumerable<DomObject> objects, Ray3F ray, out Vec3F intersectionPoint)
        {
            // Same as the overload below with backface culling off.
            return Do(objects, ray, false, out intersectionPoint);
        }

        /// <summary>
        /// Finds the list of intersections with the list of DomObjects and the given ray</summary>
        /// <param name="objects">List of DomObject objects to be tested with ray intersection</param>
        /// <param name="ray">Ray object to be used for intersection tests</param>
        /// <param name="backfaceCull">Backface cull flag</param>
        /// <param name="intersectionPoint">[out parameter] point of intersection, if any intersected</param>
        /// <returns>true if ray intersected with any of the supplied objects</returns>
        public bool Do(IEnumerable<DomObject> objects, Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint)
        {
            // Hits are collected in instance state, so one call on an instance at a time.
            m_intersections = new List<Vec3F>();
            intersectionPoint = new Vec3F();
            foreach (DomObject obj in objects)
            {
                // Starts from the parent's world transform because DoChild applies the object's
                // own transform.
                Matrix4F xform = CalcWorldSpaceTransform(obj.Parent);
                Matrix4F worldToParentXform = new Matrix4F();
                worldToParentXform.Invert(xform);
                Ray3F parentRay = ray;
                parentRay.Transform(worldToParentXform);
         
                DoChild(obj, parentRay, backfaceCull, xform);
            }
            float closestToEyeSoFar = float.MaxValue;
            foreach (Vec3F point in m_intersections)
            {
                Vec3F diff = (ray.Origin - point);
                // Squared distance gives the same ordering as distance without a square root. With
                // no hits, the point stays the zero vector and false is returned.
                if (diff.LengthSquared < closestToEyeSoFar)
                {
                    intersectionPoint = point;
                    closestToEyeSoFar = (ray.Origin - point).LengthSquared;
                }
            }
            return m_intersections.Count > 0;
        }

        private void DoChild(DomObject obj, Ray3F ray, bool backfaceCull, Matrix4F xform)
        {
            // The transform matrix is shared with sibling calls and changed in place, so each
            // change made here is undone before returning.
            Matrix4F oldToObjectXform = null;
            IBoundable boundable = obj.CreateInterface<IBoundable>();
            if (boundable != null)
            {
                Box box = boundable.BoundingBox;
                // A miss on the bounding box skips the object and its whole subtree. It returns
                // before any transform change, so nothing needs undoing.
                if (!box.Intersects(ray))
                {
                    return;
                }
            }

            IRenderableNode node = obj.CreateInterface<IRenderableNode>();
            if (node != null)
            {
                oldToObjectXform = new Matrix4F();
                oldToObjectXform.Invert(node.Transform);
                // The ray is moved into the object's local space, and children receive it in that
                // space.
                ray.Transform(oldToObjectXform);
                xform.Mul(node.Transform, xform);
            }

            IRenderObject renderObject = obj.CreateInterface<IRenderObject>();
            if (renderObject != null)
            {
                Pridaren.Dom.Rendering.IIntersectable intersectObject = renderObject.GetIntersectable();
                if (intersectObject != null)
                {
                    Vec3F intersection = new Vec3F();
                    if (intersectObject.IntersectRay(ray, backfaceCull, out intersection))
                    {
                        // The local hit is converted back to world space with the accumulated
                        // transform.
                        xform.Transform(intersection, out intersection);
                        m_intersections.Add(intersection);

                    }
                }
            }

            foreach (DomObject child in DomLogicalHierarchy.GetChildren(obj))
            {
                DoChild(child, ray, backfaceCull, xform);
            }
            // Undoing the transform after the children keeps siblings and later objects from
            // inheriting this object's transform.
            if (oldToObjectXform != null)
            {
                xform.Mul(oldToObjectXform, xform);
            }
        }

        /// <summary>
        /// Return intersection info for a collection of Traverse node objects</summary>
        /// <param name="objects">List of Traverse Node objects</param>
        /// <param name="ray">Ray used to intersect the objects</param>
        /// <param name="intersectionPoint">Out parameter for the closest intersection point</param>
        /// <param name="nearestVert">Out parameter for the closest vertex</param>
        public bool Do(ICollection<TraverseNode> objects, Ray3F ray, out Vec3F intersectionPoint, out Vec3F nearestVert)
        {
            Vec3F normal;
            return Do(objects, ray, out intersectionPoint, out nearestVert, out normal);
        }

        /// <summary>
        /// Like the DomObject overload, but each traverse node supplies its own world transform, so
        /// no hierarchy walk is needed.
        /// </summary>
        public bool Do(ICollection<TraverseNode> objects, Ray3F ray, out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F normal)
        {
            m_intersections = new List<Vec3F>();
            List<Vec3F> vertices = new List<Vec3F>();
            List<Vec3F> normals = new List<Vec3F>();
            intersectionPoint = new Vec3F();
            nearestVert = new Vec3F();
            normal = new Vec3F();

            foreach (TraverseNode node in objects)
            {
                Pridaren.Dom.Rendering.IIntersectable objectMeshToIntersect = node.RenderObject.GetIntersectable();
                if (objectMeshToIntersect != null)
                {
                    Matrix4F localToWorldMatrix = node.Transform;
                    Matrix4F worldToLocalMatrix = new Matrix4F();
                    worldToLocalMatrix.Invert(localToWorldMatrix);

                    Ray3F localRay = new Ray3F();
                    localRay = ray;
                    // The ray is tested in the mesh's local space; hit results are converted back
                    // to world space below.
                    localRay.Transform(worldToLocalMatrix);
                    // Culling follows each node's own render state rather than a caller flag.
                    bool backfaceCulling = (node.RenderState.RenderMode & RenderMode.BackFaceCull) != 0;
                    Vec3F hitPoint, hitVert, hitNormal;
                    bool intersected = objectMeshToIntersect.IntersectRay(localRay, backfaceCulling, out hitPoint, out hitVert, out hitNormal);
                    if (intersected)
                    {
                        localToWorldMatrix.Transform(hitPoint, out hitPoint);
                        localToWorldMatrix.Transform(hitVert, out hitVert);
                        localToWorldMatrix.TransformNormal(hitNormal, out hitNormal);
                        // Normals go through TransformNormal and are renormalized, since scaling
                        // in the matrix changes their length.
                        hitNormal.Normalize();
                        m_intersections.Add(hitPoint);
                        vertices.Add(hitVert);
                        normals.Add(hitNormal);
                    }
                }
            }

            float closestToEyeSoFar = float.MaxValue;
            {
                // The point, vertex and normal lists are filled together, so index i keeps them
                // aligned.
                int i = 0;
                foreach (Vec3F point in m_intersections)
                {
                    Vec3F diff = (ray.Origin - point);
                    if (diff.LengthSquared < closestToEyeSoFar)
                    {
                        intersectionPoint = point;
                        nearestVert = vertices[i];
                        normal = normals[i];
                        closestToEyeSoFar = (ray.Origin - point).LengthSquared;
                    }
                    ++i;
                }
                return m_intersections.Count > 0;
            }
        }
        
        private Matrix4F CalcWorldSpaceTransform(DomObject obj)
        {
            // Walks from the object up to the root, composing the transform of every renderable
            // node on the way; objects without one add nothing.
            Matrix4F xform = new Matrix4F();

            DomObject currObj = obj;
            while (currObj != null)
            {
                IRenderableNode node = currObj.CreateInterface<IRenderableNode>();
                if (node != null)
                {
                    xform.Mul(xform, node.Transform);
                }

                currObj = currObj.Parent;
            }
            return xform;
        }

        private List<Vec3F> m_intersections;
    }
}
