using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using OpenTK;
using Tao.OpenGl;

namespace Pridaren.Graphics.OpenGL
{
    /// <summary>
    /// A WinForms control with an OpenGL context and a camera that the mouse moves through the
    /// shared ControlScheme and the control's CameraController (the wheel dollies). Painting
    /// clears to BackColor and calls Render.
    /// </summary>
    public class CanvasControl3D : GLControl
    {
        public CanvasControl3D()
        {
            m_camera.Aspect = 1;
            // a camera moved from outside (a script) is drawn too
            m_camera.CameraChanged += (s, e) => Invalidate();
        }

        /// <summary>The bindings that all 3D views share.</summary>
        public static ControlScheme ControlScheme
        {
            get { return s_controlScheme; }
            set { s_controlScheme = value; }
        }

        public Camera Camera { get { return m_camera; } }
        public CameraController CameraController { get { return m_cameraController; } }

        public ViewTypes ViewType
        {
            get { return m_camera.ViewType; }
            set { m_camera.ViewType = value; Invalidate(); }
        }

        /// <summary>Whether a paint is pending.</summary>
        public bool IsInvalidated { get { return m_invalidated; } }

        public virtual void SaveState(XmlElement element, XmlDocument document)
        {
            XmlElement camera = document.CreateElement("Camera");
            element.AppendChild(camera);
            m_camera.GetState(camera, document);
        }

        public virtual void LoadState(XmlElement element, XmlDocument document)
        {
            foreach (XmlElement camera in element.GetElementsByTagName("Camera"))
            {
                m_camera.SetState(camera, document);
                m_camera.Aspect = (float)Math.Max(1, Width) / Math.Max(1, Height);
                break;
            }
            Invalidate();
        }

        /// <summary>Draws the view; the context is current and the buffers are cleared.</summary>
        protected virtual void Render()
        {
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            m_invalidated = true;
            base.OnInvalidated(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            m_invalidated = false;
            MakeCurrent();
            Gl.glViewport(0, 0, Width, Height);
            Gl.glClearColor(BackColor.R / 255f, BackColor.G / 255f, BackColor.B / 255f, 1);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
            Render();
            SwapBuffers();
        }

        protected override void OnResize(EventArgs e)
        {
            m_camera.Aspect = (float)Math.Max(1, Width) / Math.Max(1, Height);
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_cameraDrag = s_controlScheme.GetCameraDrag(ModifierKeys, e.Button);
            m_lastMouse = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_cameraDrag != CameraDrag.None)
            {
                m_cameraController.Drag(m_camera, m_cameraDrag, e.X - m_lastMouse.X, e.Y - m_lastMouse.Y, Height);
                m_lastMouse = e.Location;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_cameraDrag = CameraDrag.None;
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            m_cameraController.Zoom(m_camera, e.Delta / 12);
            Invalidate();
            base.OnMouseWheel(e);
        }

        /// <summary>Whether a camera drag is going on.</summary>
        protected bool IsDraggingCamera { get { return m_cameraDrag != CameraDrag.None; } }

        private static ControlScheme s_controlScheme = new MayaControlScheme();
        private readonly Camera m_camera = new Camera();
        private readonly CameraController m_cameraController = new CameraController();
        private CameraDrag m_cameraDrag;
        private Point m_lastMouse;
        private bool m_invalidated;
    }
}
