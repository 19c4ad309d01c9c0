/*
 * Shows the objects held by an EditManager in a grid bound to its BindingSource, and toolbar
 * actions mark the selected objects with an EditType. In the constructor, the data source is set
 * before SetupColumns, because SetupColumns finds columns by DataPropertyName among those the
 * binding generated. Every action reads its targets through GetSelectedUuids, which takes the Edit
 * bound to each selected row. Each selection change recomputes which buttons are enabled. Add is
 * capped by MaxNumObjects against the bound row count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Home.Object.Controls.FacadeTable;
using Home.Object.Controls.Properties;
using Home.Object.Attributes;
using Home.Dcc.Object;
using LocalisedString = Home.Core.Localisation.LocalisedString;

namespace Home.Object.Controls.ObjectListEditor
{
    public partial class ObjectListEditor : UserControl
    {
        private EditManager _exportManager = new EditManager();

        /// <summary>
        /// A value of -1 means there is no cap. Any other value disables Add once the bound row
        /// count reaches it.
        /// </summary>
        private int _maxNumObjects = -1;
        public int MaxNumObjects
        {
            get { return _maxNumObjects; }
            set { _maxNumObjects = value; }
        } 

        private Permissions permissions;
        public Permissions Permissions
        {
            get { return this.permissions; }
            set { this.permissions = value; }
        }

        private SceneInfo _sceneInfo;
        public SceneInfo SceneInfo
        {
            get { return _sceneInfo; }
            set { _sceneInfo = value; }
        }

        public EditManager ExportManager
        {
            get { return _exportManager; }
        }

        public ObjectListEditor()
        {
            InitializeComponent();

            // Any exception thrown during binding or column setup is caught and discarded, so
            // construction still completes.
            try
            {
                // Set up the data binding.
                if (_exportManager.BindingSource != null)
                    view.DataSource = _exportManager.BindingSource;

                // Rows are made as tall as the thumbnail size, so the zoomed thumbnail cell fills
                // its row.
                view.RowTemplate.Height = Edit.THUMBNAIL_SIZE;
                view.SelectionChanged += new EventHandler(view_SelectionChanged);
                
                SetupColumns();
                RefreshToolStripButtons();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Searches the columns linearly by DataPropertyName and returns the first match, or null
        /// when no column is bound to that property.
        /// </summary>
        private static DataGridViewColumn GetColumn(DataGridView dataGridView, string dataPropertyName)
        {
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (dataPropertyName == col.DataPropertyName)
                    return col;
            }

            return null;
        }

        private void SetupColumns()
        {
            // Every column starts hidden and read-only, and only the chosen columns are made
            // visible below.
            foreach (DataGridViewColumn column in view.Columns)
            {
                column.Visible = false;
                column.ReadOnly = true;
            }

            // Turning this off keeps later changes to the data source from regenerating the
            // columns and wiping out this setup.
            view.AutoGenerateColumns = false;

            // Four columns are visible from the start. ExtraInfo and ExtraInfoTypeImage stay
            // hidden until DoToggleShowExtraInfo shows them.
            GetColumn(view, "Action").Visible = true;
            GetColumn(view, "Uuid").Visible = true;
            GetColumn(view, "Thumbnail").Visible = true;
            GetColumn(view, "Name").Visible = true;

            Font actionFont = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);

            GetColumn(view, "Action").DefaultCellStyle.Font = actionFont;

            // The post-increment numbers the columns in order: Action=0, Thumbnail=1, Name=2,
            // Uuid=3, ExtraInfoTypeImage=4, ExtraInfo=5.
            int idx = 0;
            GetColumn(view, "Action").DisplayIndex = idx++;
            GetColumn(view, "Thumbnail").DisplayIndex = idx++;
            GetColumn(view, "Name").DisplayIndex = idx++;
            GetColumn(view, "Uuid").DisplayIndex = idx++;
            GetColumn(view, "ExtraInfoTypeImage").DisplayIndex = idx++;
            GetColumn(view, "ExtraInfo").DisplayIndex = idx++;

            GetColumn(view, "ExtraInfoTypeImage").AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            GetColumn(view, "Action").AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            GetColumn(view, "Uuid").AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            GetColumn(view, "Thumbnail").AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            (GetColumn(view, "Thumbnail") as DataGridViewImageColumn).ImageLayout = DataGridViewImageCellLayout.Zoom;

            // Name takes up whatever width is left after the other columns size themselves to
            // their content.
            GetColumn(view, "Name").AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            GetColumn(view, "ExtraInfoTypeImage").HeaderText = "";
            GetColumn(view, "ExtraInfo").HeaderText = "Advanced Info";
        }

        private void RefreshDataView()
        {
            // Passing false re-reads the items without a metadata change, so the configured
            // columns are kept.
            _exportManager.BindingSource.ResetBindings(false);
        }

        private void RefreshToolStripButtons()
        {
            // Edit, Delete, Undo and Explore all need at least one selected row.
            bool selected = GetSelectedUuids().Count > 0;

            deleteToolStripButton.Enabled = selected;
            editToolStripButton.Enabled = selected;
            undoToolStripButton.Enabled = selected;
            exploreToolStripButton.Enabled = selected;

            bool disableAddButton = false;
            if (_maxNumObjects != -1)
            {
                // For example, with a cap of 5 and 5 bound rows, 5 >= 5 disables Add, while 4 rows
                // leave it enabled.
                disableAddButton = ExportManager.BindingSource.Count >= _maxNumObjects;
            }

            addToolStripButton.Enabled = !disableAddButton;
        }

        /// <summary>
        /// Returns the distinct Uuids of the selected rows, in SelectedRows order. Two rows bound
        /// to the same Uuid give a single entry.
        /// </summary>
        private List<Uuid> GetSelectedUuids()
        {
            List<Uuid> collection = new List<Uuid>();

            foreach (DataGridViewRow row in view.SelectedRows)
            {
                Uuid uuid = (row.DataBoundItem as Edit).Uuid;
                if (!collection.Contains(uuid))
                    collection.Add(uuid);
            }

            return collection;
        }

        public void DoAdd()
        {
            IObjectDef object_def = ObjectManager.Instance.CreateObject();

            // The new object is registered with the manager as New. The buttons are then
            // recomputed so the cap on Add takes the new count into account.
            _exportManager.SetExportType(object_def.Uuid, EditType.New);

            RefreshToolStripButtons();
        }

        /// <summary>
        /// Only the first selected Uuid is edited. The dialog is modal, so the Dirty check runs
        /// after it closes. The grid is refreshed whether or not the object was marked as Edit.
        /// </summary>
        private void DoEdit()
        {
            List<Uuid> selected_uuids = GetSelectedUuids();

            if (selected_uuids.Count == 0)
                return;

            Uuid uuid = selected_uuids[0];

            FacadeChooserDialog nested = new FacadeChooserDialog();
            nested.Attach(uuid, _sceneInfo);
            nested.ShowDialog();
            
            if (ObjectManager.Instance.GetObject(uuid).Dirty)
            {
                _exportManager.SetExportType(uuid, EditType.Edit);
            }

            RefreshDataView();
        }

        private void DoDelete()
        {
            // Each selected object is marked Delete.
            foreach (Uuid uuid in GetSelectedUuids())
                _exportManager.SetExportType(uuid, EditType.Delete);
        }

        private void DoUndo()
        {
            // Each selected object is marked Revert.
            foreach (Uuid uuid in GetSelectedUuids())
                _exportManager.SetExportType(uuid, EditType.Revert);
        }

        private void DoExplore()
        {
            foreach (Uuid uuid in GetSelectedUuids())
            {
                string objectPath = ObjectManager.Instance.GetObject(uuid).Uri.LocalPath;
                // Forward slashes become backslashes and any double quotes are stripped, then the
                // whole path is wrapped in quotes so a path with spaces stays a single argument.
                Process.Start("explorer.exe", "\"" + objectPath.Replace("/", @"\").Replace("\"", "") + "\"");
                break; // ignore all but the first object
            }
        }

        private void DoToggleShowExtraInfo()
        {
            // The button's Checked state is flipped here rather than by the button itself, and
            // both extra-info columns are shown or hidden together.
            bool showExtraInfo = !showExtraInfoToolStripButton.Checked;
            GetColumn(view, "ExtraInfo").Visible = showExtraInfo;
            GetColumn(view, "ExtraInfoTypeImage").Visible = showExtraInfo;

            showExtraInfoToolStripButton.Checked = showExtraInfo;
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report an index of -1, so double-clicking a header does not open the
            // editor.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
                DoEdit();
        }

        private void addToolStripButton_Click(object sender, EventArgs e)
        {
            DoAdd();
        }

        private void editToolStripButton_Click(object sender, EventArgs e)
        {
            DoEdit();
        }

        private void deleteToolStripButton_Click(object sender, EventArgs e)
        {
            DoDelete();
        }

        private void undoToolStripButton_Click(object sender, EventArgs e)
        {
            DoUndo();
        }

        private void exploreToolStripButton_Click(object sender, EventArgs e)
        {
            DoExplore();
        }

        private void optionsToolStripButton_Click(object sender, EventArgs e)
        {
            DoToggleShowExtraInfo();
        }

        private void view_SelectionChanged(object sender, EventArgs e)
        {
            RefreshToolStripButtons();
        }
    }
}
