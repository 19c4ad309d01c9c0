namespace SceneInterfaces
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Dom.Rendering;
    using Pridaren.Games.Editors.Linears;
    using Pridaren.Games.Viewers;
    using Pridaren.Graphics;
    using Pridaren.Graphics.OpenGL;
    using Pridaren.VectorMath;
    using Tao.OpenGl;

    /// <summary>
    /// Polyline path adapter: control points joined by straight segments, open or closed, drawn as
    /// a wireframe line in the viewport.
    /// </summary>
    public class PolyLine : RenderObject, ILinear, IConstructible, ITreeListable
    {
        /// <summary>
        /// Definition of a PolyLine object type
        /// </summary>
        [DomComplexType("polyLineType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("point", "polyLineType", "gap")]
        internal static DomMetaElement PointsElement;

        [DomMetaElement("modifier", "polyLineType", "gap")]
        internal static DomMetaElement ModifierElement;

        [DomMetaAttribute("isClosed", "polyLineType", "gap")]
        internal static DomMetaAttribute IsClosedAttribute;

        /// <summary>
        /// Create a new controlpoint (creates child "point" DomObject)
        /// </summary>
        /// <returns>New controlpoint</returns>
        public IControlPoint CreatePoint()
        {
            // The new point is a child DomObject created under this polyline's "point" element.
            DomObject ControlPoint = this.InternalObject.CreateChild(PointsElement);
            IControlPoint Point = ControlPoint.CreateInterface<IControlPoint>();
            Point.Translation = new Vec3F(0.0f, 0.0f, 0.0f);
            return Point;
        }

        public IList<IControlPoint> ControlPoints
        {
            get
            {
                return this.GetChildren<IControlPoint>(PointsElement);
            }
        }

        public IList<IModifier> Modifiers
        {
            get
            {
                return this.GetChildren<IModifier>(ModifierElement);
            }
        }

        public bool IsClosed
        {
            get
            {
                return (bool)this.InternalObject.GetAttribute(IsClosedAttribute);
            }

            set
            {
                this.InternalObject.SetAttribute(IsClosedAttribute, value);
            }
        }

        public void Invalidate()
        {
        }

        public Matrix4F Interpolate(float t)
        {
            return this.Interpolate(this.CalcSegmentLengths(), t);
        }

        public Vec3F InterpolateSegment(int segmentIndex, float t)
        {
            Vec3F p0, p1;
            // On a closed line the index Count - 1 is the closing segment from the last point back
            // to point 0.
            if (this.IsClosed && segmentIndex == this.ControlPoints.Count - 1)
            {
                p0 = this.ControlPoints[this.ControlPoints.Count - 1].Translation;
                p1 = this.ControlPoints[0].Translation;
            }
            else
            {
                // For open lines, and closed lines below the last index, segmentIndex must be no
                // more than Count - 2, or the second lookup leaves the list.
                p0 = this.ControlPoints[segmentIndex].Translation;
                p1 = this.ControlPoints[segmentIndex + 1].Translation;
            }

            Vec3F distance = p1 - p0;
            // Plain linear blend: t = 0 gives p0, t = 1 gives p1, and values outside 0..1
            // extrapolate along the segment.
            return p0 + (distance * t);
        }

        public float GetLength()
        {
            float[] lengths = this.CalcSegmentLengths();
            // The last cumulative length is the full length of the open path; the closing segment
            // of a closed line is not included, and an empty point list throws here.
            return lengths[this.ControlPoints.Count - 1];
        }

        /// <summary>
        /// Returns the path length between all controlpoints, pathLengths[0] is allways 0 since path starts at controlpoint[0]
        /// </summary>
        /// <returns>float[] of all pathLengths of the linear, indexes are corresponding to ControlPoints indexes</returns>
        private float[] CalcSegmentLengths()
        {
            // Index 0 stays 0 by default; each later entry adds one segment, so points at x = 0,
            // 3, 7 give 0, 3, 7.
            float[] pathLengths = new float[this.ControlPoints.Count];
            for (int i = 1; i < this.ControlPoints.Count; i++)
            {
                IControlPoint prevPoint = this.ControlPoints[i - 1];
                IControlPoint currPoint = this.ControlPoints[i];
                Vec3F diff = currPoint.Translation - prevPoint.Translation;
                pathLengths[i] = pathLengths[i - 1] + diff.Length;
            }

            return pathLengths;
        }

        private Matrix4F Interpolate(float[] lengths, float t)
        {
            Matrix4F transform = null;
            // A zero total length, as when all points coincide, makes every normalized length
            // below NaN.
            float totalLength = lengths[this.ControlPoints.Count - 1];
            // BinarySearch finds the first cumulative length past t * total; with lengths 0, 3, 7
            // and t = 0.5 the target 3.5 misses, giving ~2, so index 2 selects the segment from
            // point 1 to point 2.
            int index = Array.BinarySearch(lengths, t * totalLength);
            if (index < 0)
            {
                index = -index - 1;
            }
            else
            {
                // An exact hit on a stored length moves to the next segment, so t = 0 uses segment
                // 0 to 1; an exact hit on the last length stays on the last segment.
                if (index == 0 || index < lengths.Length - 1)
                {
                    index++;
                }
            }

            // Only when index is inside the array is a transform built; t past 1, or a path with
            // fewer than two points, returns null.
            if (index < lengths.Length)
            {
                Vec3F p0 = this.ControlPoints[index - 1].Translation;
                Vec3F p1 = this.ControlPoints[index].Translation;
                float length0 = lengths[index - 1] / totalLength;
                float length1 = lengths[index] / totalLength;
                Vec3F diff = p1 - p0;
                // Rescales t from the whole path to this segment: with normalized bounds 0.43 and
                // 1.0 and t = 0.5, the fraction is about 0.12.
                Vec3F pos = p0 + Vec3F.Mul(diff, (t - length0) / (length1 - length0));
                // Orientation follows the segment direction; two coincident points give a
                // zero-length diff and a division by zero here.
                transform = Util3D.LookAtMatrix(diff / diff.Length);
                // Elements 12 to 14 carry the translation, so the position overwrites whatever
                // translation LookAtMatrix produced.
                transform.M[12] = pos.X;
                transform.M[13] = pos.Y;
                transform.M[14] = pos.Z;
            }

            return transform;
        }

        #region IConstructible Members

        /// <summary>
        /// Construct the polyline with two default control points
        /// </summary>
        public void Construct()
        {
            // Two points one unit apart along x give a new polyline a non-zero length, so
            // interpolation has a segment to use.
            IControlPoint ControlPoint = this.CreatePoint();
            ControlPoint.Translation = new Vec3F(0.0f, 0.0f, 0.0f);
            this.ControlPoints.Add(ControlPoint);

            ControlPoint = this.CreatePoint();
            ControlPoint.Translation = new Vec3F(1.0f, 0.0f, 0.0f);
            this.ControlPoints.Add(ControlPoint);
        }

        #endregion

        #region IHierarchical Members

        /// <summary>
        /// Returns a list of all children
        /// </summary>
        /// <returns>Children list</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            // Modifiers come before points in the hierarchy, while the tree view below lists only
            // modifiers.
            children.AddRange(this.InternalObject.GetChildren(ModifierElement));
            children.AddRange(this.InternalObject.GetChildren(PointsElement));
            return children;
        }

        /// <summary>
        /// Traverse graph for rendering.
        /// </summary>
        /// <param name="graphPath">Path traversed to get to node</param>
        /// <param name="renderAction">Render action</param>
        /// <param name="camera">Camera doing the rendering</param>
        /// <param name="traverseList">List to store nodes in for possible later processing (optional)</param>
        /// <returns>Result of traverse</returns>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            base.Traverse(graphPath, renderAction, camera, traverseList);
            // Stop keeps the traversal from descending further, since this node draws its own
            // points.
            return TraverseState.Stop;
        }
        #endregion

        /// <summary>
        /// Render VisualModel using the specified path and RenderState.
        /// </summary>
        /// <param name="graphPath">Path to node to render</param>
        /// <param name="state">Current RenderState</param>
        /// <param name="action">Render action</param>
        /// <param name="camera">Camera doing the rendering</param>
        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            Vec4F col = state.WireframeColor;
            Gl.glColor4f(col.X, col.Y, col.Z, col.W);
            // Saves the enable bits so lighting and blending are switched back on by glPopAttrib;
            // the push and pop pairs must stay matched.
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glPushMatrix();
            // Points are in local space, so the current top matrix is applied before emitting
            // vertices.
            Gl.glMultMatrixf(action.TopMatrix.M);
            if (IsClosed)
            {
                // LINE_LOOP draws the closing segment from the last point to the first without
                // repeating a vertex.
                Gl.glBegin(Gl.GL_LINE_LOOP);
            }
            else
            {
                Gl.glBegin(Gl.GL_LINE_STRIP);
            }

            foreach (IControlPoint p in this.ControlPoints)
            {
                Vec3F v = p.Translation;
                Gl.glVertex3f(v.X, v.Y, v.Z);
            }

            Gl.glEnd();
            Gl.glPopMatrix();
            Gl.glPopAttrib();
        }

        #region ITreeListable Members

        /// <summary>
        /// Returns a list of the types children used in the Trees
        /// </summary>
        /// <returns>An IEnumerable list of children</returns>
        public IEnumerable<DomObject> GetListableChildren()
        {
            return this.InternalObject.GetChildren(ModifierElement);
        }

        #endregion
    }
}
