/*
 * Keeps a curve as control-point children of a curveType DOM object and derives from them a cached
 * Bezier spline plus a polyline of sampled points. BuildSpline rebuilds that cache only while the
 * dirty flag is set; Interpolate, InterpolateSegment, GetLength, Construct and Render call it
 * first, and Invalidate sets the flag again. Arc-length queries work on the polyline: a table of
 * running lengths is binary-searched and the two bracketing samples are blended linearly. Render
 * draws the same polyline as a line strip.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Games.Editors.Linears
{
	public class Curve : RenderObject, ILinear, IConstructible, ITreeListable
	{
        [DomComplexType("curveType", "gap")]
		public static DomComplexType Type;

        [DomMetaElement("point", "curveType", "gap")]
		public static DomMetaElement PointsElement;

        [DomMetaElement("modifier", "curveType", "gap")]
        public static DomMetaElement ModifierElement;

        [DomMetaAttribute("isClosed", "curveType", "gap")]
		public static DomMetaAttribute IsClosedAttribute;

		/// <summary>
		/// Starts true so the first query builds the cache; m_intPoints holds 10 samples per Bezier
		/// curve plus one end sample, and m_lengths holds the running length at each sample.
		/// </summary>
		bool m_dirty = true;
		BezierSpline m_spline;
		Vec3F[] m_intPoints;
		float[] m_lengths;
 
		public IList<ControlPoint> ControlPoints
		{
			get
			{
				return GetChildren<ControlPoint>(PointsElement);
			}
		}

		/// <summary>
		/// Returns the cached spline without building it: null before the first build, and the
		/// previous spline after Invalidate until some query rebuilds.
		/// </summary>
		public BezierSpline Spline
		{
			get
			{
				return m_spline;
			}
		}

		/// <summary>
		/// Construct adds the returned point through ControlPoints.
		/// </summary>
		public ControlPoint CreatePoint()
		{
			DomObject dom = InternalObject.CreateChild(PointsElement);
			var point = dom.CreateInterface<ControlPoint>();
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
            get
            {
                return GetChildren<IModifier>(ModifierElement);
            }
        }

		/// <summary>
		/// The attribute must hold a bool for the cast; setting it does not call Invalidate, so
		/// callers do that to refresh the cached samples.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				return (bool)InternalObject.GetAttribute(IsClosedAttribute);
			}
			set
			{
				InternalObject.SetAttribute(IsClosedAttribute, value);
			}
		}
		
		public void Invalidate()
		{
			m_dirty = true;
		}

		/// <summary>
		/// t is a fraction of the total length, from 0 to 1; the translation is written into M[12],
		/// M[13] and M[14].
		/// </summary>
		public Matrix4F Interpolate(float t)
		{
			BuildSpline();
			return Interpolate(m_lengths, t);
		}

		/// <summary>
		/// Takes a segment's own parameter, not an arc-length fraction; segmentIndex must be a
		/// valid index into Spline.Curves.
		/// </summary>
		public Vec3F InterpolateSegment(int segmentIndex, float t)
		{
			BuildSpline();
			return m_spline.Curves[segmentIndex].Evaluate(t);
		}
		
		public float GetLength()
		{
			BuildSpline();
			return m_lengths[m_lengths.Length - 1];
		}

		/// <summary>
		/// Running totals with lengths[0] = 0: samples (0,0,0), (3,0,0), (3,4,0) give [0, 3, 7].
		/// </summary>
		private float[] CalcSegmentLengths()
		{
			// 	compute each section
			float[] lengths = new float[m_intPoints.Length];
			for (int i = 1; i < m_intPoints.Length; ++i)
			{
				Vec3F v = m_intPoints[i] - m_intPoints[i - 1];
				lengths[i] = lengths[i - 1] + v.Length;
			}
			return lengths;
		}

		private Matrix4F Interpolate(float[] lengths, float t)
		{
			Matrix4F t1 = null;
			//	Compute arclength of spline
			float arcLength = lengths[lengths.Length - 1];
			// Worked case with lengths [0, 3, 7] and t = 0.5: the target 3.5 is not found,
			// BinarySearch returns ~2, index becomes 2, and the blend factor is (0.5 - 3/7) / (1 -
			// 3/7) = 0.125, giving (3, 0.5, 0). A t above 1 searches past the end and the method
			// returns null.
			int index = System.Array.BinarySearch(lengths, t * arcLength);
			if (index < 0)
			{
				index = -index - 1;
			}
			else
			{
				// On an exact hit, step forward so that index - 1 and index still bracket the
				// value; t = 0 gives index 1, and a hit on the last sample stays there.
				if (index == 0 || index < lengths.Length - 1)
					index++;
			}

			if (index < lengths.Length)
			{
				Vec3F i1 = m_intPoints[index - 1];
				Vec3F i2 = m_intPoints[index];
				float l1 = lengths[index - 1] / arcLength;
				float l2 = lengths[index] / arcLength;
				Vec3F dir = i2 - i1;
				Vec3F result = i1 + Vec3F.Mul(dir, (t - l1) / (l2 - l1));
				// The normalized segment direction sets the matrix rotation before the translation
				// is written in.
				t1 = Util3D.LookAtMatrix(dir / dir.Length);
				t1.M[12] = result.X;
				t1.M[13] = result.Y;
				t1.M[14] = result.Z;
			}

			return t1;
		}

		private void BuildSpline()
		{
			//	Build spline
			if (m_dirty)
			{
				m_dirty = false;
				m_spline = new BezierSpline();
				m_spline.IsClosed = IsClosed;
				foreach (ControlPoint cp in ControlPoints)
				{
					BezierPoint bp = new BezierPoint();
					bp.Position = cp.Translation;
					// Tangents are copied only for points that do not auto-calculate them;
					// otherwise the BezierPoint keeps its own defaults.
					if (!cp.AutoCalcTangent)
					{
						bp.Tangent1 = cp.Tangent1;
						bp.Tangent2 = cp.Tangent2;
					}
					m_spline.Add(bp);
				}

				//	Build intermediate point for interpolation
				int segments = 0;
				foreach(BezierCurve curve in m_spline.Curves)
				{
					segments += 10;
				}
				// One extra slot holds the closing sample, so a spline of 2 curves gets 21 points.
				m_intPoints = new Vec3F[segments + 1];
				int index = 0;
				foreach (BezierCurve curve in m_spline.Curves)
				{
					int i;
					for (i = 0; i < 10; ++i)
					{
						m_intPoints[index++] = curve.Evaluate(i / 10f);
					}
				}
				// A closed curve with more than two points ends back at its first point; otherwise
				// the last control point ends the polyline, so at least one control point is
				// needed.
				if (IsClosed && ControlPoints.Count > 2)
				{
					m_intPoints[index++] = ControlPoints[0].Translation;
				}
				else
				{
					m_intPoints[index++] = ControlPoints[ControlPoints.Count - 1].Translation;
				}

				m_lengths = CalcSegmentLengths();
			}


		}

		public void Construct()
		{
			ControlPoint cp = CreatePoint();
			cp.Translation = new Vec3F(0, 0, 0);
			ControlPoints.Add(cp);

			cp = CreatePoint();
			cp.Translation = new Vec3F(1, 0, 0);
			ControlPoints.Add(cp);

			BuildSpline();
		}

		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> list = new List<DomObject>();

			list.AddRange(InternalObject.GetChildren(ModifierElement));
			list.AddRange(InternalObject.GetChildren(PointsElement));
			return list;
		}

		public override TraverseState Traverse(Stack<SceneNode> graphPath, 
			IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
		{
			base.Traverse(graphPath, renderAction, camera, traverseList);
			// Traversal stops here, so the modifier and point children are not visited as scene
			// nodes.
			return TraverseState.DoNotDescend;
		}

		protected override void Render(SceneNode[] graphPath, RenderState state, 
			IRenderAction action, Camera camera)
		{
			BuildSpline();

			Vec4F color = state.WireframeColor;
			Gl.glColor4f(color.X, color.Y, color.Z, color.W);

			// State is pushed before lighting and blending are turned off, so the pops restore it
			// for later drawing.
			Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glDisable(Gl.GL_BLEND);

			Gl.glPushMatrix();
			Gl.glMultMatrixf(action.TopMatrix.M);

			Gl.glBegin(Gl.GL_LINE_STRIP);

			foreach (Vec3F v in m_intPoints)
			{
				Gl.glVertex3f(v.X, v.Y, v.Z);
			}
			
			Gl.glEnd();
			
			Gl.glPopMatrix();
			Gl.glPopAttrib();
		}

		/// <summary>
		/// Only modifiers are listed; control points are left out.
		/// </summary>
		public IEnumerable<DomObject> GetListableChildren()
		{
			return InternalObject.GetChildren(ModifierElement);
		}
	}
}
