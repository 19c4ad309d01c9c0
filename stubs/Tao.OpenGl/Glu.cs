// Stand-in for the Tao Framework's GLU binding (Tao.OpenGl.Glu), which no registry serves.
// The called members only, drawn through Gl (and so through OpenTK when a context is current).
using System;

namespace Tao.OpenGl
{
    public static class Glu
    {
        public const int GLU_FILL = 100012;
        public const int GLU_LINE = 100011;

        /// <summary>A quadric's drawing style.</summary>
        public class GLUquadric
        {
            public int DrawStyle = GLU_FILL;
        }

        public static GLUquadric gluNewQuadric() { return new GLUquadric(); }
        public static void gluQuadricDrawStyle(GLUquadric quad, int draw) { quad.DrawStyle = draw; }

        /// <summary>A disk (or ring, with inner above 0) in the z = 0 plane around the origin.</summary>
        public static void gluDisk(GLUquadric quad, double inner, double outer, int slices, int loops)
        {
            for (int loop = 0; loop < loops; loop++)
            {
                double r0 = inner + (outer - inner) * loop / loops, r1 = inner + (outer - inner) * (loop + 1) / loops;
                Gl.glBegin(quad.DrawStyle == GLU_FILL ? Gl.GL_TRIANGLE_STRIP : Gl.GL_LINES);
                for (int i = 0; i <= slices; i++)
                {
                    double a = 2 * Math.PI * i / slices;
                    float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
                    Gl.glVertex3f((float)r1 * c, (float)r1 * s, 0);
                    Gl.glVertex3f((float)r0 * c, (float)r0 * s, 0);
                }
                Gl.glEnd();
            }
        }

        /// <summary>Narrows the projection to a width by height pixel region around (x, y) (y up from the bottom).</summary>
        public static void gluPickMatrix(double x, double y, double width, double height, int[] viewport)
        {
            Gl.glTranslatef((float)((viewport[2] - 2 * (x - viewport[0])) / width), (float)((viewport[3] - 2 * (y - viewport[1])) / height), 0);
            Gl.glScalef((float)(viewport[2] / width), (float)(viewport[3] / height), 1);
        }
    }
}
