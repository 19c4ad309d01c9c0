/*
 * A modal property-grid editor that copies a dictionary of string arrays into a four-column grid
 * in a dialog. On OK it rebuilds that same dictionary from the rows. Values that are not such a
 * dictionary are returned untouched. Because the edit happens in place, the same object is
 * returned in every case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GUILibDotNet
{
    /// <summary>
    /// The property grid's editor for an object's thumbnails: language to the small, large and
    /// maker image paths. The "..." button opens a table of them to edit; OK writes the rows back.
    /// </summary>
    public class UiThumbnailChooser : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IDictionary<string, string[]> thumbnails = value as IDictionary<string, string[]>;
            if (thumbnails == null)
                return value;

            using (Form form = new Form())
            {
                DataGridView grid = new DataGridView();
                grid.Dock = DockStyle.Fill;
                foreach (string column in new string[] { "Language", "Small", "Large", "Maker" })
                    grid.Columns.Add(column, column);
                foreach (KeyValuePair<string, string[]> entry in thumbnails)
                    grid.Rows.Add(entry.Key, entry.Value[0], entry.Value[1], entry.Value[2]);

                Button ok = new Button();
                ok.Text = "OK";
                ok.Dock = DockStyle.Bottom;
                ok.DialogResult = DialogResult.OK;
                form.Text = "Thumbnails";
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Cancelling or closing the dialog leaves the dictionary unchanged.
                if (form.ShowDialog() != DialogResult.OK)
                    return value;

                // Clearing before reading the rows is what makes deleted rows drop out.
                thumbnails.Clear();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // Skips the grid's empty new-row line and any row with no language.
                    if (row.IsNewRow || row.Cells[0].Value == null)
                        continue;
                    string[] paths = new string[3];
                    for (int i = 0; i < 3; i++)
                        paths[i] = (row.Cells[i + 1].Value as string) ?? "";
                    // If two rows share a language, the later row replaces the earlier one.
                    thumbnails[(string)row.Cells[0].Value] = paths;
                }
            }
            return value;
        }
    }
}
