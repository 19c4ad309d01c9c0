/*
 * Checks the vector math types against hand-worked values: matrix composition, inversion and Euler
 * angles, angle-axis rotation, box bounds and ray tests, ray-polygon and ray-plane hits,
 * perspective frustum containment, and sphere, circle and segment geometry. Vectors are compared
 * by the length of their difference, not component by component.
 */
using System;
using NUnit.Framework;
using Pridaren.VectorMath;

namespace Pridaren.VectorMath.Tests
{
    public class VectorMathTests
    {
        /// <summary>
        /// Passes when the difference vector is shorter than 1e-4; on failure the actual vector's
        /// text is the message.
        /// </summary>
        private static void AreClose(Vec3F expected, Vec3F actual)
        {
            Assert.AreEqual(0, (expected - actual).Length, 1e-4, actual.ToString());
        }

        [Test]
        public void MatricesComposeInvertAndGiveBackTheirAngles()
        {
            var rotate = new Matrix4F();
            rotate.RotZ(Math.PI / 2);
            // Traced through the expected values: the X axis point (1,0,0) turns a quarter about Z
            // to (0,1,0), then moves 10 along X to (10,1,0). So the rotation applies before the
            // translation.
            Matrix4F m = Matrix4F.Multiply(rotate, Matrix4F.CreateTranslation(new Vec3F(10, 0, 0)));

            AreClose(new Vec3F(10, 1, 0), m.Transform(Vec3F.XAxis));
            // A direction ignores the translation, so only the quarter turn shows.
            AreClose(new Vec3F(0, 1, 0), m.TransformVector(Vec3F.XAxis));
            AreClose(Vec3F.XAxis, Matrix4F.Inverse(m).Transform(new Vec3F(10, 1, 0)));

            var euler = new Matrix4F();
            // X, Y and Z rotations are composed in that order, and GetEulerAngles is expected to
            // give back 0.3, -0.5 and 1.1 in the same order.
            euler.Mul(Rot(0.3), Rot(-0.5, 'Y'));
            euler.Mul(euler, Rot(1.1, 'Z'));
            float x, y, z;
            euler.GetEulerAngles(out x, out y, out z);
            AreClose(new Vec3F(0.3f, -0.5f, 1.1f), new Vec3F(x, y, z));
            AreClose(new Vec3F(0.3f, -0.5f, 1.1f), new EulerAngles3F(new Vec3F(0.3f, -0.5f, 1.1f), EulerAngleOrder.XYZ).CalculateOrderedAngles());
        }

        [Test]
        public void AngleAxisRotatesRightHanded()
        {
            // A quarter turn about X takes Y onto Z, which is the right-handed sense.
            AreClose(Vec3F.ZAxis, new Matrix4F(new AngleAxisF((float)Math.PI / 2, Vec3F.XAxis)).Transform(Vec3F.YAxis));
        }

        [Test]
        public void BoxExtendsAndTransforms()
        {
            var box = new Box();
            // A new box is empty, so the first Extend gives it the single point as both corners.
            Assert.IsTrue(box.IsEmpty);
            box.Extend(new Vec3F(1, 1, 1)).Extend(new Box(new Vec3F(-1, 0, 0), new Vec3F(0, 2, 0)));
            // Before this step the bounds are (-1,0,0) to (1,2,1). Moving 5 along Z gives (-1,0,5)
            // to (1,2,6).
            box.Transform(Matrix4F.CreateTranslation(new Vec3F(0, 0, 5)));

            AreClose(new Vec3F(-1, 0, 5), box.Min);
            AreClose(new Vec3F(1, 2, 6), box.Max);
            // The ray from the origin along +Z passes x 0, y 0, which lies inside the box's x and
            // y range, and reaches z 5. The same ray pointing along -Z never gets there.
            Assert.IsTrue(box.Intersects(new Ray3F(Vec3F.ZeroVector, Vec3F.ZAxis)));
            Assert.IsFalse(box.Intersects(new Ray3F(Vec3F.ZeroVector, -Vec3F.ZAxis)));
        }

