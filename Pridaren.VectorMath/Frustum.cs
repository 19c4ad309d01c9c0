using System;

namespace Pridaren.VectorMath
{
    /// <summary>
    /// The viewing volume in view space (eye at the origin looking down -Z): six planes whose
    /// normals point inwards, in the order left, right, bottom, top, near, far. A new frustum is
    /// a 90 degree square perspective from 1 to 1000.
    /// </summary>
    [Serializable]
    public class Frustum
    {
        public Frustum()
        {
            SetPerspective((float)Math.PI / 2, 1, 1, 1000);
        }

        public float FovY { get; private set; }
        public bool IsOrtho { get; private set; }
        public float Left { get; private set; }
        public float Right { get; private set; }
        public float Bottom { get; private set; }
        public float Top { get; private set; }
        public float Near { get; private set; }
        public float Far { get; private set; }

        /// <summary>A perspective of the given vertical angle (radians) and width/height ratio.</summary>
        public void SetPerspective(float fovY, float aspect, float near, float far)
        {
            float top = near * (float)Math.Tan(fovY / 2);
            SetPerspective(-top * aspect, top * aspect, -top, top, near, far);
        }

        /// <summary>
        /// A perspective whose near rectangle has the given sides (which need not be centred): the
        /// side planes pass through the eye and the edges of the near rectangle.
        /// </summary>
        public void SetPerspective(float left, float right, float bottom, float top, float near, float far)
        {
            IsOrtho = false;
            FovY = (float)(Math.Atan(top / near) - Math.Atan(bottom / near));
            Left = left;
            Right = right;
            Bottom = bottom;
            Top = top;
            Near = near;
            Far = far;
            m_planes[0] = new Plane3F(new Vec3F(near, 0, left), 0);
            m_planes[1] = new Plane3F(new Vec3F(-near, 0, -right), 0);
            m_planes[2] = new Plane3F(new Vec3F(0, near, bottom), 0);
            m_planes[3] = new Plane3F(new Vec3F(0, -near, -top), 0);
            SetDepth(near, far);
        }

        /// <summary>Moves the planes by the matrix (for example from view space into an object's space).</summary>
        public void Transform(Matrix4F m)
        {
            for (int i = 0; i < m_planes.Length; i++)
            {
                Vec3F normal = m_planes[i].Normal;
                Vec3F point = normal * (m_planes[i].Distance / normal.LengthSquared);
                Vec3F newNormal;
                m.TransformNormal(normal, out newNormal);
                m_planes[i] = new Plane3F(newNormal, m.Transform(point));
            }
        }

        /// <summary>A box-shaped volume with the given sides.</summary>
        public void SetOrtho(float left, float right, float bottom, float top, float near, float far)
        {
            IsOrtho = true;
            FovY = 0;
            Left = left;
            Right = right;
            Bottom = bottom;
            Top = top;
            Near = near;
            Far = far;
            m_planes[0] = new Plane3F(Vec3F.XAxis, left);
            m_planes[1] = new Plane3F(-Vec3F.XAxis, -right);
            m_planes[2] = new Plane3F(Vec3F.YAxis, bottom);
            m_planes[3] = new Plane3F(-Vec3F.YAxis, -top);
            SetDepth(near, far);
        }

        public Plane3F GetPlane(int index) { return m_planes[index]; }

        public bool Contains(Vec3F point)
        {
            foreach (Plane3F plane in m_planes)
                if (plane.SignedDistance(point) < 0)
                    return false;
            return true;
        }

        public bool Contains(Sphere3F sphere)
        {
            foreach (Plane3F plane in m_planes)
                if (plane.SignedDistance(sphere.Center) < -sphere.Radius)
                    return false;
            return true;
        }

        /// <summary>Whether any of the box can be inside: false only when one plane has the whole box behind it.</summary>
        public bool Contains(Box box)
        {
            if (box.IsEmpty)
                return false;
            foreach (Plane3F plane in m_planes)
            {
                // The corner furthest along the plane's normal.
                var corner = new Vec3F(plane.Normal.X >= 0 ? box.Max.X : box.Min.X,
                    plane.Normal.Y >= 0 ? box.Max.Y : box.Min.Y, plane.Normal.Z >= 0 ? box.Max.Z : box.Min.Z);
                if (plane.SignedDistance(corner) < 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether any of the polygon can be inside; with backfaceCull, a polygon facing away
        /// from the eye (vertices clockwise as seen from it) is not.
        /// </summary>
        public bool ContainsPolygon(Vec3F[] vertices, Vec3F eye, bool backfaceCull)
        {
            if (backfaceCull && vertices.Length >= 3)
            {
                Vec3F normal = Vec3F.Cross(vertices[1] - vertices[0], vertices[2] - vertices[0]);
                if (Vec3F.Dot(normal, vertices[0] - eye) >= 0)
                    return false;
            }
            foreach (Plane3F plane in m_planes)
            {
                bool anyInside = false;
                foreach (Vec3F v in vertices)
                {
                    if (plane.SignedDistance(v) >= 0)
                    {
                        anyInside = true;
                        break;
                    }
                }
                if (!anyInside)
                    return false;
            }
            return true;
        }

        private void SetDepth(float near, float far)
        {
            m_planes[4] = new Plane3F(-Vec3F.ZAxis, near);
            m_planes[5] = new Plane3F(Vec3F.ZAxis, -far);
        }

        private readonly Plane3F[] m_planes = new Plane3F[6];
    }
}
