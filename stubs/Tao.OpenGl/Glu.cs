// Stand-in for the Tao Framework's GLU binding (Tao.OpenGl.Glu), which no registry serves.
// A plain stand-in: quadrics are empty handles and nothing is drawn.
namespace Tao.OpenGl
{
    public static class Glu
    {
        public const int GLU_FILL = 100012;

        public class GLUquadric { }

        public static GLUquadric gluNewQuadric() { return new GLUquadric(); }
        public static void gluQuadricDrawStyle(GLUquadric quad, int draw) { }
        public static void gluDisk(GLUquadric quad, double inner, double outer, int slices, int loops) { }
    }
}