        [Test]
        public void RayHitsPolygonsFromTheFrontOnly()
        {
            // Counter-clockwise seen from +Z, so the square's front faces up.
            var square = new[] { new Vec3F(0, 0, 0), new Vec3F(2, 0, 0), new Vec3F(2, 2, 0), new Vec3F(0, 2, 0) };
            var down = new Ray3F(new Vec3F(1.5f, 1.6f, 5), -Vec3F.ZAxis);
            Vec3F hit;
            int vertex;

            Assert.IsTrue(down.IntersectPolygon(square, out hit, out vertex, true));
            AreClose(new Vec3F(1.5f, 1.6f, 0), hit);
            // Index 2 is corner (2,2,0), the corner nearest the hit point (1.5,1.6), about 0.64
            // away.
            Assert.AreEqual(2, vertex);
            // Coming from below along +Z, the ray meets the square's back, which is rejected when
            // the last argument is true.
            Assert.IsFalse(new Ray3F(new Vec3F(1, 1, -5), Vec3F.ZAxis).IntersectPolygon(square, out hit, out vertex, true));
            // x 3 lies outside the square's 0 to 2 range, so there is no hit even with false as
            // the last argument.
            Assert.IsFalse(new Ray3F(new Vec3F(3, 1, 5), -Vec3F.ZAxis).IntersectPolygon(square, out hit, out vertex, false));
            // A normal of +Z with -2 as the second argument gives the hit at z 2, that is, where z
            // - 2 is zero.
            AreClose(new Vec3F(1.5f, 1.6f, 2), down.IntersectPlane(Vec3F.ZAxis, -2));
        }

        [Test]
        public void FrustumKeepsWhatIsInFront()
        {
            var frustum = new Frustum();
            // Quarter-turn field of view, aspect 2, near 1, far 100. Top is near × tan(45°) = 1,
            // so at depth 10 the view is 10 high and 20 wide to each side, looking along -Z.
            frustum.SetPerspective((float)Math.PI / 2, 2, 1, 100);

            Assert.AreEqual(1, frustum.Top, 1e-5);
            // At depth 10: x 15 is within 20 and y 9 is within 10. The next point's y 11 is past
            // 10, and a point at z 5 is behind the eye.
            Assert.IsTrue(frustum.Contains(new Vec3F(15, 9, -10)));
            Assert.IsFalse(frustum.Contains(new Vec3F(0, 11, -10)));
            Assert.IsFalse(frustum.Contains(new Vec3F(0, 0, 5)));
            // This box runs past the far plane (z -200 against -100) yet is expected to count, so
            // a box partly inside is accepted.
            Assert.IsTrue(frustum.Contains(new Box(new Vec3F(-50, -50, -200), new Vec3F(-40, 50, -50))));
            var facing = new[] { new Vec3F(-1, -1, -10), new Vec3F(1, -1, -10), new Vec3F(0, 1, -10) };
            // Seen from the origin the vertices run counter-clockwise, so the triangle faces the
            // eye. Reversed, it faces away and is rejected.
            Assert.IsTrue(frustum.ContainsPolygon(facing, Vec3F.ZeroVector, true));
            Array.Reverse(facing);
            Assert.IsFalse(frustum.ContainsPolygon(facing, Vec3F.ZeroVector, true));
        }

        [Test]
        public void SpheresAndCirclesMeasureRight()
        {
            // Unit spheres at 0 and 4 span -1 to 5 on X, so the merged sphere has centre 2 and
            // radius 3.
            Sphere3F sphere = Sphere3F.Empty;
            sphere.Extend(new Sphere3F(Vec3F.ZeroVector, 1));
            sphere.Extend(new Sphere3F(new Vec3F(4, 0, 0), 1));
            AreClose(new Vec3F(2, 0, 0), sphere.Center);
            Assert.AreEqual(3, sphere.Radius, 1e-5);

            // The circle through (1,0), (0,1) and (-1,0) is the unit circle about the origin.
            var circle = new CircleF(new Vec2F(1, 0), new Vec2F(0, 1), new Vec2F(-1, 0));
            Assert.AreEqual(1, circle.Radius, 1e-5);
            Vec2F p1 = new Vec2F(), p2 = new Vec2F();
            // The unit circles about (0,0) and (1,0) cross at x 0.5, y ±√0.75. p1 is expected to
            // be the crossing with positive y.
            Assert.IsTrue(CircleF.Intersect(circle, new CircleF(new Vec2F(1, 0), 1), ref p1, ref p2));
            Assert.AreEqual(0.5f, p1.X, 1e-5);
            Assert.AreEqual(Math.Sqrt(0.75), p1.Y, 1e-5);
            // The foot of (5,3) on the X axis is x 5, past the segment's end at 2, so the
            // projection stops at the end point.
            Assert.AreEqual(new Vec2F(2, 0), Seg2F.Project(new Seg2F(new Vec2F(0, 0), new Vec2F(2, 0)), new Vec2F(5, 3)));
        }

        /// <summary>
        /// Any axis letter other than 'X' or 'Y' gives a rotation about Z.
        /// </summary>
        private static Matrix4F Rot(double angle, char axis = 'X')
        {
            var m = new Matrix4F();
            if (axis == 'X') m.RotX(angle); else if (axis == 'Y') m.RotY(angle); else m.RotZ(angle);
            return m;
        }
    }
}
