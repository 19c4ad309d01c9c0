// Stand-in for the Tao Framework's OpenGL binding (Tao.OpenGl.Gl), which no registry serves.
// A plain stand-in: no drawing is done. It keeps only the state that callers read back
// (enabled capabilities, display list names); picking and camera maths live in the project's code.
using System;
using System.Collections.Generic;

namespace Tao.OpenGl
{
    public static class Gl
    {
        public const int GL_FALSE = 0;
        public const int GL_TRUE = 1;
        public const int GL_POINTS = 0x0000;
        public const int GL_LINES = 0x0001;
        public const int GL_LINE_LOOP = 0x0002;
        public const int GL_LINE_STRIP = 0x0003;
        public const int GL_TRIANGLES = 0x0004;
        public const int GL_TRIANGLE_STRIP = 0x0005;
        public const int GL_QUADS = 0x0007;
        public const int GL_POLYGON = 0x0009;
        public const int GL_UNSIGNED_INT = 0x1405;
        public const int GL_FLOAT = 0x1406;
        public const int GL_COMPILE = 0x1300;
        public const int GL_CULL_FACE = 0x0B44;
        public const int GL_LIGHTING = 0x0B50;
        public const int GL_DEPTH_TEST = 0x0B71;
        public const int GL_BLEND = 0x0BE2;
        public const int GL_MODELVIEW_MATRIX = 0x0BA6;
        public const int GL_POLYGON_OFFSET_FILL = 0x8037;
        public const int GL_VERTEX_ARRAY = 0x8074;
        public const int GL_NORMAL_ARRAY = 0x8075;
        public const int GL_COLOR_ARRAY = 0x8076;
        public const int GL_TEXTURE_COORD_ARRAY = 0x8078;
        public const int GL_ARRAY_BUFFER = 0x8892;
        public const int GL_ENABLE_BIT = 0x00002000;
        public const int GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const int GL_COLOR_BUFFER_BIT = 0x00004000;
        public const int GL_MODELVIEW = 0x1700;
        public const int GL_PROJECTION = 0x1701;

        static readonly HashSet<int> s_enabled = new HashSet<int>();
        static readonly Stack<HashSet<int>> s_attribStack = new Stack<HashSet<int>>();
        static int s_lastList;

        public static void glEnable(int cap) { s_enabled.Add(cap); }
        public static void glDisable(int cap) { s_enabled.Remove(cap); }
        public static int glIsEnabled(int cap) { return s_enabled.Contains(cap) ? GL_TRUE : GL_FALSE; }
        public static void glPushAttrib(int mask) { s_attribStack.Push(new HashSet<int>(s_enabled)); }
        public static void glPopAttrib()
        {
            if (s_attribStack.Count == 0)
                return;
            s_enabled.Clear();
            s_enabled.UnionWith(s_attribStack.Pop());
        }

        public static int glGenLists(int range)
        {
            int first = s_lastList + 1;
            s_lastList += range;
            return first;
        }
        public static void glNewList(int list, int mode) { }
        public static void glEndList() { }
        public static void glCallList(int list) { }
        public static void glDeleteLists(int list, int range) { }

        public static void glBegin(int mode) { }
        public static void glEnd() { }
        public static void glVertex3f(float x, float y, float z) { }
        public static void glNormal3f(float x, float y, float z) { }
        public static void glTexCoord2f(float s, float t) { }
        public static void glRasterPos3f(float x, float y, float z) { }
        public static void glColor3f(float red, float green, float blue) { }
        public static void glColor4f(float red, float green, float blue, float alpha) { }
        public static void glColor3d(double red, double green, double blue) { }
        public static void glColor4d(double red, double green, double blue, double alpha) { }

        public static void glMatrixMode(int mode) { }
        public static void glViewport(int x, int y, int width, int height) { }
        public static void glClearColor(float red, float green, float blue, float alpha) { }
        public static void glClear(int mask) { }
        public static void glLineWidth(float width) { }
        public static void glDepthMask(int flag) { }
        public static void glPushMatrix() { }
        public static void glPopMatrix() { }
        public static void glLoadIdentity() { }
        public static void glMultMatrixf(float[] m) { }
        public static void glGetFloatv(int pname, float[] values) { }
        public static void glTranslatef(float x, float y, float z) { }
        public static void glScalef(float x, float y, float z) { }
        public static void glRotatef(float angle, float x, float y, float z) { }

        public static void glPushName(int name) { }
        public static void glPopName() { }
        public static void glPolygonOffset(float factor, float units) { }

        public static void glEnableClientState(int array) { }
        public static void glDisableClientState(int array) { }
        public static void glBindBufferARB(int target, int buffer) { }
        public static void glVertexPointer(int size, int type, int stride, object pointer) { }
        public static void glNormalPointer(int type, int stride, object pointer) { }
        public static void glTexCoordPointer(int size, int type, int stride, object pointer) { }
        public static void glColorPointer(int size, int type, int stride, object pointer) { }
        public static void glDrawArrays(int mode, int first, int count) { }
        public static void glDrawElements(int mode, int count, int type, IntPtr indices) { }
    }
}
