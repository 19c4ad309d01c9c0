/*
 * Holds four float components with component-wise add, subtract and scale, a dot product, a
 * Euclidean length and indexed access. Equality compares the four floats exactly, and both Equals
 * overloads go through the == operator.
 */
using System;

namespace Pridaren.VectorMath
{
    /// <summary>A 4D vector of floats (a homogeneous point or a colour).</summary>
    [Serializable]
    public struct Vec4F : IEquatable<Vec4F>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vec4F(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// Takes X, Y and Z from the 3D vector and adds the given w as the fourth component.
        /// </summary>
        public Vec4F(Vec3F v, float w) : this(v.X, v.Y, v.Z, w) { }

        /// <summary>Gets a component by index (0: X, 1: Y, 2: Z, 3: W)</summary>
        public float this[int i]
        {
            // An index outside 0..3, negatives included, throws; e.g. this[3] gives W and this[4]
            // throws IndexOutOfRangeException.
            get { return i == 0 ? X : i == 1 ? Y : i == 2 ? Z : i == 3 ? W : throw new IndexOutOfRangeException(); }
            set
            {
                if (i == 0) X = value;
                else if (i == 1) Y = value;
                else if (i == 2) Z = value;
                else if (i == 3) W = value;
                else throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// The sum of squares is formed in float and the root is taken in double, then cast back;
        /// e.g. (1, 2, 2, 4) gives 1+4+4+16 = 25, so the length is 5.
        /// </summary>
        public float Length { get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W); } }

        public static float Dot(Vec4F a, Vec4F b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }

        public static Vec4F operator +(Vec4F a, Vec4F b) { return new Vec4F(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vec4F operator -(Vec4F a, Vec4F b) { return new Vec4F(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vec4F operator *(Vec4F v, float s) { return new Vec4F(v.X * s, v.Y * s, v.Z * s, v.W * s); }
        public static bool operator ==(Vec4F a, Vec4F b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vec4F a, Vec4F b) { return !(a == b); }

        public bool Equals(Vec4F other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vec4F && this == (Vec4F)obj; }
        public override int GetHashCode() { return ((X.GetHashCode() * 31 + Y.GetHashCode()) * 31 + Z.GetHashCode()) * 31 + W.GetHashCode(); }
        public override string ToString() { return X + ", " + Y + ", " + Z + ", " + W; }
    }
}
