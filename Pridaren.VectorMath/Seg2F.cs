using System;

namespace Pridaren.VectorMath
{
    /// <summary>A 2D line segment from P1 to P2.</summary>
    [Serializable]
    public struct Seg2F
    {
        public Vec2F P1;
        public Vec2F P2;

        public Seg2F(Vec2F p1, Vec2F p2)
        {
            P1 = p1;
            P2 = p2;
        }

        /// <summary>The point of the segment nearest to p.</summary>
        public static Vec2F Project(Seg2F seg, Vec2F p)
        {
            Vec2F d = seg.P2 - seg.P1;
            float length = Vec2F.Dot(d, d);
            if (length == 0)
                return seg.P1;
            float t = Math.Max(0, Math.Min(1, Vec2F.Dot(p - seg.P1, d) / length));
            return seg.P1 + d * t;
        }
    }
}
