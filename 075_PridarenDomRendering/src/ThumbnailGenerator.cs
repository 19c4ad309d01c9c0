using System.Drawing;
using System.Drawing.Imaging;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Pridaren.Graphics;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// Draws a scene into an image file: CreateRenderContext makes an OpenGL context of the
    /// thumbnail's size (on a control that is never shown), Generate draws the scene from the
    /// camera and saves the pixels (PNG), DestroyRenderContext frees the context.
    /// </summary>
    public class ThumbnailGenerator
    {
        public void CreateRenderContext(int width, int height)
        {
            m_control = new GLControl();
            m_control.Size = new Size(width, height);
        }

        public void Generate(Scene scene, IRenderAction action, Camera camera, string path)
        {
            m_control.MakeCurrent();
            int width = m_control.Width, height = m_control.Height;
            GL.Viewport(0, 0, width, height);
            GL.ClearColor(0, 0, 0, 0);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            action.ViewportWidth = width;
            action.ViewportHeight = height;
            action.Dispatch(scene, camera);
            GL.Finish();
            using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                GL.ReadPixels(0, 0, width, height, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
                bitmap.UnlockBits(data);
                bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
                bitmap.Save(path, ImageFormat.Png);
            }
        }

        public void DestroyRenderContext()
        {
            if (m_control != null)
                m_control.Dispose();
            m_control = null;
        }

        private GLControl m_control;
    }
}
