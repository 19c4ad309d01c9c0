/*
 * Shows an object's localised phrases in a grid and writes edits straight back: Attach builds one
 * column per supported language, named by that language, and one row per localised item with the
 * item kept in the row's Tag, and the CellValueChanged handler uses that Tag and the column name
 * to store the edited phrase.
 */
using System.Windows.Forms;
using Home.Dcc.Object;

namespace Home.Object.Controls.Facade
{
    /// <summary>
    /// The object's localised texts: one row for each reference, one column for each supported
    /// language; an edited cell is written to the object's localised item.
    /// </summary>
    public class LocalisationFacade : UserControl, IObjectFacade
    {
        private readonly DataGridView m_grid = new DataGridView();
        private IObjectDef m_objectDef;

        public LocalisationFacade()
        {
            m_grid.Dock = DockStyle.Fill;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersWidth = 160;
            m_grid.CellValueChanged += Grid_CellValueChanged;
            Controls.Add(m_grid);
            Size = new System.Drawing.Size(400, 200);
        }

        void IObjectFacade.Attach(Uuid uuid, SceneInfo sceneInfo)
        {
            m_objectDef = ObjectManager.Instance.GetObject(uuid);
            // With no object for the uuid, the facade hides and disables itself and builds no
            // grid.
            if (m_objectDef == null)
            {
                Enabled = false;
                Visible = false;
                return;
            }
            foreach (string lang in ObjectLocalisedItem.SupportedLanguages)
                m_grid.Columns.Add(lang, lang);
            foreach (ObjectLocalisedItem item in m_objectDef.LocalisedItems)
            {
                DataGridViewRow row = m_grid.Rows[m_grid.Rows.Add()];
                row.HeaderCell.Value = item.Reference;
                row.Tag = item;
                foreach (DataGridViewColumn column in m_grid.Columns)
                    row.Cells[column.Index].Value = item.GetLocalisedPhrase(column.Name);
            }
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Negative row indexes and rows without an item in their Tag are ignored; an emptied
            // cell is stored as an empty string, not null.
            if (e.RowIndex < 0 || m_grid.Rows[e.RowIndex].Tag == null)
                return;
            ObjectLocalisedItem item = (ObjectLocalisedItem)m_grid.Rows[e.RowIndex].Tag;
            item.SetLocalisedPhrase(m_grid.Columns[e.ColumnIndex].Name, m_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string ?? "");
        }
    }
}
