using System;
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Tao.OpenGl;
using Pridaren.Graphics.OpenGL;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using System.Globalization;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>
    /// Displays a wireframe cube</summary>
    public class DisplayProxyCube : DisplayProxyShape, IGeometricPick, IIntersectable
    {
        // this instance's width, height, (and depth)
        private float m_length;

        /// <summary>
        /// This is measured in viewport pixels: a wire-mode hit counts only within 4 pixels of a
        /// projected edge.
        /// </summary>
        private static float EdgeEpsilon = 4.0f;

        /// <summary>
        /// Calculates the bound box of this representation</summary>
        /// <returns>Bound box</returns>
        public override Box CalculateBoundingBox()
        {
            float halfLength = m_length * 0.5f;

            return new Box(
                new Vec3F(-halfLength, -halfLength, -halfLength),
                new Vec3F(halfLength, halfLength, halfLength));
        }

        /// <summary>
        /// Returns whether ray intersects cube</summary>
        /// <param name="ray">Ray</param>
        /// <param name="camera">Camera</param>
        /// <param name="renderState">Render state</param>
        /// <param name="localToWorld">Local to world transform</param>
        /// <param name="renderAction">Render action</param>
        /// <param name="intersectionPoint">Output intersection point. Only valid if return value is true.</param>
        /// <param name="nearestVert">Output nearest vertex on face to intersection point. Only valid if return value
        ///                           is true.</param>
        /// <param name="normal">Output normal vector. Only valid if return value is true.</param>
        /// <param name="userData">This pick's user data, a list of unsigned integers used to associate this pick record
        /// with its owner</param>
        /// <returns>True iff there is an intersection.</returns>
        public bool IntersectRay(
            Ray3F ray,
            Camera camera,
            RenderState renderState,
            Matrix4F localToWorld,
            IRenderAction renderAction,
            out Vec3F intersectionPoint,
            out Vec3F nearestVert,
            out Vec3F normal,
            List<uint> userData)
        {
            bool backfaceCull = (renderState.RenderMode & RenderMode.CullBackFace) != 0;

            // This overload reads back-face culling from the render state; the other public
            // overloads take it directly and pass no camera, so they never use the edge-only test.
            return IntersectRay(ray, camera, backfaceCull, localToWorld, renderAction, out intersectionPoint, out nearestVert, out normal, userData);
        }

        /// <summary>
        /// Returns whether ray intersects cube</summary>
        /// <param name="ray">Ray</param>
        /// <param name="backfaceCull">Indicates whether back face culling is enabled</param>
        /// <param name="intersectionPoint">Output intersection point. Only valid if return value is true.</param>
        /// <returns>True iff there is an intersection.</returns>
        public bool IntersectRay(
            Ray3F ray,
            bool backfaceCull,
            out Vec3F intersectionPoint)
        {
            Vec3F nearestVert;
            Vec3F normal;
            return IntersectRay(
                ray,
                null,
                backfaceCull,
                null,
                null,
                out intersectionPoint,
                out nearestVert,
                out normal,
                null);
        }

        /// <summary>
        /// Returns whether ray intersects cube</summary>
        /// <param name="ray">Ray</param>
        /// <param name="backfaceCull">Indicates whether back face culling is enabled</param>
        /// <param name="intersectionPoint">Output intersection point. Only valid if return value is true.</param>
        /// <param name="nearestVert">Output nearest vertex on face to intersection point. Only valid if return value
        ///                           is true.</param>
        /// <param name="normal">Output normal vector. Only valid if return value is true.</param>
        /// <returns>True iff there is an intersection.</returns>
        public bool IntersectRay(
            Ray3F ray,
            bool backfaceCull,
            out Vec3F intersectionPoint,
            out Vec3F nearestVert,
            out Vec3F normal)
        {
            return IntersectRay(
                ray,
                null,
                backfaceCull,
                null,
                null,
                out intersectionPoint,
                out nearestVert,
                out normal,
                null);
        }

        /// <summary>
        /// Returns whether frustum intersects cube</summary>
        /// <param name="frustum">Frustum</param>
        /// <param name="eye">Eye position, in object space</param>
        /// <param name="renderState">Render state</param>
        /// <param name="userData">This pick's user data, a list of unsigned integers used to associate this pick record
        /// with its owner</param>
        /// <returns>True iff there is an intersection.
        /// If back faces are not culled and the eye position is within the cube, returns false.</returns>
        public bool IntersectFrustum(Frustum frustum, Vec3F eye, RenderState renderState, List<uint> userData)
        {
            bool backfaceCull = (renderState.RenderMode & RenderMode.CullBackFace) != 0;

            // without back face culling, the cube can't be picked from inside
            if (!backfaceCull)
            {
                float halfLength = m_length * 0.5f;
                // The inside test uses strict comparisons, so an eye exactly on a face is treated
                // as outside.
                if (Math.Abs(eye.X) < halfLength && Math.Abs(eye.Y) < halfLength && Math.Abs(eye.Z) < halfLength)
                    return false;
            }

            var boundingBox = CalculateBoundingBox();

            // The box is in object space, so the frustum is expected in object space as well, like
            // the eye position.
            return frustum.Contains(boundingBox);
        }

        /// <summary>
        /// Loads the display proxy from the given DOM object</summary>
        /// <param name="domObject">Dom object</param>
        /// <returns>True if successful</returns>
        protected internal override bool LoadFrom(DomObject domObject)
        {
            // get width (which is the same as the length and the height of the cube)
            string widthAnnotation = Annotations.GetWidth(domObject.Type);

            // One annotation sets all three sides of the cube.
            if (widthAnnotation == null) return false;

            return float.TryParse(
                widthAnnotation,
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out m_length);
        }

        /// <summary>
        /// Renders the display proxy</summary>
        /// <param name="action">Render action</param>
        /// <param name="state">Current render state</param>
        /// <param name="renderStyle">Current render style</param>
        protected override void RenderInternal(IRenderAction action, RenderState state, Util3D.RenderStyle renderStyle)
        {
            Util3D.DrawCubeDisplayList(m_length, renderStyle);
        }

        private bool IntersectRay(
            Ray3F ray,
            Camera camera,
            bool backfaceCull,
            Matrix4F localToWorld,
            IRenderAction renderAction,
            out Vec3F intersectionPoint,
            out Vec3F nearestVert,
            out Vec3F normal,
            List<uint> userData)
        {
            // This method imitates intersection with a wireframe cube by intersecting with a larger solid cube
            // whose substantial part is not rendered.

            intersectionPoint = new Vec3F();
            nearestVert = new Vec3F();
            normal = new Vec3F();

            float halfLength = m_length * 0.5f;

            float edgeThickness = 0f;
            Matrix4F localToScreen = new Matrix4F();
            bool onlyConsiderEdges = false;
            // The edge-only test reads this proxy's own mode, not the passed state, and needs a
            // camera and an action to project points to the screen.
            if ((renderAction != null) && ((camera != null) && (((RenderState.RenderMode & RenderMode.Wireframe) != 0) &&
                ((RenderState.RenderMode & RenderMode.Smooth) == 0))))
            {
                onlyConsiderEdges = true;
                // In wire-only mode back faces are visible, so they must also be pickable.
                backfaceCull = false;
                // The faces are enlarged by 20% of the side on each axis so a ray near an edge
                // still hits a plane; OnEdge then filters the hits in screen space.
                edgeThickness = 0.2f * m_length;

                localToScreen = Matrix4F.Multiply(
                    localToWorld,
                    camera.ViewMatrix);
                // The view and projection are multiplied in, giving a local-to-clip transform for
                // TransformToViewport.
                localToScreen.Mul(localToScreen, camera.ProjectionMatrix);
            }

            float minDist = float.MaxValue;
            Vec3F temp = new Vec3F();

            for (int i = 0; i < 6; i++)
            {
                // Plane3F is copied here, so setting Distance below leaves the static table
                // unchanged.
                Plane3F offsetPlane = s_planes[i];

                if (!backfaceCull || Vec3F.Dot(offsetPlane.Normal, ray.Direction) < 0)
                {

                    // The table's 0.5 distance is replaced with the actual half side, so the
                    // planes bound a cube of side m_length.
                    offsetPlane.Distance = halfLength;

                    if (ray.IntersectPlane(offsetPlane, out temp))
                    {
                        if (Math.Abs(temp.X) <= halfLength + edgeThickness &&
                            Math.Abs(temp.Y) <= halfLength + edgeThickness &&
                            Math.Abs(temp.Z) <= halfLength + edgeThickness)
                        {
                            float dist = ray.GetDistanceToProjection(temp);

                            if (dist < minDist)
                            {
                                if (!onlyConsiderEdges || OnEdge(temp, i, localToScreen, renderAction))
                                {
                                    minDist = dist;
                                    intersectionPoint = temp;
                                    normal = offsetPlane.Normal;
                                    // In edge mode the first edge hit wins even if a later face
                                    // would be nearer.
                                    if (onlyConsiderEdges)
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // finish computing nearest vert
            if (minDist < float.MaxValue)
            {
                // Each axis is snapped to the sign of the hit point, giving the cube corner in
                // that octant; a zero coordinate snaps to the positive side.
                nearestVert = intersectionPoint;
                if (nearestVert.X < 0)
                    nearestVert.X = -halfLength;
                else
                    nearestVert.X = halfLength;

                if (nearestVert.Y < 0)
                    nearestVert.Y = -halfLength;
                else
                    nearestVert.Y = halfLength;

                if (nearestVert.Z < 0)
                    nearestVert.Z = -halfLength;
                else
                    nearestVert.Z = halfLength;

                return true;
            }

            return false;
        }

        private bool OnEdge(Vec3F pt, int plane,
        Matrix4F localToScreen, IRenderAction renderAction)
        {
            float halfLength = m_length * 0.5f;

            Vec2F pt2d = To2D(pt, plane);
            Vec2F snappedPt = new Vec2F(pt2d.X, pt2d.Y);
            Vec2F absPt = new Vec2F(Math.Abs(pt2d.X), Math.Abs(pt2d.Y));

            // The point is snapped toward the nearer border along the dominant axis, then the
            // other axis is clamped; this gives the closest point on the face outline.
            if (absPt.X >= absPt.Y)
            {
                if (pt2d.X > 0)
                    snappedPt.X = halfLength;
                else
                    snappedPt.X = -halfLength;

                if (pt2d.Y < -halfLength)
                    snappedPt.Y = -halfLength;
                else if (pt2d.Y > halfLength)
                    snappedPt.Y = halfLength;
            }
            else
            {
                if (pt2d.Y > 0)
                    snappedPt.Y = halfLength;
                else
                    snappedPt.Y = -halfLength;

                if (pt2d.X < -halfLength)
                    snappedPt.X = -halfLength;
                else if (pt2d.X > halfLength)
                    snappedPt.X = halfLength;
            }

            Vec3F snappedPt3d = To3D(snappedPt, plane);

            // The hit point and the snapped point are both projected, so the threshold is in
            // pixels whatever the distance or zoom.
            Vec2F screenPt = TransformUtils.TransformToViewport(
                pt, localToScreen, renderAction.ViewportWidth, renderAction.ViewportHeight);
            Vec2F screenSnappedPt = TransformUtils.TransformToViewport(
                snappedPt3d, localToScreen, renderAction.ViewportWidth, renderAction.ViewportHeight);

            float screenDist = (screenPt - screenSnappedPt).Length;

            if (screenDist <= EdgeEpsilon)
                return true;
            return false;
        }

        /// <summary>
        /// Faces come in pairs: 0 and 1 are ±X, 2 and 3 are ±Y, 4 and 5 are ±Z. The 2D coordinates
        /// are the two axes that lie in the face.
        /// </summary>
        private Vec2F To2D(Vec3F vec, int plane)
        {
            if (plane <= 1)
                return new Vec2F(vec.Y, vec.Z);
            else if (plane <= 3)
                return new Vec2F(vec.X, vec.Z);
            else
                return new Vec2F(vec.X, vec.Y);
        }

        private Vec3F To3D(Vec2F vec, int plane)
        {
            // The fixed coordinate is rebuilt from the face normal; for example plane 1 with a
            // side of 2 gives X = -1.
            if (plane <= 1)
                return new Vec3F(0.5f * m_length * s_planes[plane].Normal.X, vec.X, vec.Y);
            else if (plane <= 3)
                return new Vec3F(vec.X, 0.5f * m_length * s_planes[plane].Normal.Y, vec.Y);
            else
                return new Vec3F(vec.X, vec.Y, 0.5f * m_length * s_planes[plane].Normal.Z);
        }

        /// <summary>
        /// The order must match the index pairing used by To2D and To3D; the 0.5 distance is
        /// replaced before each use.
        /// </summary>
        private static Plane3F[] s_planes = new Plane3F[]
        {
            new Plane3F(new Vec3F(1, 0, 0), 0.5f),
            new Plane3F(new Vec3F(-1, 0, 0), 0.5f),
            new Plane3F(new Vec3F(0, 1, 0), 0.5f),
            new Plane3F(new Vec3F(0, -1, 0), 0.5f),
            new Plane3F(new Vec3F(0, 0, 1), 0.5f),
            new Plane3F(new Vec3F(0, 0, -1), 0.5f)
        };
    }
}
