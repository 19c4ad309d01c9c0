using System;
using System.Collections.Generic;

namespace Pridaren.VectorMath
{
    /// <summary>
    /// A point of a Bezier spline with its two handles as offsets from Position (Tangent1 the
    /// one before the point, Tangent2 the one after). Zero handles are worked out by the spline.
    /// </summary>
    [Serializable]
    public class BezierPoint
    {
        public Vec3F Position;
        public Vec3F Tangent1;
        public Vec3F Tangent2;
    }

    /// <summary>A cubic Bezier segment from P0 to P3 with control points P1 and P2.</summary>
    [Serializable]
    public class BezierCurve
    {
        public BezierCurve(Vec3F p0, Vec3F p1, Vec3F p2, Vec3F p3)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
            P3 = p3;
        }

        public Vec3F P0, P1, P2, P3;

        /// <summary>P0 to P3.</summary>
        public Vec3F[] ControlPoints { get { return new[] { P0, P1, P2, P3 }; } }

        /// <summary>The point at t from 0 (P0) to 1 (P3).</summary>
        public Vec3F Evaluate(float t)
        {
            float s = 1 - t;
            return P0 * (s * s * s) + P1 * (3 * s * s * t) + P2 * (3 * s * t * t) + P3 * (t * t * t);
        }
    }

    /// <summary>
    /// Bezier segments through a list of points (back to the first when closed). A point with
    /// zero handles gets handles along the line from its neighbour before to its neighbour after,
    /// a sixth of that distance long (a third of the chord at an open end).
    /// </summary>
    [Serializable]
    public class BezierSpline
    {
        public bool IsClosed { get; set; }

        public void Add(BezierPoint point)
        {
            m_points.Add(point);
        }

        public IList<BezierCurve> Curves
        {
            get
            {
                List<BezierCurve> curves = new List<BezierCurve>();
                int n = m_points.Count;
                int segments = IsClosed ? n : n - 1;
                for (int i = 0; i < segments && n > 1; i++)
                {
                    BezierPoint a = m_points[i], b = m_points[(i + 1) % n];
                    curves.Add(new BezierCurve(a.Position, a.Position + Handle(i, true), b.Position + Handle((i + 1) % n, false), b.Position));
                }
                return curves;
            }
        }

        private Vec3F Handle(int index, bool after)
        {
            BezierPoint point = m_points[index];
            Vec3F given = after ? point.Tangent2 : point.Tangent1;
            if (given != Vec3F.ZeroVector || point.Tangent1 != Vec3F.ZeroVector || point.Tangent2 != Vec3F.ZeroVector)
                return given;
            int n = m_points.Count;
            bool first = index == 0 && !IsClosed, last = index == n - 1 && !IsClosed;
            Vec3F previous = first ? point.Position : m_points[(index + n - 1) % n].Position;
            Vec3F next = last ? point.Position : m_points[(index + 1) % n].Position;
            Vec3F direction = (next - previous) / (first || last ? 3f : 6f);
            return after ? direction : -direction;
        }

        private readonly List<BezierPoint> m_points = new List<BezierPoint>();
    }
}
