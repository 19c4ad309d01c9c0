/*
 * Holds a 2D float vector as a mutable value type, with arithmetic, dot and perp-dot products,
 * length, distance and normalization. The named static methods do the work and the operators
 * forward to them. Equality compares both components exactly.
 */
using System;
using System.Drawing;

namespace Pridaren.VectorMath
{
    /// <summary>A 2D vector of floats.</summary>
    [Serializable]
    public struct Vec2F : IEquatable<Vec2F>
    {
        public float X;
        public float Y;

        public Vec2F(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Converts a System.Drawing PointF by copying its X and Y.
        /// </summary>
        public Vec2F(PointF point) : this(point.X, point.Y) { }

        public static readonly Vec2F ZeroVector = new Vec2F(0, 0);
        public static readonly Vec2F XAxis = new Vec2F(1, 0);
        public static readonly Vec2F YAxis = new Vec2F(0, 1);

        /// <summary>
        /// The sum of squares is computed in float, and the square root is taken in double and
        /// narrowed.
        /// </summary>
        public float Length { get { return (float)Math.Sqrt(X * X + Y * Y); } }

        /// <summary>This vector turned a quarter turn counterclockwise.</summary>
        public Vec2F Perp { get { return new Vec2F(-Y, X); } }

        public static Vec2F Add(Vec2F a, Vec2F b) { return new Vec2F(a.X + b.X, a.Y + b.Y); }
        public static Vec2F Sub(Vec2F a, Vec2F b) { return new Vec2F(a.X - b.X, a.Y - b.Y); }
        public static Vec2F Mul(Vec2F v, float s) { return new Vec2F(v.X * s, v.Y * s); }
        public static float Dot(Vec2F a, Vec2F b) { return a.X * b.X + a.Y * b.Y; }

        /// <summary>The z of the cross product of a and b: positive when b turns counterclockwise from a.</summary>
        public static float PerpDot(Vec2F a, Vec2F b) { return a.X * b.Y - a.Y * b.X; }

        public static float Distance(Vec2F a, Vec2F b) { return (a - b).Length; }

        public static Vec2F Normalize(Vec2F v)
        {
            float length = v.Length;
            // A zero vector is returned unchanged instead of being divided by zero. Example: (3,4)
            // has length 5 and becomes (0.6,0.8).
            return length > 0 ? v * (1 / length) : v;
        }

        public static Vec2F operator +(Vec2F a, Vec2F b) { return Add(a, b); }
        public static Vec2F operator -(Vec2F a, Vec2F b) { return Sub(a, b); }
        public static Vec2F operator -(Vec2F v) { return new Vec2F(-v.X, -v.Y); }
        public static Vec2F operator *(Vec2F v, float s) { return Mul(v, s); }
        public static Vec2F operator *(float s, Vec2F v) { return Mul(v, s); }
        /// <summary>
        /// Exact comparison with no tolerance, so NaN components make a vector unequal to itself.
        /// </summary>
        public static bool operator ==(Vec2F a, Vec2F b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vec2F a, Vec2F b) { return !(a == b); }

        public bool Equals(Vec2F other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vec2F && this == (Vec2F)obj; }
        public override int GetHashCode() { return X.GetHashCode() * 31 + Y.GetHashCode(); }
        /// <summary>
        /// String concatenation formats the floats with the current culture, so the decimal
        /// separator can differ between locales.
        /// </summary>
        public override string ToString() { return X + ", " + Y; }
    }
}
