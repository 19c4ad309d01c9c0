using System;
using System.Globalization;
using System.Xml;
using Pridaren.VectorMath;

namespace Pridaren.Graphics
{
    /// <summary>
    /// A 3D view's camera. Eye, LookAt (a unit direction) and Up are in the camera's own axis
    /// system; AxisSystem maps world space into it (for example a Z-up world into Y-up), so
    /// ViewMatrix = AxisSystem * look-at matrix maps world space into view space (eye at the
    /// origin looking down -Z). Frustum is the viewing volume in view space.
    /// </summary>
    public class Camera
    {
        public Camera()
        {
            Set(new Vec3F(0, 0, 10), Vec3F.ZeroVector, Vec3F.YAxis);
        }

        public Frustum Frustum { get { return m_frustum; } }

        public ViewTypes ViewType
        {
            get { return m_viewType; }
            set
            {
                m_viewType = value;
                float d = Math.Max(m_distance, 1);
                switch (value)
                {
                    case ViewTypes.TopOrthographic: Set(new Vec3F(0, d, 0), Vec3F.ZeroVector, -Vec3F.ZAxis); break;
                    case ViewTypes.SideOrthographic: Set(new Vec3F(d, 0, 0), Vec3F.ZeroVector, Vec3F.YAxis); break;
                    case ViewTypes.FrontOrthographic: Set(new Vec3F(0, 0, d), Vec3F.ZeroVector, Vec3F.YAxis); break;
                }
                SetFrustum(NearZ, FarZ);
            }
        }

        /// <summary>Width over height of the view; the control sets it when it is resized.</summary>
        public float Aspect
        {
            get { return m_aspect; }
            set { m_aspect = value; SetFrustum(NearZ, FarZ); }
        }

        public float NearZ
        {
            get { return m_frustum.Near; }
            set { SetFrustum(value, FarZ); }
        }

        public float FarZ
        {
            get { return m_frustum.Far; }
            set { SetFrustum(NearZ, value); }
        }

        /// <summary>Vertical field of view of the perspective view, in radians.</summary>
        public float PerspectiveFovY
        {
            get { return m_fovY; }
            set { m_fovY = value; SetFrustum(NearZ, FarZ); }
        }

        /// <summary>Half the height that an orthographic view shows.</summary>
        public float OrthoHalfHeight
        {
            get { return m_orthoHalfHeight; }
            set { m_orthoHalfHeight = value; SetFrustum(NearZ, FarZ); }
        }

        public Vec3F Eye { get { return m_eye; } }
        public Vec3F LookAt { get { return m_lookAt; } }
        public Vec3F Up { get { return m_up; } }
        public Vec3F LookAtPoint { get { return m_eye + m_lookAt * m_distance; } }
        public float DistanceFromLookAt { get { return m_distance; } }

        public Matrix4F AxisSystem
        {
            get { return new Matrix4F(m_axisSystem); }
            set { m_axisSystem = new Matrix4F(value); }
        }

        public Vec3F WorldEye { get { return Matrix4F.Inverse(m_axisSystem).Transform(m_eye); } }
        public Vec3F WorldLookAt { get { return Matrix4F.Inverse(m_axisSystem).TransformVector(m_lookAt); } }
        public Vec3F WorldUp { get { return Matrix4F.Inverse(m_axisSystem).TransformVector(m_up); } }

        /// <summary>Places the camera at eye, looking at the point lookAt, with up as near to Up as it can be.</summary>
        public void Set(Vec3F eye, Vec3F lookAt, Vec3F up)
        {
            Vec3F dir = lookAt - eye;
            float distance = dir.Length;
            if (distance <= 0)
                return;
            m_eye = eye;
            m_lookAt = dir / distance;
            m_distance = distance;
            Vec3F right = Vec3F.Cross(m_lookAt, up);
            if (right.LengthSquared == 0)
                right = Vec3F.Cross(m_lookAt, Math.Abs(m_lookAt.Y) < 0.9f ? Vec3F.YAxis : Vec3F.ZAxis);
            right.Normalize();
            m_up = Vec3F.Cross(right, m_lookAt);
            if (CameraChanged != null)
                CameraChanged(this, EventArgs.Empty);
        }

