// Stand-in for the Tao Framework's OpenGL binding (Tao.OpenGl.Gl), which no registry serves.
// Each call is handed on to the served OpenTK when an OpenGL context is current on the calling
// thread (stubs/OpenTK.GLControl makes one); without one nothing is drawn, and only the state that
// callers read back is kept here (enabled capabilities, display list names).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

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
        public const int GL_RENDER = 0x1C00;
        public const int GL_SELECT = 0x1C02;
        public const int GL_VIEWPORT = 0x0BA2;

        static readonly HashSet<int> s_enabled = new HashSet<int>();
        static readonly Stack<HashSet<int>> s_attribStack = new Stack<HashSet<int>>();
        static readonly Dictionary<int, GCHandle> s_pointers = new Dictionary<int, GCHandle>();
        static GCHandle s_selectBuffer;
        static int s_lastList;

        /// <summary>Whether a context is current, so calls reach OpenGL.</summary>
        public static bool Live { get { return GraphicsContext.CurrentContext != null; } }

        public static void glEnable(int cap) { s_enabled.Add(cap); if (Live) GL.Enable((EnableCap)cap); }
        public static void glDisable(int cap) { s_enabled.Remove(cap); if (Live) GL.Disable((EnableCap)cap); }
        public static int glIsEnabled(int cap)
        {
            if (Live)
                return GL.IsEnabled((EnableCap)cap) ? GL_TRUE : GL_FALSE;
            // Without a context the answer comes only from the capabilities switched through this
            // class, so capabilities that OpenGL enables by default, such as GL_DITHER, read as
            // off.
            return s_enabled.Contains(cap) ? GL_TRUE : GL_FALSE;
        }
        /// <summary>
        /// Every push saves the whole tracked enabled set whatever the mask, whereas OpenGL saves
        /// only the attribute groups that the mask names.
        /// </summary>
        public static void glPushAttrib(int mask) { s_attribStack.Push(new HashSet<int>(s_enabled)); if (Live) GL.PushAttrib((AttribMask)mask); }
        public static void glPopAttrib()
        {
            if (Live)
                GL.PopAttrib();
            // An unbalanced pop leaves the tracked set as it is and raises nothing, whereas OpenGL
            // records a stack underflow error.
            if (s_attribStack.Count == 0)
                return;
            s_enabled.Clear();
            s_enabled.UnionWith(s_attribStack.Pop());
        }

        public static int glGenLists(int range)
        {
            if (Live)
                return GL.GenLists(range);
            // Without a context, names come from a counter that only grows, and glDeleteLists
            // frees none of them. For example, glGenLists(3) then glGenLists(2) give 1 and then 4.
            // A range of 0 still returns a name here, where OpenGL returns 0.
            int first = s_lastList + 1;
            s_lastList += range;
            return first;
        }
        public static void glNewList(int list, int mode) { if (Live) GL.NewList(list, (ListMode)mode); }
        public static void glEndList() { if (Live) GL.EndList(); }
        public static void glCallList(int list) { if (Live) GL.CallList(list); }
        public static void glDeleteLists(int list, int range) { if (Live) GL.DeleteLists(list, range); }

        public static void glBegin(int mode) { if (Live) GL.Begin((PrimitiveType)mode); }
        public static void glEnd() { if (Live) GL.End(); }
        public static void glVertex3f(float x, float y, float z) { if (Live) GL.Vertex3(x, y, z); }
        public static void glNormal3f(float x, float y, float z) { if (Live) GL.Normal3(x, y, z); }
        public static void glTexCoord2f(float s, float t) { if (Live) GL.TexCoord2(s, t); }
        public static void glRasterPos3f(float x, float y, float z) { if (Live) GL.RasterPos3(x, y, z); }
        public static void glColor3f(float red, float green, float blue) { if (Live) GL.Color3(red, green, blue); }
        public static void glColor4f(float red, float green, float blue, float alpha) { if (Live) GL.Color4(red, green, blue, alpha); }
        public static void glColor3d(double red, double green, double blue) { if (Live) GL.Color3(red, green, blue); }
        public static void glColor4d(double red, double green, double blue, double alpha) { if (Live) GL.Color4(red, green, blue, alpha); }

        public static void glMatrixMode(int mode) { if (Live) GL.MatrixMode((MatrixMode)mode); }
        public static void glViewport(int x, int y, int width, int height) { if (Live) GL.Viewport(x, y, width, height); }
        public static void glClearColor(float red, float green, float blue, float alpha) { if (Live) GL.ClearColor(red, green, blue, alpha); }
        public static void glClear(int mask) { if (Live) GL.Clear((ClearBufferMask)mask); }
        public static void glLineWidth(float width) { if (Live) GL.LineWidth(width); }
        public static void glDepthMask(int flag) { if (Live) GL.DepthMask(flag != GL_FALSE); }
        public static void glPushMatrix() { if (Live) GL.PushMatrix(); }
        public static void glPopMatrix() { if (Live) GL.PopMatrix(); }
        public static void glLoadIdentity() { if (Live) GL.LoadIdentity(); }
        public static void glMultMatrixf(float[] m) { if (Live) GL.MultMatrix(m); }
        public static void glGetFloatv(int pname, float[] values) { if (Live) GL.GetFloat((GetPName)pname, values); }
        public static void glGetIntegerv(int pname, int[] values) { if (Live) GL.GetInteger((GetPName)pname, values); }
        public static void glTranslatef(float x, float y, float z) { if (Live) GL.Translate(x, y, z); }
        public static void glScalef(float x, float y, float z) { if (Live) GL.Scale(x, y, z); }
        public static void glRotatef(float angle, float x, float y, float z) { if (Live) GL.Rotate(angle, x, y, z); }

        /// <summary>The buffer stays pinned until the next call, since OpenGL fills it when selection mode ends.</summary>
        public static unsafe void glSelectBuffer(int size, uint[] buffer)
        {
            // Without a context the buffer is neither pinned nor filled, and glRenderMode reports
            // no hits.
            if (!Live)
                return;
            if (s_selectBuffer.IsAllocated)
                s_selectBuffer.Free();
            s_selectBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            GL.SelectBuffer(size, (uint*)s_selectBuffer.AddrOfPinnedObject());
        }
        /// <summary>The number of hit records when selection mode ends (0 without a context).</summary>
        public static int glRenderMode(int mode) { return Live ? GL.RenderMode((RenderingMode)mode) : 0; }
        public static void glInitNames() { if (Live) GL.InitNames(); }
        public static void glPushName(int name) { if (Live) GL.PushName(name); }
        public static void glPopName() { if (Live) GL.PopName(); }
        public static void glPolygonOffset(float factor, float units) { if (Live) GL.PolygonOffset(factor, units); }

        public static void glEnableClientState(int array) { if (Live) GL.EnableClientState((ArrayCap)array); }
        public static void glDisableClientState(int array) { if (Live) GL.DisableClientState((ArrayCap)array); }
        public static void glBindBufferARB(int target, int buffer) { if (Live) GL.Arb.BindBuffer((BufferTargetArb)target, buffer); }
        public static void glVertexPointer(int size, int type, int stride, object pointer) { if (Live) GL.VertexPointer(size, (VertexPointerType)type, stride, Pin(GL_VERTEX_ARRAY, pointer)); }
        public static void glNormalPointer(int type, int stride, object pointer) { if (Live) GL.NormalPointer((NormalPointerType)type, stride, Pin(GL_NORMAL_ARRAY, pointer)); }
        public static void glTexCoordPointer(int size, int type, int stride, object pointer) { if (Live) GL.TexCoordPointer(size, (TexCoordPointerType)type, stride, Pin(GL_TEXTURE_COORD_ARRAY, pointer)); }
        public static void glColorPointer(int size, int type, int stride, object pointer) { if (Live) GL.ColorPointer(size, (ColorPointerType)type, stride, Pin(GL_COLOR_ARRAY, pointer)); }
        public static void glDrawArrays(int mode, int first, int count) { if (Live) GL.DrawArrays((PrimitiveType)mode, first, count); }
        public static void glDrawElements(int mode, int count, int type, IntPtr indices) { if (Live) GL.DrawElements((PrimitiveType)mode, count, (DrawElementsType)type, indices); }

        /// <summary>
        /// A client array is read when drawing, after the pointer call: it stays pinned until the
        /// next pointer call of its kind. Null is an offset of 0 into the bound buffer.
        /// </summary>
        static IntPtr Pin(int kind, object pointer)
        {
            GCHandle handle;
            if (s_pointers.TryGetValue(kind, out handle))
                handle.Free();
            s_pointers.Remove(kind);
            if (pointer == null)
                return IntPtr.Zero;
            handle = GCHandle.Alloc(pointer, GCHandleType.Pinned);
            s_pointers[kind] = handle;
            return handle.AddrOfPinnedObject();
        }
    }
}
