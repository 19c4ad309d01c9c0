using System;

namespace Pridaren.VectorMath
{
    /// <summary>A ray from Origin along Direction.</summary>
    [Serializable]
    public struct Ray3F
    {
        public Vec3F Origin;
        public Vec3F Direction;

        public Ray3F(Vec3F origin, Vec3F direction)
        {
            Origin = origin;
            Direction = direction;
        }

        /// <summary>The point of the ray's line nearest to p.</summary>
        public Vec3F ProjectPoint(Vec3F p)
        {
            float length = Direction.LengthSquared;
            return length > 0 ? Origin + Direction * (Vec3F.Dot(p - Origin, Direction) / length) : Origin;
        }

        /// <summary>Where the line meets the plane Dot(normal, p) + d == 0 (parallel lines give the origin).</summary>
        public Vec3F IntersectPlane(Vec3F normal, float d)
        {
            float denominator = Vec3F.Dot(normal, Direction);
            if (Math.Abs(denominator) < 1e-12f)
                return Origin;
            return Origin + Direction * (-(Vec3F.Dot(normal, Origin) + d) / denominator);
        }

        /// <summary>Where the ray meets the plane in front of its origin; false when it does not.</summary>
        public bool IntersectPlane(Plane3F plane, out Vec3F intersection)
        {
            intersection = Origin;
            float denominator = Vec3F.Dot(plane.Normal, Direction);
            if (Math.Abs(denominator) < 1e-12f)
                return false;
            float t = (plane.Distance - Vec3F.Dot(plane.Normal, Origin)) / denominator;
            if (t < 0)
                return false;
            intersection = Origin + Direction * t;
            return true;
        }

        /// <summary>
        /// Where the ray meets the convex polygon, and the index of its vertex nearest that point.
        /// With backfaceCull, a polygon seen from behind (vertices clockwise) is missed.
        /// </summary>
        public bool IntersectPolygon(Vec3F[] vertices, out Vec3F intersection, out int nearestVertex, bool backfaceCull)
        {
            intersection = Origin;
            nearestVertex = -1;
            if (vertices.Length < 3)
                return false;
            Vec3F normal = Vec3F.Cross(vertices[1] - vertices[0], vertices[2] - vertices[0]);
            float facing = Vec3F.Dot(normal, Direction);
            if (facing == 0 || (backfaceCull && facing > 0))
                return false;
            if (!IntersectPlane(new Plane3F(normal, vertices[0]), out intersection))
                return false;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vec3F a = vertices[i], b = vertices[(i + 1) % vertices.Length];
                if (Vec3F.Dot(Vec3F.Cross(b - a, intersection - a), normal) < 0)
                    return false;
            }
            float best = float.MaxValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                float distance = (vertices[i] - intersection).LengthSquared;
                if (distance < best)
                {
                    best = distance;
                    nearestVertex = i;
                }
            }
            return true;
        }

        /// <summary>As the first overload, giving the nearest vertex itself.</summary>
        public bool IntersectPolygon(Vec3F[] vertices, out Vec3F intersection, out Vec3F nearestVertex, bool backfaceCull)
        {
            int index;
            bool hit = IntersectPolygon(vertices, out intersection, out index, backfaceCull);
            nearestVertex = hit ? vertices[index] : new Vec3F();
            return hit;
        }

        /// <summary>As the other overload, giving the nearest vertex itself and the polygon's unit normal.</summary>
        public bool IntersectPolygon(Vec3F[] vertices, ref Vec3F intersection, ref Vec3F nearestVertex, ref Vec3F normal, bool backfaceCull)
        {
            Vec3F hit;
            int index;
            if (!IntersectPolygon(vertices, out hit, out index, backfaceCull))
                return false;
            intersection = hit;
            nearestVertex = vertices[index];
            normal = Vec3F.Normalize(Vec3F.Cross(vertices[1] - vertices[0], vertices[2] - vertices[0]));
            return true;
        }

        /// <summary>How far along the ray the point's projection onto it lies.</summary>
        public float GetDistanceToProjection(Vec3F p)
        {
            return Vec3F.Dot(p - Origin, Direction) / Direction.LengthSquared;
        }

        /// <summary>Moves the ray sideways (its direction kept) so that it passes through the point.</summary>
        public void MoveToIncludePoint(Vec3F p)
        {
            Origin += p - ProjectPoint(p);
        }

        /// <summary>The ray carried by the transform.</summary>
        public void Transform(Matrix4F m)
        {
            Origin = m.Transform(Origin);
            Direction = m.TransformVector(Direction);
        }
    }
}
