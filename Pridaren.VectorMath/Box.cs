/*
 * Holds an axis-aligned box that grows by points, arrays of points or other boxes. The starting
 * values mean the first Extend makes Min and Max equal that point, and each later one only widens
 * them. Transform rebuilds the box around its moved corners, and Intersects runs a slab test per
 * axis. The Extend and Transform methods change this box and return it, so calls can be chained.
 */
using System;

namespace Pridaren.VectorMath
{
    /// <summary>An axis-aligned box; a new box is empty (Min above Max) until extended.</summary>
    [Serializable]
    public class Box
    {
        public Vec3F Min;
        public Vec3F Max;

        public Box()
        {
            Min = new Vec3F(float.MaxValue, float.MaxValue, float.MaxValue);
            Max = new Vec3F(float.MinValue, float.MinValue, float.MinValue);
        }

        public Box(Vec3F min, Vec3F max)
        {
            Min = min;
            Max = max;
        }

        public Box(Box other) : this(other.Min, other.Max) { }

        /// <summary>
        /// True when any one axis is inverted, not only for the default box.
        /// </summary>
        public bool IsEmpty { get { return Min.X > Max.X || Min.Y > Max.Y || Min.Z > Max.Z; } }

        public Vec3F Centroid { get { return (Min + Max) * 0.5f; } }

        public Box Extend(Vec3F p)
        {
            // An empty box extended with (1, 2, 3) gets Min and Max both (1, 2, 3).
            Min = new Vec3F(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Vec3F(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
            return this;
        }

        /// <summary>Grows to hold the points given as x, y, z triples.</summary>
        public Box Extend(float[] points)
        {
            // The i + 2 bound drops a trailing partial triple: seven floats give two points.
            for (int i = 0; i + 2 < points.Length; i += 3)
                Extend(new Vec3F(points[i], points[i + 1], points[i + 2]));
            return this;
        }

        /// <summary>Grows to hold the other box; an empty box adds nothing.</summary>
        public Box Extend(Box other)
        {
            // A null box is treated as empty.
            if (other != null && !other.IsEmpty)
            {
                Extend(other.Min);
                Extend(other.Max);
            }
            return this;
        }

        /// <summary>Becomes the box around this box's corners transformed by m.</summary>
        public Box Transform(Matrix4F m)
        {
            if (IsEmpty)
                return this;
            // The old corners are saved because the box is reset to empty before being extended.
            Vec3F min = Min, max = Max;
            Min = new Box().Min;
            Max = new Box().Max;
            for (int i = 0; i < 8; i++)
            {
                // Bits 0, 1 and 2 of i pick max or min for X, Y and Z, so i = 5 is (max.X, min.Y,
                // max.Z); all eight corners are needed since a rotation can move any of them to an
                // extreme.
                var corner = new Vec3F((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
                Extend(m.Transform(corner));
            }
            return this;
        }

        public bool Contains(Vec3F p)
        {
            // Edges count as inside; an empty box has an inverted axis, so it contains no point.
            return p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
        }

        /// <summary>Whether the ray meets the box (slab test), at or after its origin.</summary>
        public bool Intersects(Ray3F ray)
        {
            if (IsEmpty)
                return false;
            // near starts at 0 so that crossings behind the origin are not counted.
            float near = 0, far = float.MaxValue;
            float[] origin = ray.Origin.ToArray(), dir = ray.Direction.ToArray(), min = Min.ToArray(), max = Max.ToArray();
            for (int i = 0; i < 3; i++)
            {
                // A ray parallel to a slab never crosses its planes, so it can meet the box only
                // if its origin already lies between them.
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                        return false;
                    continue;
                }
                // Entry and exit distances for this slab, which swap for a negative direction:
                // origin 0, direction 2 and slab 4 to 6 give 2 and 3.
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                // Once the kept interval is empty, no point of the ray is inside all slabs.
                if (near > far)
                    return false;
            }
            return true;
        }

        public override string ToString() { return Min + " - " + Max; }
    }
}
