/*
 * Puts a language picker above a property grid. The combo lists each SdcData's Language, and
 * picking one puts that language's data object into the grid, which edits it directly; OK and
 * Cancel only close the form.
 */
using System.Windows.Forms;

namespace SceneEditor
{
    /// <summary>
    /// Edits a scene description (.sdc): the name, description and images for each language. The
    /// description is changed in place; the caller saves it on OK.
    /// </summary>
    public class SdcForm : Form
    {
        private readonly SceneDescription m_description;
        private readonly ComboBox m_language = new ComboBox();
        private readonly PropertyGrid m_grid = new PropertyGrid();

        public SdcForm(SceneDescription description)
        {
            m_description = description;
            Text = "Edit Scene Description";
            Width = 500;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            m_language.Dock = DockStyle.Top;
            m_language.DropDownStyle = ComboBoxStyle.DropDownList;
            m_grid.Dock = DockStyle.Fill;
            // One entry per data item, in the order of description.Data; a language listed twice
            // shows twice.
            foreach (SdcData data in description.Data)
                m_language.Items.Add(data.Language);
            m_language.SelectedIndexChanged += (s, e) => m_grid.SelectedObject = m_description.GetData((string)m_language.SelectedItem);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The fill grid is added first, so it takes only the space the top combo and bottom
            // buttons leave.
            Controls.Add(m_grid);
            Controls.Add(m_language);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            // Setting the index raises SelectedIndexChanged, which fills the grid; with no data
            // the grid stays empty.
            if (m_language.Items.Count > 0)
                m_language.SelectedIndex = 0;
        }
    }
}
