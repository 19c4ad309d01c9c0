/*
 * Holds a 3D float vector as a mutable value type, with arithmetic, dot and cross products, length
 * and normalization. The named static methods do the work, and the operators and instance members
 * forward to them. Normalize leaves a zero vector unchanged, and equality compares components
 * exactly.
 */
using System;

namespace Pridaren.VectorMath
{
    /// <summary>A 3D vector of floats.</summary>
    [Serializable]
    public struct Vec3F : IEquatable<Vec3F>
    {
        public float X;
        public float Y;
        public float Z;

        public Vec3F(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Reads only indices 0–2, so a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public Vec3F(float[] values) : this(values[0], values[1], values[2]) { }

        public Vec3F(Vec3F v) : this(v.X, v.Y, v.Z) { }

        public static readonly Vec3F ZeroVector = new Vec3F(0, 0, 0);
        public static readonly Vec3F XAxis = new Vec3F(1, 0, 0);
        public static readonly Vec3F YAxis = new Vec3F(0, 1, 0);
        public static readonly Vec3F ZAxis = new Vec3F(0, 0, 1);

        /// <summary>
        /// LengthSquared is available on its own so that comparisons can skip the square root.
        /// </summary>
        public float Length { get { return (float)Math.Sqrt(LengthSquared); } }

        public float LengthSquared { get { return X * X + Y * Y + Z * Z; } }

        public void Set(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public void Set(Vec3F v)
        {
            this = v;
        }

        /// <summary>Makes this vector unit length; a zero vector stays zero.</summary>
        public void Normalize()
        {
            // Because this is a struct, calling Normalize on a copy, such as a readonly field like
            // Vec3F.XAxis, changes only that copy.
            this = Normalize(this);
        }

        /// <summary>
        /// Builds a new array on each call. The indexer below reads through it, so every indexed
        /// read allocates, and an index outside 0–2 throws IndexOutOfRangeException.
        /// </summary>
        public float[] ToArray() { return new[] { X, Y, Z }; }

        /// <summary>0 is X, 1 is Y, 2 is Z.</summary>
        public float this[int i] { get { return ToArray()[i]; } }

        public static Vec3F Normalize(Vec3F v)
        {
            float length = v.Length;
            // Example: (3,0,4) has length 5 and becomes (0.6,0,0.8).
            return length > 0 ? v * (1 / length) : v;
        }

        public static float Dot(Vec3F a, Vec3F b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vec3F Cross(Vec3F a, Vec3F b)
        {
            // Right-handed: Cross(XAxis, YAxis) works out to (0·0−0·1, 0·0−1·0, 1·1−0·0) =
            // (0,0,1).
            return new Vec3F(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vec3F Add(Vec3F a, Vec3F b) { return new Vec3F(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vec3F Sub(Vec3F a, Vec3F b) { return new Vec3F(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vec3F Neg(Vec3F v) { return new Vec3F(-v.X, -v.Y, -v.Z); }
        public static Vec3F Mul(Vec3F v, float s) { return new Vec3F(v.X * s, v.Y * s, v.Z * s); }

        /// <summary>The component-wise product.</summary>
        public static Vec3F Mul(Vec3F a, Vec3F b) { return new Vec3F(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }

        public static float Distance(Vec3F a, Vec3F b) { return (a - b).Length; }

        public static Vec3F operator +(Vec3F a, Vec3F b) { return Add(a, b); }
        public static Vec3F operator -(Vec3F a, Vec3F b) { return Sub(a, b); }
        public static Vec3F operator -(Vec3F v) { return Neg(v); }
        public static Vec3F operator *(Vec3F v, float s) { return Mul(v, s); }
        public static Vec3F operator *(float s, Vec3F v) { return Mul(v, s); }
        /// <summary>
        /// Multiplies by 1/s, so s = 0 gives infinite or NaN components instead of throwing.
        /// </summary>
        public static Vec3F operator /(Vec3F v, float s) { return Mul(v, 1 / s); }
        /// <summary>
        /// Exact comparison with no tolerance, so NaN components make a vector unequal to itself.
        /// </summary>
        public static bool operator ==(Vec3F a, Vec3F b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vec3F a, Vec3F b) { return !(a == b); }

        public bool Equals(Vec3F other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vec3F && this == (Vec3F)obj; }
        public override int GetHashCode() { return (X.GetHashCode() * 31 + Y.GetHashCode()) * 31 + Z.GetHashCode(); }
        /// <summary>
        /// String concatenation uses the current culture, unlike Matrix4F.ToString, which uses the
        /// invariant culture.
        /// </summary>
        public override string ToString() { return X + ", " + Y + ", " + Z; }
    }
}
