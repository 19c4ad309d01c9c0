using System;

namespace Pridaren.VectorMath
{
    /// <summary>The plane of points p with Dot(Normal, p) == Distance; Normal is unit length.</summary>
    [Serializable]
    public struct Plane3F
    {
        public Vec3F Normal;
        public float Distance;

        public Plane3F(Vec3F normal, float distance)
        {
            Normal = Vec3F.Normalize(normal);
            Distance = distance;
        }

        /// <summary>The plane with this normal through the point.</summary>
        public Plane3F(Vec3F normal, Vec3F point)
        {
            Normal = Vec3F.Normalize(normal);
            Distance = Vec3F.Dot(Normal, point);
        }

        /// <summary>The plane through three points, facing the side they turn counterclockwise on.</summary>
        public Plane3F(Vec3F a, Vec3F b, Vec3F c) : this(Vec3F.Cross(b - a, c - a), a) { }

        /// <summary>How far the point lies in front of the plane (negative behind it).</summary>
        public float SignedDistance(Vec3F p) { return Vec3F.Dot(Normal, p) - Distance; }

        /// <summary>The point of the plane nearest to p.</summary>
        public Vec3F Project(Vec3F p) { return p - Normal * SignedDistance(p); }
    }
}