        /// <summary>Raised when Set moves the camera.</summary>
        public event EventHandler CameraChanged;

        /// <summary>Moves the eye to eye, still looking at the same point.</summary>
        public void Set(Vec3F eye)
        {
            Set(eye, LookAtPoint, m_up);
        }

        public void Init(Camera other)
        {
            m_eye = other.m_eye;
            m_lookAt = other.m_lookAt;
            m_up = other.m_up;
            m_distance = other.m_distance;
            m_axisSystem = new Matrix4F(other.m_axisSystem);
            m_viewType = other.m_viewType;
            m_aspect = other.m_aspect;
            m_fovY = other.m_fovY;
            m_orthoHalfHeight = other.m_orthoHalfHeight;
            SetFrustum(other.NearZ, other.FarZ);
        }

        /// <summary>World space to view space.</summary>
        public Matrix4F ViewMatrix
        {
            get
            {
                Vec3F z = -m_lookAt;
                Vec3F x = Vec3F.Normalize(Vec3F.Cross(m_up, z));
                Vec3F y = Vec3F.Cross(z, x);
                Matrix4F lookAt = new Matrix4F(new float[] {
                    x.X, y.X, z.X, 0,
                    x.Y, y.Y, z.Y, 0,
                    x.Z, y.Z, z.Z, 0,
                    -Vec3F.Dot(x, m_eye), -Vec3F.Dot(y, m_eye), -Vec3F.Dot(z, m_eye), 1 });
                return m_axisSystem * lookAt;
            }
        }

        /// <summary>View space to clip space, as OpenGL's projection (in row-vector form).</summary>
        public Matrix4F ProjectionMatrix
        {
            get
            {
                Frustum f = m_frustum;
                float w = f.Right - f.Left, h = f.Top - f.Bottom, d = f.Far - f.Near;
                Matrix4F m = new Matrix4F();
                if (f.IsOrtho)
                {
                    m.M11 = 2 / w;
                    m.M22 = 2 / h;
                    m.M33 = -2 / d;
                    m.M41 = -(f.Right + f.Left) / w;
                    m.M42 = -(f.Top + f.Bottom) / h;
                    m.M43 = -(f.Far + f.Near) / d;
                }
                else
                {
                    m.M11 = 2 * f.Near / w;
                    m.M22 = 2 * f.Near / h;
                    m.M31 = (f.Right + f.Left) / w;
                    m.M32 = (f.Top + f.Bottom) / h;
                    m.M33 = -(f.Far + f.Near) / d;
                    m.M34 = -1;
                    m.M43 = -2 * f.Far * f.Near / d;
                    m.M44 = 0;
                }
                return m;
            }
        }

        /// <summary>
        /// The view-space ray through a point of the view, given as x and y from -1 (left,
        /// bottom) to 1 (right, top); the inverse of ViewMatrix takes it into world space.
        /// </summary>
        public Ray3F CreateRay(float x, float y)
        {
            Frustum f = m_frustum;
            if (f.IsOrtho)
                return new Ray3F(new Vec3F(x * f.Right, y * f.Top, 0), -Vec3F.ZAxis);
            return new Ray3F(Vec3F.ZeroVector, Vec3F.Normalize(new Vec3F(x * f.Right, y * f.Top, -f.Near)));
        }

        /// <summary>Moves the eye back along the view direction until the world-space sphere fills the view.</summary>
        public void ZoomOnSphere(Sphere3F sphere)
        {
            if (sphere.Radius <= 0)
                return;
            Vec3F center = m_axisSystem.Transform(sphere.Center);
            float distance;
            if (m_frustum.IsOrtho)
            {
                m_orthoHalfHeight = sphere.Radius * Math.Max(1, 1 / m_aspect);
                distance = Math.Max(sphere.Radius * 2, NearZ + sphere.Radius);
            }
            else
            {
                float halfAngle = Math.Min(m_fovY, m_fovY * m_aspect) / 2;
                distance = sphere.Radius / (float)Math.Sin(halfAngle);
            }
            Set(center - m_lookAt * distance, center, m_up);
            SetFrustum(NearZ, Math.Max(FarZ, distance + sphere.Radius));
        }

