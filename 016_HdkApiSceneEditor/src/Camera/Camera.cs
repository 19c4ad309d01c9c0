/*
 * Wraps an editor graphics camera so scripts can read and set its eye position and look-at point.
 * The constructor subscribes to the wrapped camera's change notification and re-raises it as the
 * public CameraChanged event. Both vector properties refresh a cached field from the wrapped
 * camera on every read, and their setters write straight to the wrapped camera.
 */
using System;

using Pridaren.VectorMath;

using Home.Scripting.Attributes;

namespace HdkApi.SceneEditor.Camera
{
    [HdkClassDoc("Camera", "The Camera class is the basis for derived camera classes in the HdkApi such as SceneCamera.")]
    [HDKLibrary("Camera")]
    [HdkExample("Examples/camera_example.py")]
    [HdkTest("Tests/Camera_test.py")]
    [HdkVersion("1.55")]
    [HdkAuthor("camera_author@studio.example")]
    [HdkSeeAlso(typeof(CameraManager), typeof(SceneCamera))]
    [HdkAccess(HdkAccessType.External)]
    public abstract class Camera
    {
        internal Pridaren.Graphics.Camera m_camera;
        private Core.Maths.Vector3 m_cameraPos;
        private Core.Maths.Vector3 m_cameraLookAt;

        /// <summary>
        /// Takes the graphics camera as shared state for the lifetime of this wrapper and seeds
        /// both cached vectors from its current eye and look-at point.
        /// </summary>
        internal Camera(Pridaren.Graphics.Camera camera)
        {
            m_camera = camera;
            m_camera.CameraChanged += new EventHandler(InternalCameraChanged);

            m_cameraPos = new HdkApi.Core.Maths.Vector3(m_camera.WorldEye.X, m_camera.WorldEye.Y, m_camera.WorldEye.Z);
            m_cameraLookAt = new HdkApi.Core.Maths.Vector3(m_camera.LookAtPoint.X, m_camera.LookAtPoint.Y, m_camera.LookAtPoint.Z);
        }

        /// <summary>
        /// Forwards the graphics camera's notification to script subscribers with a null sender, so
        /// handlers cannot rely on the sender argument.
        /// </summary>
        internal void InternalCameraChanged(object sender, System.EventArgs e)
        {
            if (CameraChanged != null)
                CameraChanged(null, e);
        }

        [HdkVersion("1.55")]
        [HdkEventDoc("CameraChanged", "Fired everytime the camera is modified in the scene editor")]
        [HdkAccess(HdkAccessType.External)]
        public event EventHandler CameraChanged;

        [HdkPropertyDoc("Position", "The position of the camera")]
        [HdkAccess(HdkAccessType.External)]
        [HdkVersion("1.55")]
        public Core.Maths.Vector3 Position
        {
            // Copies the current WorldEye into the cached field on each read, so the value
            // reflects editor navigation since construction.
            get
            {
                m_cameraPos.X = m_camera.WorldEye.X;
                m_cameraPos.Y = m_camera.WorldEye.Y;
                m_cameraPos.Z = m_camera.WorldEye.Z;

                return m_cameraPos;
            }
            set
            {
                m_camera.Set(new Pridaren.VectorMath.Vec3F(value.X, value.Y, value.Z));
            }
        }

        [HdkPropertyDoc("LookAt", "The LookAt vector (direction) of the camera")]
        [HdkAccess(HdkAccessType.External)]
        [HdkVersion("1.55")]
        public Core.Maths.Vector3 LookAt
        {
            get
            {
                m_cameraLookAt.X = m_camera.LookAtPoint.X;
                m_cameraLookAt.Y = m_camera.LookAtPoint.Y;
                m_cameraLookAt.Z = m_camera.LookAtPoint.Z;

                return m_cameraLookAt;
            }
            set
            {
                // Keeps the current eye and fixes the up vector to the Y axis, so only the target
                // point changes.
                m_camera.Set(m_camera.WorldEye, new Vec3F(value.X, value.Y, value.Z), Vec3F.YAxis);
            }
        }
    }
}
