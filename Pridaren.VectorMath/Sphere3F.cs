using System;

namespace Pridaren.VectorMath
{
    /// <summary>A sphere; Empty (negative radius) holds nothing until extended.</summary>
    [Serializable]
    public struct Sphere3F
    {
        public Vec3F Center;
        public float Radius;

        /// <summary>An empty sphere, as the callers' `new Sphere3F()` expects before Extend.</summary>
        public Sphere3F()
            : this(Vec3F.ZeroVector, -1)
        {
        }

        public Sphere3F(Vec3F center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        public static Sphere3F Empty { get { return new Sphere3F(Vec3F.ZeroVector, -1); } }

        public bool IsValid { get { return Radius >= 0; } }

        /// <summary>Grows to the smallest sphere holding this one and the other.</summary>
        public void Extend(Sphere3F other)
        {
            if (!other.IsValid)
                return;
            if (!IsValid)
            {
                this = other;
                return;
            }
            Vec3F offset = other.Center - Center;
            float distance = offset.Length;
            if (distance + other.Radius <= Radius)
                return;
            if (distance + Radius <= other.Radius)
            {
                this = other;
                return;
            }
            float radius = (distance + Radius + other.Radius) / 2;
            Center = Center + offset * ((radius - Radius) / distance);
            Radius = radius;
        }

        public void Extend(Vec3F point)
        {
            Extend(new Sphere3F(point, 0));
        }

        /// <summary>Grows to hold the box's corners.</summary>
        public void Extend(Box box)
        {
            if (box == null || box.IsEmpty)
                return;
            Extend(new Sphere3F(box.Centroid, (box.Max - box.Min).Length / 2));
        }

        /// <summary>Carried by the transform; the radius grows by the largest axis scale.</summary>
        public void Transform(Matrix4F m)
        {
            if (!IsValid)
                return;
            Vec3F scale = m.GetScale();
            Center = m.Transform(Center);
            Radius *= Math.Max(scale.X, Math.Max(scale.Y, scale.Z));
        }
    }
}
