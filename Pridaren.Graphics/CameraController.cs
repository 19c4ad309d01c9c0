using System;
using Pridaren.VectorMath;

namespace Pridaren.Graphics
{
    /// <summary>
    /// Moves a camera by mouse drags: orbits the look-at point (perspective views only), pans and
    /// dollies; dx and dy are the drag in pixels, view the view's height in pixels.
    /// </summary>
    public class CameraController
    {
        /// <summary>Whether the controller can move a camera of this kind: all four (orthographic views pan where perspective ones orbit).</summary>
        public bool CanHandleCamera(Camera camera)
        {
            return Enum.IsDefined(typeof(ViewTypes), camera.ViewType);
        }

        /// <summary>Whether orthographic views keep their direction (an orbit drag pans them); else they orbit too.</summary>
        public static bool LockOrthographic = true;

        public void Drag(Camera camera, CameraDrag drag, int dx, int dy, int viewHeight)
        {
            float distance = camera.DistanceFromLookAt;
            Vec3F lookAt = camera.LookAtPoint;
            Vec3F right = Vec3F.Normalize(Vec3F.Cross(camera.LookAt, camera.Up));
            switch (drag)
            {
                case CameraDrag.Orbit:
                    if (camera.ViewType != ViewTypes.Perspective && LockOrthographic)
                        goto case CameraDrag.Pan;
                    Matrix4F yaw = Matrix4F.RotAxisRH(Vec3F.YAxis, -dx * 0.01f);
                    Matrix4F pitch = Matrix4F.RotAxisRH(right, -dy * 0.01f);
                    Matrix4F turn = Matrix4F.Multiply(pitch, yaw);
                    Vec3F back = turn.TransformVector(camera.Eye - lookAt);
                    camera.Set(lookAt + back, lookAt, turn.TransformVector(camera.Up));
                    break;
                case CameraDrag.Pan:
                    float perPixel = 2 * (camera.Frustum.IsOrtho ? camera.Frustum.Top
                        : distance * (float)Math.Tan(camera.PerspectiveFovY / 2)) / Math.Max(1, viewHeight);
                    Vec3F move = (right * -dx + camera.Up * dy) * perPixel;
                    camera.Set(camera.Eye + move, lookAt + move, camera.Up);
                    break;
                case CameraDrag.Dolly:
                    Zoom(camera, dy);
                    break;
            }
        }

        /// <summary>Moves toward the look-at point (ortho: shows less) for positive steps.</summary>
        public void Zoom(Camera camera, int steps)
        {
            float factor = (float)Math.Pow(0.99, steps);
            if (camera.Frustum.IsOrtho)
            {
                camera.OrthoHalfHeight *= factor;
                return;
            }
            Vec3F lookAt = camera.LookAtPoint;
            camera.Set(lookAt - camera.LookAt * (camera.DistanceFromLookAt * factor), lookAt, camera.Up);
        }
    }
}
