using System;
using System.Drawing;
using System.Windows.Forms;

namespace Home.Object.Controls
{
    /// <summary>
    /// A texture's thumbnail: shows the image at ImagePath (a file the framework can read; a DDS
    /// file or a missing one shows blank) and passes on the mouse entering, leaving and clicking it.
    /// </summary>
    public class DDSControl : UserControl
    {
        private readonly PictureBox m_picture = new PictureBox();
        private string m_imagePath;

        public event EventHandler<EventArgs> ThumbnailEnter;
        public event EventHandler<EventArgs> ThumbnailLeave;
        public event EventHandler<MouseEventArgs> ThumbnailClick;

        public DDSControl()
        {
            Size = new Size(32, 32);
            m_picture.Dock = DockStyle.Fill;
            m_picture.SizeMode = PictureBoxSizeMode.Zoom;
            m_picture.BorderStyle = BorderStyle.FixedSingle;
            m_picture.MouseEnter += delegate(object s, EventArgs e) { if (ThumbnailEnter != null) ThumbnailEnter(this, e); };
            m_picture.MouseLeave += delegate(object s, EventArgs e) { if (ThumbnailLeave != null) ThumbnailLeave(this, e); };
            m_picture.MouseClick += delegate(object s, MouseEventArgs e) { if (ThumbnailClick != null) ThumbnailClick(this, e); };
            Controls.Add(m_picture);
        }

        public string ImagePath
        {
            get { return m_imagePath; }
            set
            {
                m_imagePath = value;
                try
                {
                    using (Image image = Image.FromFile(value))
                        m_picture.Image = new Bitmap(image);
                }
                catch (Exception)
                {
                    m_picture.Image = null;
                }
            }
        }
    }
}
