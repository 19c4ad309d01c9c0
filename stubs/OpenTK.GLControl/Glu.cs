// Stand-in for the GLU helpers that OpenTK 0.9 carried and the served OpenTK 2.0 dropped: the two
// camera calls the viewer makes, multiplied onto the current OpenGL matrix.
namespace OpenTK.Graphics.OpenGL
{
    public static class Glu
    {
        public static void Perspective(double fovy, double aspect, double zNear, double zFar)
        {
            Matrix4d m = Matrix4d.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(fovy), aspect, zNear, zFar);
            GL.MultMatrix(ref m);
        }

        public static void LookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ)
        {
            Matrix4d m = Matrix4d.LookAt(eyeX, eyeY, eyeZ, centerX, centerY, centerZ, upX, upY, upZ);
            GL.MultMatrix(ref m);
        }
    }
}
