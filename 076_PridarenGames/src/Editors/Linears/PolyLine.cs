/*
 * Stores a polyline as a DOM node whose ordered point children are its vertices, along with
 * modifier children and a closed flag, and draws it as an OpenGL line. Position queries use
 * running distances. CalcSegmentLengths sums the distance from point to point, and Interpolate
 * maps a parameter t onto that total to find a segment and build a frame facing along it.
 * InterpolateSegment works on one segment at a time and includes the closing segment, while the
 * length-based queries cover only the open chain of points.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors.Linears
{
	public class PolyLine : RenderObject, ILinear, IConstructible, ITreeListable
	{
		#region DOM Meta

        [DomComplexType("polyLineType", "gap")]
		public static DomComplexType Type = null;

        [DomMetaElement("point", "polyLineType", "gap")]
        public static DomMetaElement PointsElement = null;

        [DomMetaElement("modifier", "polyLineType", "gap")]
        public static DomMetaElement ModifierElement = null;

        [DomMetaAttribute("isClosed", "polyLineType", "gap")]
        public static DomMetaAttribute IsClosedAttribute = null;

		#endregion

		#region Interpolation

        /// <summary>
        /// Point children in document order; this order is the vertex order, so reordering the
        /// children reshapes the line. Each access calls GetChildren again.
        /// </summary>
        public IList<ControlPoint> ControlPoints
        {
            get { return GetChildren<ControlPoint>(PointsElement); }
        }

        public ControlPoint CreatePoint()
        {
            DomObject child = InternalObject.CreateChild(PointsElement);
            ControlPoint point = child.CreateInterface<ControlPoint>();
            point.Translation = new Vec3F(0, 0, 0);
            return point;
        }

        IList<IControlPoint> ILinear.ControlPoints
        {
            get { return GetChildren<IControlPoint>(PointsElement); }
        }

        IControlPoint ILinear.CreatePoint()
        {
            return CreatePoint();
        }

        public IList<IModifier> Modifiers
        {
            get { return GetChildren<IModifier>(ModifierElement); }
        }

        /// <summary>
        /// When true, InterpolateSegment treats index Count - 1 as the segment from the last point
        /// back to the first, and Render draws a line loop.
        /// </summary>
        public bool IsClosed
        {
            get { return (bool)InternalObject.GetAttribute(IsClosedAttribute); }
            set { InternalObject.SetAttribute(IsClosedAttribute, value); }
        }


        public void Invalidate()
        {
        }

		public Matrix4F Interpolate(float t)
		{
			return Interpolate(CalcSegmentLengths(), t);
		}

		/// <summary>
		/// Blends linearly between the two ends of one segment: t = 0 gives the start point, 0.5
		/// the midpoint and 1 the end. Segment i runs from point i to point i + 1, except that on a
		/// closed line index Count - 1 is the segment from the last point back to point 0.
		/// </summary>
		public Vec3F InterpolateSegment(int segmentIndex, float t)
		{
            Vec3F start, end;
            if (IsClosed && segmentIndex == ControlPoints.Count - 1)
            {
                start = ControlPoints[ControlPoints.Count - 1].Translation;
                end = ControlPoints[0].Translation;
            }
            else
            {
                start = ControlPoints[segmentIndex].Translation;
                end = ControlPoints[segmentIndex + 1].Translation;
            }
            Vec3F delta = end - start;
            return start + (delta * t);
        }

        /// <summary>
        /// Returns the last running total, which is the length of the open chain without any
        /// closing segment. For points (0,0,0), (3,0,0), (3,4,0) this is 7.
        /// </summary>
        public float GetLength()
        {
            float[] lengths = CalcSegmentLengths();
            return lengths[ControlPoints.Count - 1];
        }

		#endregion

		#region Implementation

        /// <summary>
        /// Entry 0 is 0, and entry i is the distance walked from point 0 to point i. For points
        /// (0,0,0), (3,0,0), (3,4,0) the result is [0, 3, 7]. The entries never decrease, which the
        /// binary search in Interpolate relies on.
        /// </summary>
        private float[] CalcSegmentLengths()
        {
            float[] lengths = new float[ControlPoints.Count];
            for (int i = 1; i < ControlPoints.Count; i++)
            {
                ControlPoint pt0 = ControlPoints[i - 1];
                ControlPoint pt1 = ControlPoints[i];
                Vec3F delta = pt1.Translation - pt0.Translation;
                lengths[i] = lengths[i - 1] + delta.Length;
            }
            return lengths;
        }

        /// <summary>
        /// Finds the segment whose range of running totals holds t * total. Example with lengths
        /// [0, 3, 7] and t = 0.5: the target 3.5 is not found, index becomes 2, and the segment
        /// runs from point 1 to point 2. The fraction is (0.5 - 3/7) / (1 - 3/7) = 0.125, which
        /// gives position (3, 0.5, 0).
        /// </summary>
        private Matrix4F Interpolate(float[] lengths, float t)
        {
            Matrix4F xform = null;
            float total = lengths[ControlPoints.Count - 1];
            // Array.BinarySearch returns the matching index or, when the value is absent, the
            // complement of the first larger entry's index. A target past the last entry therefore
            // yields the array length, and the method returns null.
            int index = Array.BinarySearch(lengths, t * total);
            if (index < 0)
            {
                // (-index) - 1 equals ~index, which recovers the first larger entry; that entry is
                // the segment's end point.
                index = (-index) - 1;
            }
            else
            {
                // An exact hit on a point moves on to the following segment; a hit on the last
                // point stays on the last segment.
                if (index == 0 || index < lengths.Length - 1)
                    index++;
            }

            // With fewer than two points the index passes the end and null is returned.
            if (index < lengths.Length)
            {
                Vec3F start = ControlPoints[index - 1].Translation;
                Vec3F end = ControlPoints[index].Translation;
                float sum0 = lengths[index - 1] / total;
                float sum1 = lengths[index] / total;
                Vec3F delta = end - start;
                Vec3F pos = start + Vec3F.Mul(delta, (t - sum0) / (sum1 - sum0));

                // The rotation faces along the normalised segment direction. Elements 12 to 14
                // take the position, the slots that OpenGL reads as translation when Render passes
                // a Matrix4F.M array to glMultMatrixf.
                xform = Util3D.LookAtMatrix(delta / delta.Length);
                xform.M[12] = pos.X;
                xform.M[13] = pos.Y;
                xform.M[14] = pos.Z;
            }
            return xform;
        }

        public void Construct()
        {
            ControlPoint p0 = CreatePoint();
            p0.Translation = new Vec3F(0, 0, 0);
            ControlPoints.Add(p0);

            ControlPoint p1 = CreatePoint();
            p1.Translation = new Vec3F(1, 0, 0);
            ControlPoints.Add(p1);
        }

		#endregion

		#region IHierarchical Members

        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            children.AddRange(InternalObject.GetChildren(ModifierElement));
            children.AddRange(InternalObject.GetChildren(PointsElement));
            return children;
        }

        #endregion

        #region Rendering

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            base.Traverse(graphPath, renderAction, camera, traverseList);
            return TraverseState.Dontcare;
        }

        protected override void Render(SceneNode[] graphPath, Pridaren.Graphics.RenderState state, IRenderAction action, Camera camera)
        {
            Vec4F color = state.WireframeColor;

            Gl.glColor4f(color.X, color.Y, color.Z, color.W);

            // Saving the enable bits lets glPopAttrib restore lighting and blending afterwards, so
            // the disables affect only this line.
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glDisable(Gl.GL_BLEND);

            Gl.glPushMatrix();
            Gl.glMultMatrixf(action.TopMatrix.M);

            // GL_LINE_LOOP adds the segment from the last point back to the first, matching the
            // closing segment in InterpolateSegment.
            if (IsClosed)
                Gl.glBegin(Gl.GL_LINE_LOOP);
            else
                Gl.glBegin(Gl.GL_LINE_STRIP);

            Vec3F p;
            foreach (ControlPoint pt in ControlPoints)
            {
                p = pt.Translation;
                Gl.glVertex3f(p.X, p.Y, p.Z);
            }

            Gl.glEnd();

            Gl.glPopMatrix();

            Gl.glPopAttrib();
        }

        #endregion

        #region IListable Members

        public IEnumerable<DomObject> GetListableChildren()
        {
            return InternalObject.GetChildren(ModifierElement);
        }

        #endregion

    }
}
