/*
 * Splits a simple polygon into triangles by ear clipping about a given normal. Triangulate keeps
 * the indices of the corners still in the outline and asks IsEar about each corner in turn. At the
 * first ear it records the triangle, drops that corner and starts the scan again.
 */
using System;
using System.Collections.Generic;

namespace Pridaren.VectorMath
{
    /// <summary>A simple polygon by its corners in order.</summary>
    [Serializable]
    public class Polygon3F
    {
        public Polygon3F(Vec3F[] vertices)
        {
            Vertices = vertices;
        }

        public Vec3F[] Vertices { get; private set; }

        /// <summary>
        /// Cuts the polygon into triangles by ear clipping, seen along the normal: the corners
        /// must run counterclockwise about it. A polygon wound the other way gives fewer than
        /// n - 2 triangles (it can be tried with the normal reversed).
        /// </summary>
        public IList<Triangle3F> Triangulate(Vec3F normal)
        {
            List<Triangle3F> triangles = new List<Triangle3F>();
            List<int> remaining = new List<int>();
            for (int i = 0; i < Vertices.Length; i++)
                remaining.Add(i);
            bool clipped = true;
            // The loop stops after a full pass finds no ear, so a clockwise or degenerate outline
            // ends early instead of looping forever.
            while (remaining.Count > 3 && clipped)
            {
                clipped = false;
                for (int i = 0; i < remaining.Count; i++)
                {
                    Vec3F a = Vertices[remaining[(i + remaining.Count - 1) % remaining.Count]];
                    Vec3F b = Vertices[remaining[i]];
                    Vec3F c = Vertices[remaining[(i + 1) % remaining.Count]];
                    if (!IsEar(a, b, c, normal, remaining))
                        continue;
                    triangles.Add(new Triangle3F(a, b, c));
                    // Removing the middle corner joins its neighbours. A counterclockwise square
                    // v0..v3 first clips (v3, v0, v1) and leaves v1, v2, v3.
                    remaining.RemoveAt(i);
                    clipped = true;
                    break;
                }
            }
            // The last three corners become a triangle only if they wind counterclockwise about
            // the normal.
            if (remaining.Count == 3 && Vec3F.Dot(Vec3F.Cross(Vertices[remaining[1]] - Vertices[remaining[0]], Vertices[remaining[2]] - Vertices[remaining[0]]), normal) > 0)
                triangles.Add(new Triangle3F(Vertices[remaining[0]], Vertices[remaining[1]], Vertices[remaining[2]]));
            return triangles;
        }

        private bool IsEar(Vec3F a, Vec3F b, Vec3F c, Vec3F normal, List<int> remaining)
        {
            // Straight and reflex corners are never ears.
            if (Vec3F.Dot(Vec3F.Cross(b - a, c - b), normal) <= 0)
                return false;
            foreach (int index in remaining)
            {
                Vec3F p = Vertices[index];
                // Points equal in value to a corner are skipped, so a repeated position does not
                // block its own ear.
                if (p == a || p == b || p == c)
                    continue;
                if (Vec3F.Dot(Vec3F.Cross(b - a, p - a), normal) >= 0 &&
                    Vec3F.Dot(Vec3F.Cross(c - b, p - b), normal) >= 0 &&
                    Vec3F.Dot(Vec3F.Cross(a - c, p - c), normal) >= 0)
                    return false;
            }
            return true;
        }
    }
}