        /// <summary>The camera's view as values: the look-at direction and the distance to the point looked at (focus radius).</summary>
        public void GetState(out ViewTypes viewType, out Vec3F eye, out Vec3F lookAt, out Vec3F up,
            out float yFov, out float nearZ, out float farZ, out float focusRadius)
        {
            viewType = m_viewType;
            eye = m_eye;
            lookAt = m_lookAt;
            up = m_up;
            yFov = m_fovY;
            nearZ = NearZ;
            farZ = FarZ;
            focusRadius = m_distance;
        }

        /// <summary>Sets the view from the values GetState gives.</summary>
        public void SetState(ViewTypes viewType, Vec3F eye, Vec3F lookAt, Vec3F up,
            float yFov, float nearZ, float farZ, float focusRadius)
        {
            m_viewType = viewType;
            Set(eye, eye + lookAt * focusRadius, up);
            m_fovY = yFov;
            SetFrustum(nearZ, farZ);
        }

        public void GetState(XmlElement element, XmlDocument xmlDoc)
        {
            element.SetAttribute("viewType", m_viewType.ToString());
            element.SetAttribute("eye", Format(m_eye.ToArray()));
            element.SetAttribute("lookAt", Format(m_lookAt.ToArray()));
            element.SetAttribute("up", Format(m_up.ToArray()));
            element.SetAttribute("distance", Format(m_distance));
            element.SetAttribute("axisSystem", Format(m_axisSystem.ToArray()));
            element.SetAttribute("frustum", Format(m_fovY, m_orthoHalfHeight, m_aspect, NearZ, FarZ));
        }

        public void SetState(XmlElement element, XmlDocument xmlDoc)
        {
            m_viewType = (ViewTypes)Enum.Parse(typeof(ViewTypes), element.GetAttribute("viewType"));
            float[] lookAt = Parse(element.GetAttribute("lookAt"));
            float[] eye = Parse(element.GetAttribute("eye"));
            float distance = Parse(element.GetAttribute("distance"))[0];
            Set(new Vec3F(eye), new Vec3F(eye) + new Vec3F(lookAt) * distance, new Vec3F(Parse(element.GetAttribute("up"))));
            m_axisSystem = new Matrix4F(Parse(element.GetAttribute("axisSystem")));
            float[] frustum = Parse(element.GetAttribute("frustum"));
            m_fovY = frustum[0];
            m_orthoHalfHeight = frustum[1];
            m_aspect = frustum[2];
            SetFrustum(frustum[3], frustum[4]);
        }

        private void SetFrustum(float near, float far)
        {
            if (m_viewType == ViewTypes.Perspective)
                m_frustum.SetPerspective(m_fovY, m_aspect, near, far);
            else
                m_frustum.SetOrtho(-m_orthoHalfHeight * m_aspect, m_orthoHalfHeight * m_aspect,
                    -m_orthoHalfHeight, m_orthoHalfHeight, near, far);
        }

        private static string Format(params float[] values)
        {
            return string.Join(" ", Array.ConvertAll(values, v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        private static float[] Parse(string text)
        {
            return Array.ConvertAll(text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                s => float.Parse(s, CultureInfo.InvariantCulture));
        }

        private readonly Frustum m_frustum = InitialFrustum();
        private ViewTypes m_viewType = ViewTypes.Perspective;
        private Vec3F m_eye, m_lookAt, m_up;
        private float m_distance;
        private Matrix4F m_axisSystem = Matrix4F.Identity;
        private float m_aspect = 1;
        private float m_fovY = (float)Math.PI / 4;
        private float m_orthoHalfHeight = 10;

        private static Frustum InitialFrustum()
        {
            Frustum frustum = new Frustum();
            frustum.SetPerspective((float)Math.PI / 4, 1, 0.1f, 1000);
            return frustum;
        }
    }
}
