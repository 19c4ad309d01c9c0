using System;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Graphics.OpenGL
{
    /// <summary>OpenGL helpers: matrices to and from OpenGL, and simple shapes centred on the origin.</summary>
    public static class Util3D
    {
        public enum RenderStyle
        {
            Wireframe,
            Solid
        }

        /// <summary>Counts of what was drawn, kept while Enabled.</summary>
        public static class RenderStats
        {
            public static bool Enabled;
            public static int PrimCount;
            public static int VertexCount;
        }

        /// <summary>True when the OpenGL driver is ATI's; the stand-in renderer is not.</summary>
        public static bool IsAtiVendor { get { return false; } }

        public static void glMultMatrixf(Matrix4F m) { Gl.glMultMatrixf(m.M); }
        public static void glLoadMatrixf(Matrix4F m) { Gl.glLoadIdentity(); Gl.glMultMatrixf(m.M); }
        public static void glGetFloatv(int name, Matrix4F m) { Gl.glGetFloatv(name, m.M); }

        /// <summary>A rotation whose Z axis points along the unit direction dir.</summary>
        public static Matrix4F LookAtMatrix(Vec3F dir)
        {
            Vec3F up = Math.Abs(dir.Y) < 0.99f ? Vec3F.YAxis : Vec3F.XAxis;
            Vec3F x = Vec3F.Normalize(Vec3F.Cross(up, dir));
            Vec3F y = Vec3F.Cross(dir, x);
            Matrix4F m = new Matrix4F();
            m.XAxis = x;
            m.YAxis = y;
            m.ZAxis = dir;
            return m;
        }

        public static void DrawCube(float size, RenderStyle style)
        {
            float h = size / 2;
            int[][] faces = { new[] { 0, 1, 3, 2 }, new[] { 4, 6, 7, 5 }, new[] { 0, 4, 5, 1 },
                              new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 5, 7, 3 } };
            foreach (int[] face in faces)
            {
                Gl.glBegin(style == RenderStyle.Solid ? Gl.GL_QUADS : Gl.GL_LINE_LOOP);
                foreach (int corner in face)
                    Gl.glVertex3f((corner & 4) != 0 ? h : -h, (corner & 2) != 0 ? h : -h, (corner & 1) != 0 ? h : -h);
                Gl.glEnd();
            }
            Count(6, 24);
        }

        public static void DrawSphere(double radius, int slices, int stacks, RenderStyle style)
        {
            for (int i = 0; i < stacks; i++)
            {
                double a0 = Math.PI * i / stacks, a1 = Math.PI * (i + 1) / stacks;
                Gl.glBegin(style == RenderStyle.Solid ? Gl.GL_TRIANGLE_STRIP : Gl.GL_LINE_STRIP);
                for (int j = 0; j <= slices; j++)
                {
                    double b = 2 * Math.PI * j / slices;
                    SphereVertex(radius, a0, b);
                    SphereVertex(radius, a1, b);
                }
                Gl.glEnd();
            }
            Count(stacks * slices * 2, stacks * (slices + 1) * 2);
        }

        /// <summary>A cylinder along Y from 0 to height; a top radius of 0 makes it a cone.</summary>
        public static void DrawCylinder(float radius, float height, int slices, int stacks, RenderStyle style)
        {
            DrawFrustum(radius, radius, height, slices, style);
        }

        public static void DrawCone(float baseRadius, float height, int slices, int stacks, RenderStyle style)
        {
            DrawFrustum(baseRadius, 0, height, slices, style);
        }

        /// <summary>Draws a line in the current colour</summary>
        public static void DrawLine(Vec3F start, Vec3F end)
        {
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex3f(start.X, start.Y, start.Z);
            Gl.glVertex3f(end.X, end.Y, end.Z);
            Gl.glEnd();
        }

        /// <summary>Draws a line in the given colour</summary>
        public static void DrawLine(Vec3F start, Vec3F end, System.Drawing.Color color)
        {
            Gl.glColor4f(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
            DrawLine(start, end);
        }

        public static void DrawCubeDisplayList(float size, RenderStyle style) { DrawCube(size, style); }
        public static void DrawSphereDisplayList(float radius, RenderStyle style) { DrawSphere(radius, 16, 16, style); }
        public static void DrawCylinderDisplayList(float radius, float height, RenderStyle style) { DrawCylinder(radius, height, 16, 1, style); }
        public static void DrawConeDisplayList(float baseRadius, float height, RenderStyle style) { DrawFrustum(baseRadius, 0, height, 16, style); }

        /// <summary>A line from start to end with a cone of the given radius at the end.</summary>
        public static void DrawArrowDisplayList(Vec3F start, Vec3F end, float radius)
        {
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex3f(start.X, start.Y, start.Z);
            Gl.glVertex3f(end.X, end.Y, end.Z);
            Gl.glEnd();
            Vec3F dir = end - start;
            float length = dir.Length;
            if (length == 0)
                return;
            Matrix4F m = LookAtMatrix(dir / length);
            // The cone is drawn along Y: turn it onto Z, then onto the arrow.
            Matrix4F toZ = new Matrix4F();
            toZ.RotX(Math.PI / 2);
            m = toZ * m;
            m.Translation = end - dir / length * (radius * 3);
            Gl.glPushMatrix();
            glMultMatrixf(m);
            DrawFrustum(radius, 0, radius * 3, 12, RenderStyle.Solid);
            Gl.glPopMatrix();
        }

        private static void DrawFrustum(float bottomRadius, float topRadius, float height, int slices, RenderStyle style)
        {
            Gl.glBegin(style == RenderStyle.Solid ? Gl.GL_TRIANGLE_STRIP : Gl.GL_LINES);
            for (int j = 0; j <= slices; j++)
            {
                double b = 2 * Math.PI * j / slices;
                float c = (float)Math.Cos(b), s = (float)Math.Sin(b);
                Gl.glVertex3f(bottomRadius * c, 0, bottomRadius * s);
                Gl.glVertex3f(topRadius * c, height, topRadius * s);
            }
            Gl.glEnd();
            Count(slices * 2, (slices + 1) * 2);
        }

        private static void SphereVertex(double radius, double a, double b)
        {
            float x = (float)(Math.Sin(a) * Math.Cos(b)), y = (float)Math.Cos(a), z = (float)(Math.Sin(a) * Math.Sin(b));
            Gl.glNormal3f(x, y, z);
            Gl.glVertex3f((float)radius * x, (float)radius * y, (float)radius * z);
        }

        private static void Count(int primitives, int vertices)
        {
            if (!RenderStats.Enabled)
                return;
            RenderStats.PrimCount += primitives;
            RenderStats.VertexCount += vertices;
        }
    }
}
