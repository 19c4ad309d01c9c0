/*
 * Checks Camera with the VectorMath types in two settings. First, a Z-up to Y-up axis system
 * changes the world eye, view matrix and picking rays. Second, an orthographic view is zoomed on a
 * sphere, and its state is saved to XML and restored into a new camera. CreateRay gives rays in
 * view space, so each test moves them to world space with the inverse view matrix before
 * comparing.
 */
using System.Xml;
using NUnit.Framework;
using Pridaren.VectorMath;

namespace Pridaren.Graphics.Tests
{
    public class CameraTests
    {
        static void AreClose(Vec3F expected, Vec3F actual)
        {
            Assert.AreEqual(0, (expected - actual).Length, 1e-4, actual.ToString());
        }

        [Test]
        public void RaysAndViewMatrixFollowTheAxisSystem()
        {
            Camera camera = new Camera();
            Matrix4F zUpToYUp = new Matrix4F();
            // A rotation of minus 90 degrees about X maps the camera's Z-up set-up into Y-up world
            // space.
            zUpToYUp.RotX(-System.Math.PI / 2);
            camera.AxisSystem = zUpToYUp;
            camera.Set(new Vec3F(0, 0, 10), Vec3F.ZeroVector, Vec3F.YAxis);

            // The eye set at Z 10 appears in world space at Y -10 once the axis rotation is
            // applied.
            AreClose(new Vec3F(0, -10, 0), camera.WorldEye);
            AreClose(Vec3F.ZeroVector, camera.ViewMatrix.Transform(camera.WorldEye));
            Ray3F centre = camera.CreateRay(0, 0);
            centre.Transform(Matrix4F.Inverse(camera.ViewMatrix));
            AreClose(camera.WorldEye, centre.Origin);
            // The centre ray starts at the eye at Y -10 and points along +Y, toward the origin.
            AreClose(Vec3F.YAxis, centre.Direction);
            // The top edge of the view is half the field of view above the centre.
            Ray3F top = camera.CreateRay(0, 1);
            top.Transform(Matrix4F.Inverse(camera.ViewMatrix));
            Assert.AreEqual(camera.PerspectiveFovY / 2, System.Math.Acos(Vec3F.Dot(top.Direction, centre.Direction)), 1e-4);
            Assert.Greater(top.Direction.Z, 0);
        }

        [Test]
        public void OrthographicViewsZoomAndKeepTheirState()
        {
            Camera camera = new Camera();
            camera.ViewType = ViewTypes.TopOrthographic;
            Assert.IsTrue(camera.Frustum.IsOrtho);
            // Zooming on a sphere at (5,0,5) with radius 2 should put its centre on the centre ray
            // and make the frustum top equal the radius.
            camera.ZoomOnSphere(new Sphere3F(new Vec3F(5, 0, 5), 2));
            Ray3F ray = camera.CreateRay(0, 0);
            ray.Transform(Matrix4F.Inverse(camera.ViewMatrix));
            AreClose(new Vec3F(5, 0, 5), ray.ProjectPoint(new Vec3F(5, 0, 5)));
            Assert.AreEqual(2, camera.Frustum.Top, 1e-4);

            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement("camera");
            // A fresh camera reads back the state saved in one element and must match the view
            // type, eye, view matrix and frustum top.
            camera.GetState(element, doc);
            Camera copy = new Camera();
            copy.SetState(element, doc);
            Assert.AreEqual(ViewTypes.TopOrthographic, copy.ViewType);
            AreClose(camera.Eye, copy.Eye);
            Assert.AreEqual(camera.ViewMatrix, copy.ViewMatrix);
            Assert.AreEqual(camera.Frustum.Top, copy.Frustum.Top, 1e-5);
        }
    }
}
