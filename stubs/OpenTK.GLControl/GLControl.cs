// Stand-in for OpenTK's GLControl (the WinForms OpenGL control), which no registry serves for OpenTK 2.0.
// It makes an OpenGL context on the control's own X11 window (Mono's WinForms under X, e.g. Xvfb with
// Mesa) through the served OpenTK, and makes it current at once so the view's constructor can set state.
using System;
using System.Reflection;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        private IGraphicsContext m_context;
        private IWindowInfo m_window;

        public GLControl()
        {
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Toolkit.Init();
            Type xplat = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms");
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            IntPtr display = (IntPtr)xplat.GetField("DisplayHandle", flags).GetValue(null);
            IntPtr root = (IntPtr)xplat.GetField("RootWindow", flags).GetValue(null);
            int screen = (int)xplat.GetField("ScreenNo", flags).GetValue(null);
            m_window = Utilities.CreateX11WindowInfo(display, screen, Handle, root, IntPtr.Zero);
            m_context = new GraphicsContext(GraphicsMode.Default, m_window);
            m_context.MakeCurrent(m_window);
            ((IGraphicsContextInternal)m_context).LoadAll();
        }

        public IGraphicsContext Context { get { return m_context; } }

        public void MakeCurrent()
        {
            m_context.MakeCurrent(m_window);
        }

        public void SwapBuffers()
        {
            m_context.SwapBuffers();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Before the view's own OnResize sets the viewport: the context picks up the new size.
            if (m_context != null)
            {
                m_context.Update(m_window);
                m_context.MakeCurrent(m_window);
            }
            base.OnSizeChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_context != null)
            {
                m_context.Dispose();
                m_context = null;
            }
            base.Dispose(disposing);
        }
    }
}
