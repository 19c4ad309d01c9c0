/*
 * Hosts one texture map of a material: a label, a texture path box, a browse button and a
 * DDSControl thumbnail, all backed by an ObjectBag and an IObjectDef given to Initialize. Name,
 * source and format live in the bag, while the texture file is stored as a resource of the object
 * definition under the key held in "source". The path box is bound to MapFile, so typed or browsed
 * paths pass its checks before being stored, and thumbnail mouse events are re-raised with this
 * view as sender.
 */
namespace Home.Object.Controls.Facade
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;    
    using Core;

    public partial class MapView : UserControl
    {
        /// <summary>
        /// Bag for this map; GetTag expects its grandparent to be the shader's ObjectBag holding
        /// "type" and "shadingGroup".
        /// </summary>
        private ObjectBag _mapBag;
        private IObjectDef _objectDef;
        private DDSControl m_thumbnail;

        public event EventHandler<EventArgs> ThumbnailEnter;
        public event EventHandler<EventArgs> ThumbnailLeave;
        public event EventHandler<MouseEventArgs> ThumbnailClick;

        public DDSControl ThumbnailControl
        {
            get { return m_thumbnail; }
            set { m_thumbnail = value;}
        }

        public ComboBox TexturePathComboBox
        {
            get { return texturePathDropDown; }
            set { texturePathDropDown = value; }
        }

        public MapView()
        {
            InitializeComponent();

            // Created in code after InitializeComponent and placed at the left edge, ahead of the
            // label at x=24.
            m_thumbnail = new DDSControl();
            m_thumbnail.Location = new Point(2, 2);
            m_thumbnail.ThumbnailEnter += PictureBoxEnter;
            m_thumbnail.ThumbnailLeave += PictureBoxLeave;
            m_thumbnail.ThumbnailClick += PictureBoxClick;
            this.Controls.Add(m_thumbnail);
        }

        public String MapName
        {
            get { return SafeObjectAccess.SafeGetBagString(_mapBag, "name", "");}
            set { SafeObjectAccess.SafeSetBagString(_mapBag, "name", value);}
        }

        public String MapSource
        {
            get { return SafeObjectAccess.SafeGetBagString(_mapBag, "source", ""); }
            set { SafeObjectAccess.SafeSetBagString(_mapBag, "source", value); }
        }

        public String MapFormat
        {
            get { return SafeObjectAccess.SafeGetBagString(_mapBag, "format", ""); }
            set { SafeObjectAccess.SafeSetBagString(_mapBag, "format", value); }
        }

        /// <summary>
        /// Reports whether s holds a character that is invalid in a file name. '/', '\' and ':' are
        /// taken out of that set, so a path with either separator or a drive letter still passes.
        /// </summary>
        private bool StringHasInvalidFileNameChars(string s)
        {
            List<char> invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            invalidChars.Remove('/');   // this should be ok since on Windows, it's illegal to create files with "/" in the name
            invalidChars.Remove('\\');
            invalidChars.Remove(':');
            int index = s.IndexOfAny(invalidChars.ToArray());
            return (index != -1);
        }

        public string MapFile
        {
            // The resource is looked up by MapSource, so the file follows whatever "source"
            // currently names; "Not found" is the fallback passed for the lookup.
            get { return SafeObjectAccess.SafeGetResourceFile(_objectDef, MapSource, "Not found"); }
            set
            {
                // A value with an invalid character is dropped silently, leaving the stored file
                // unchanged.
                if (StringHasInvalidFileNameChars(value))
                    return;

                // Absolute paths are accepted only inside the build folder and are stored relative
                // to it; relative paths skip this and are stored as given.
                if (Path.IsPathRooted(value))
                {
                    if (Core.PathUtils.FileIsInBuildFolder(value))
                    {
                        value = Core.PathUtils.GetRelativeDifference(Core.PathUtils.GetBuildFolder(), value);
                    }
                    else
                    {
                        MessageBox.Show("File must be from the Build folder: " + PathUtils.GetBuildFolder(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                SafeObjectAccess.SafeSetResourceFile(_objectDef, MapSource, value);
            }
        }

        public bool IsResource
        {
            // Initialize binds this control's Visible to this value, so maps whose format is not
            // "resource" are hidden.
            get { return (_mapBag["format"] as string) == "resource"; }
        }

        public string GetTag()
        {
            try
            {
                // Any failure here, such as a missing parent level or a grandparent that is not an
                // ObjectBag, is caught and gives an empty tag.
                ObjectBag shaderBag = ((ObjectBag)this._mapBag.Parent.Parent);
                string type = shaderBag["type"] as string;
                string shadingGroup = shaderBag["shadingGroup"] as string;
                // Example: type "skin", shading group "body" and map name "colourMap" give
                // "skin(body): colourMap".
                return string.Format("{0}({1}): {2}", type, shadingGroup, MapName);
            }
            catch (Exception)
            {
                return "";
            }
        }

        internal void Initialize(ObjectBag mapBag, IObjectDef objectDef)
        {
            // The fields are set before the bindings below, because each binding reads its
            // property through them.
            _mapBag = mapBag;
            _objectDef = objectDef;

            this.mapNameLabel.DataBindings.Add(new Binding("Text", this, "MapName"));
            // OnPropertyChanged pushes every text change straight into the MapFile setter instead
            // of waiting for validation.
            this.texturePathDropDown.DataBindings.Add(new Binding("Text", this, "MapFile", false, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("Visible", this, "IsResource"));

            // The thumbnail is loaded only when the bound path is non-empty, resolved against the
            // build folder.
            if (!String.IsNullOrEmpty(this.texturePathDropDown.Text))
            {
                m_thumbnail.ImagePath = Path.Combine(ObjectManager.BuildFolder, this.texturePathDropDown.Text);
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            RelativeFileDialog fileDialog = new RelativeFileDialog();
            // The dialog starts in the build folder, filters to .dds files and is given the
            // current MapFile; a null result changes nothing.
            string textureFile = fileDialog.ShowDialog(ObjectManager.BuildFolder, "*.dds|*.dds", MapFile, "Select Texture");
            if (textureFile != null)
            {
                // Setting Text goes through the binding into MapFile, and the thumbnail is then
                // pointed at the same file under the build folder.
                this.TexturePathComboBox.Text = textureFile;
                m_thumbnail.ImagePath = Path.Combine(ObjectManager.BuildFolder, textureFile);
            }
        }

        /// <summary>
        /// These three handlers re-raise the DDSControl's events with this view as sender, and only
        /// when something has subscribed.
        /// </summary>
        private void PictureBoxClick(object sender, MouseEventArgs e)
        {
            if (ThumbnailClick != null)
            {
                ThumbnailClick(this, e);
            }
        }

        private void PictureBoxEnter(object sender, EventArgs e)
        {
            if (ThumbnailEnter != null)
            {
                ThumbnailEnter(this, e);
            }
        }

        private void PictureBoxLeave(object sender, EventArgs e)
        {
            if (ThumbnailLeave != null)
            {
                ThumbnailLeave(this, e);
            }
        }
    }
}
