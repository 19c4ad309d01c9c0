/*
 * Shows the loaded model's textures and meshes in a tool window whose lists are filled lazily.
 * ClearContent empties every list and marks both tabs stale. RefreshContent runs when the window
 * becomes visible or a tab is selected, and rebuilds only the shown, stale tab from
 * Program.m_mainForm's texture manager or model data. Selecting a texture displays its bitmap,
 * optionally as an alpha mask. Selecting a mesh builds an index tab plus one tab per vertex
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MdlViewer
{
    public partial class BrowserForm : Form
    {
        /// <summary>
        /// Set by ClearContent and reset by the matching Refresh method, so each tab is rebuilt at
        /// most once per load and only when it is actually shown.
        /// </summary>
        private bool m_refreshTextureContent = false;
        private bool m_refreshMeshContent = false;

        /// <summary>
        /// Full-size bitmaps kept in the same order as listView1's items and its small image list,
        /// so a list item index can index this list directly.
        /// </summary>
        private List<Bitmap> m_images;

        public BrowserForm()
        {
            InitializeComponent();
            m_images = new List<Bitmap>();

            // create image list
            listView1.SmallImageList = new ImageList();
            listView1.SmallImageList.ColorDepth = ColorDepth.Depth24Bit;
            listView1.SmallImageList.ImageSize = new Size(32, 32);
        }

        public void ClearContent()
        {
            m_images.Clear();
            listView1.SmallImageList.Images.Clear();
            listView1.Clear();
            meshList.Clear();
            indicesList.Clear();
            m_refreshTextureContent = true;
            m_refreshMeshContent = true;
        }

        public void RefreshContent()
        {
            // A hidden window does no work; the VisibleChanged handler calls back here once the
            // window is shown.
            if (!Visible)
                return;

            switch (tabControl1.SelectedIndex)
            {
                case 0:
                    if (m_refreshTextureContent)
                        RefreshTextures();
                    break;

                case 1:
                    if (m_refreshMeshContent)
                        RefreshMeshes();
                    break;
            }
        }

        private void RefreshTextures()
        {
            m_refreshTextureContent = false;
            // A width of -2 sizes each column to its header text. The columns are added again on
            // each refresh because ListView.Clear in ClearContent removes columns as well as
            // items.
            listView1.Columns.Add("Textures", -2, HorizontalAlignment.Left);
            listView1.Columns.Add("Dimensions", -2, HorizontalAlignment.Left);
            listView1.Columns.Add("Format", -2, HorizontalAlignment.Left);

            listView1.SuspendLayout();
            int imageIndex = 0;
            foreach (KeyValuePair<String, TextureManager.TextureInfo> item in Program.m_mainForm.m_textureManager.m_textures)
            {
                Bitmap bitmap = Program.m_mainForm.m_textureManager.CreateBitmap(item.Value, false);
                // Textures that CreateBitmap cannot turn into a bitmap get no row, and imageIndex
                // advances only here, so the item, thumbnail and m_images indices stay aligned.
                if (bitmap != null)
                {
                    m_images.Add(bitmap);
                    listView1.SmallImageList.Images.Add(bitmap);

                    // Keeps only the text after the last slash or backslash. With neither,
                    // LastIndexOfAny gives -1 and idx becomes 0, so 'a/b\c.dds' yields 'c.dds' and
                    // 'c.dds' stays whole.
                    int idx = item.Key.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
                    String name = item.Key.Substring(idx, item.Key.Length - idx);
                    ListViewItem listItem = listView1.Items.Add(name, imageIndex++);

                    String format;
                    int width, height;
                    int numMipmaps;
                    Program.m_mainForm.m_textureManager.GetTextureInfo(item.Value, out format, out width, out height, out numMipmaps);
                    listItem.SubItems.Add(width + "x" + height);
                    listItem.SubItems.Add(format);
                }
            }
            listView1.ResumeLayout();
        }

        private void RefreshMeshes()
        {
            meshList.Columns.Add("Meshes", -2, HorizontalAlignment.Left);

            if (Program.m_mainForm.m_modelData != null)
            {
                for (int e = 0; e < Program.m_mainForm.m_modelData.elements.Length; e++)
                {
                    ModelData.ElementData element = Program.m_mainForm.m_modelData.elements[e];

                    // Each row is labeled by the element's material hash in hex (255 shows as
                    // '0xFF'). The row index equals the element index that updateMeshData reads.
                    meshList.Items.Add("0x" + element.materialHash.ToString("X"));
                }
            }

            m_refreshMeshContent = false;
        }

        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
            {
                updateDisplayImage(e.ItemIndex);
            }
        }

        private void BrowserForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close and hiding keeps the form and its built lists alive for the
            // next Show, which raises VisibleChanged again.
            e.Cancel = true;
            Hide();
        }

        private void BrowserForm_VisibleChanged(object sender, EventArgs e)
        {
            RefreshContent();
        }

        private void showAlphaButton_CheckedChanged(object sender, EventArgs e)
        {
            // Redraws the current texture in the new mode; with nothing selected, the toggle only
            // affects the next selection.
            if (listView1.SelectedIndices.Count == 1)
            {
                updateDisplayImage(listView1.SelectedIndices[0]);
            }
        }

        private void updateDisplayImage(int itemIndex)
        {
            if (showAlphaButton.Checked)
            {
                Bitmap image = (Bitmap)m_images[itemIndex].Clone();
                BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                IntPtr ptr = data.Scan0;
                int bytes = data.Stride * image.Height;
                byte[] buffer = new byte[bytes];

                Marshal.Copy(ptr, buffer, 0, bytes);

                // In a locked Format32bppArgb buffer each pixel is stored as blue, green, red and
                // alpha bytes. Copying alpha into the three color bytes and forcing alpha to 255
                // draws the alpha channel as opaque gray, so bytes (10, 20, 30, 128) become (128,
                // 128, 128, 255). The edit works on a clone, so m_images keeps the original
                // colors.
                for (int i = 0; i < buffer.Length / 4; i++)
                {
                    buffer[i * 4 + 0] = buffer[i * 4 + 3];
                    buffer[i * 4 + 1] = buffer[i * 4 + 3];
                    buffer[i * 4 + 2] = buffer[i * 4 + 3];
                    buffer[i * 4 + 3] = 255;
                }

                Marshal.Copy(buffer, 0, ptr, bytes);
                image.UnlockBits(data);

                pictureBox1.Image = image;
                pictureBox1.Size = image.Size;
            }
            else
            {
                pictureBox1.Image = m_images[itemIndex];
                pictureBox1.Size = m_images[itemIndex].Size;
            }
        }

        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
            RefreshContent();
        }

        private void updateMeshData()
        {
            // Tab 0 is the designer's indices page and is reused; every vertex-stream tab added by
            // an earlier selection is removed.
            indicesList.Clear();
            while (meshDataTab.Controls.Count > 1)
                meshDataTab.Controls.RemoveAt(1);

            ModelData model = Program.m_mainForm.m_modelData;
            if (Program.m_mainForm.m_modelData == null)
                return;

            ListView.SelectedIndexCollection selectedIndices = meshList.SelectedIndices;
            ModelData.ElementData element = model.elements[selectedIndices[0]];
            // Fewer than three indices cannot form a triangle, so the index tab stays empty and no
            // stream tabs are made.
            if (element.indices == null || element.indices.Length < 3 || element.vertexStreams == null)
                return;

            // columns
            String[] colunms = { "index", "X", "Y", "Z", "W" };
            int[] columnSizes = { 40, 80, 80, 80, 80 };

            // type sizes
            uint[] sizeofs = { 0, 1, 1, 1, 1, 1, 3, 1 };

            Dictionary<uint, String> names = new Dictionary<uint, String>();
            names.Add(ModelData.kINpositionHash, "position");
            names.Add(ModelData.kINnormalHash, "normal");
            names.Add(ModelData.kINtexCoordHash, "tex");
            names.Add(ModelData.kINtangentHash, "tangent");
            names.Add(ModelData.kINblendIndicesHash, "blendIndices");
            names.Add(ModelData.kINblendWeightsHash, "blendWeights");
            names.Add(ModelData.kINiceHash, "ice");
            names.Add(ModelData.kINlomHash, "lom");
            names.Add(ModelData.kINrad0Hash, "rad0");
            names.Add(ModelData.kINrad1Hash, "rad1");
            names.Add(ModelData.kINrad2Hash, "rad2");

            // add indices list columns
            indicesList.Columns.Add("index", 40, HorizontalAlignment.Left);
            indicesList.Columns.Add("v0", 40, HorizontalAlignment.Left);
            indicesList.Columns.Add("v1", 40, HorizontalAlignment.Left);
            indicesList.Columns.Add("v2", 40, HorizontalAlignment.Left);

            // Indices are read as a triangle strip: n indices give n-2 triangles, and triangle i
            // uses indices i, i+1 and i+2.
            ListViewItem[] items = new ListViewItem[element.indices.Length-2];
            for (int i = 0; i < element.indices.Length - 2; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Text = i.ToString();
                items[i] = item;

                item.SubItems.Add(element.indices[i + 0].ToString());
                // Odd triangles swap their last two vertices so that every row has the same
                // winding. For indices [0,1,2,3], row 0 is 0,1,2 and row 1 is 1,3,2.
                if ((i & 1) == 0)
                {
                    item.SubItems.Add(element.indices[i + 1].ToString());
                    item.SubItems.Add(element.indices[i + 2].ToString());
                }
                else
                {
                    item.SubItems.Add(element.indices[i + 2].ToString());
                    item.SubItems.Add(element.indices[i + 1].ToString());
                }
            }

            indicesList.Items.AddRange(items);

            // add vertex lists
            for (int s = 0; s < element.vertexStreams.Length; s++)
            {
                // create template
                ListView newList = new ListView();
                newList.Dock = DockStyle.Fill;
                newList.FullRowSelect = true;
                newList.GridLines = true;
                newList.TabIndex = s + 1;
                newList.UseCompatibleStateImageBehavior = false;
                newList.View = View.Details;

                // Example: size 3 with a type whose sizeofs entry is 1 gives 3 columns, headed X,
                // Y, Z after the index column. The colunms array allows at most four.
                int numColumns = (int)(element.vertexStreams[s].size * sizeofs[element.vertexStreams[s].type]);

                // add columns
                for (int i = 0; i < numColumns + 1; i++)
                {
                    newList.Columns.Add(colunms[i], columnSizes[i], HorizontalAlignment.Left);
                }

                // add items
                items = new ListViewItem[element.numVertices];
                for (int i = 0; i < element.numVertices; i++)
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = i.ToString();
                    items[i] = item;

                    // Stream data is flat with numColumns values per vertex, so vertex 2 of a
                    // 3-column stream reads data[6] to data[8].
                    int idx = i * numColumns;
                    for (int j = 0; j < numColumns; j++)
                    {
                        item.SubItems.Add(element.vertexStreams[s].data[idx + j].ToString());
                    }
                }

                newList.Items.AddRange(items);

                // add to data tab
                TabPage pg = new TabPage();
                pg.SuspendLayout();
                meshDataTab.Controls.Add(pg);
                pg.Controls.Add(newList);
                pg.Padding = new Padding(3);
                pg.TabIndex = s + 1;
                pg.UseVisualStyleBackColor = true;
                pg.ResumeLayout();

                if (names.ContainsKey(element.vertexStreams[s].nameHash))
                    pg.Text = names[element.vertexStreams[s].nameHash];                
                else
                    pg.Text = "0x" + element.vertexStreams[s].nameHash.ToString("X");
            }
        }

        private void meshList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
                updateMeshData();
        }

    }
}
