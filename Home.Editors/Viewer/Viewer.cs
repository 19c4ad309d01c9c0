using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Home.Editors.Viewer
{
    /// <summary>
    /// Shows one file of a project: a model in 036's 3D view, an image as a picture, a text file
    /// (XML, scripts, scenes) as read-only text, anything else by its path.
    /// </summary>
    public class Viewer : UserControl
    {
        /// <summary>
        /// File names that are never content (system files): a project leaves them out.
        /// </summary>
        public static readonly List<string> IllegalFiles = new List<string> { "Thumbs.db", "desktop.ini" };

        private static readonly string[] kImages = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
        private static readonly string[] kTexts = { ".xml", ".txt", ".lua", ".scene", ".oxml", ".odc", ".hdkproj", ".ini", ".cfg" };

        public string ViewedPath { get; private set; }

        public void SetView(string path)
        {
            RemoveContent();
            ViewedPath = path;
            string ext = Path.GetExtension(path ?? "").ToLowerInvariant();
            Control view;
            if (path == null || !File.Exists(path))
            {
                view = new Label { Text = "Missing: " + path };
            }
            else if (ext == ".mdl")
            {
                global::Settings.m_curPathname = path;   // the path the model view loads
                view = new MdlViewer.GLView();
            }
            else if (System.Array.IndexOf(kImages, ext) >= 0)
            {
                view = new PictureBox { Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(path))), SizeMode = PictureBoxSizeMode.Zoom };
            }
            else if (System.Array.IndexOf(kTexts, ext) >= 0)
            {
                view = new TextBox { Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Text = File.ReadAllText(path) };
            }
            else
            {
                view = new Label { Text = path };
            }
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
            (view as Views.IDisplay)?.DisplayData();
        }

        public void RemoveContent()
        {
            ViewedPath = null;
            while (Controls.Count > 0)
            {
                Controls[0].Dispose();
            }
        }
    }
}
