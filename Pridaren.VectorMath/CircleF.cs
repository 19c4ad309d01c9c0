using System;

namespace Pridaren.VectorMath
{
    /// <summary>A 2D circle.</summary>
    [Serializable]
    public struct CircleF
    {
        public Vec2F Center;
        public float Radius;

        public CircleF(Vec2F center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>The circle through three points; collinear points give a zero circle at the first.</summary>
        public CircleF(Vec2F a, Vec2F b, Vec2F c)
        {
            float d = 2 * Vec2F.PerpDot(b - a, c - a);
            if (Math.Abs(d) < 1e-12f)
            {
                Center = a;
                Radius = 0;
                return;
            }
            Vec2F ab = b - a, ac = c - a;
            float ab2 = Vec2F.Dot(ab, ab), ac2 = Vec2F.Dot(ac, ac);
            Center = a + new Vec2F(ac.Y * ab2 - ab.Y * ac2, ab.X * ac2 - ac.X * ab2) * (1 / d);
            Radius = Vec2F.Distance(Center, a);
        }

        public bool Contains(Vec2F p)
        {
            return Vec2F.Distance(p, Center) <= Radius;
        }

        /// <summary>The point of the circle's edge nearest to p; false when p is the centre.</summary>
        public static bool Project(Vec2F p, CircleF circle, ref Vec2F projection)
        {
            Vec2F d = p - circle.Center;
            float length = d.Length;
            if (length == 0)
                return false;
            projection = circle.Center + d * (circle.Radius / length);
            return true;
        }

        /// <summary>
        /// The two points where the circles' edges cross, the first on the left of the line from
        /// c1's centre to c2's; false when they do not meet.
        /// </summary>
        public static bool Intersect(CircleF c1, CircleF c2, ref Vec2F p1, ref Vec2F p2)
        {
            Vec2F d = c2.Center - c1.Center;
            float distance = d.Length;
            if (distance == 0 || distance > c1.Radius + c2.Radius || distance < Math.Abs(c1.Radius - c2.Radius))
                return false;
            float a = (c1.Radius * c1.Radius - c2.Radius * c2.Radius + distance * distance) / (2 * distance);
            float h = (float)Math.Sqrt(Math.Max(0, c1.Radius * c1.Radius - a * a));
            Vec2F mid = c1.Center + d * (a / distance);
            Vec2F offset = d.Perp * (h / distance);
            p1 = mid + offset;
            p2 = mid - offset;
            return true;
        }
    }
}
