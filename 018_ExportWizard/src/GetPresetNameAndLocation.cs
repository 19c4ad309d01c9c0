/*
 * A small modal dialog with one name box. Save and Cancel close it with OK or Cancel, and the
 * caller reads PresetName and PresetFilename afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExportWizard
{
    /// <summary>
    /// Asks for the name of a custom preset; it is saved in the preset folder as
    /// "&lt;profile&gt;_&lt;name&gt;.xml".
    /// </summary>
    public class GetPresetNameAndLocation : Form
    {
        private readonly PresetsCache _cache;
        private readonly TextBox nameTextBox = new TextBox { Location = new Point(10, 30), Size = new Size(260, 20) };

        public GetPresetNameAndLocation(PresetsCache cache)
        {
            _cache = cache;
            Text = "Save Preset";
            ClientSize = new Size(280, 95);
            Button ok = new Button { Text = "Save", DialogResult = DialogResult.OK, Location = new Point(110, 60) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 60) };
            Controls.AddRange(new Control[] { new Label { Text = "Preset name:", Location = new Point(10, 10), AutoSize = true }, nameTextBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string PresetName { get { return nameTextBox.Text; } }

        /// <summary>
        /// Built on each read from the cache's current profile. Profile "internal" and name "hub"
        /// give "internal_hub.xml"; the typed text is used as is, so an empty box gives
        /// "internal_.xml".
        /// </summary>
        public string PresetFilename { get { return _cache.CurrentProfileName + "_" + PresetName + ".xml"; } }
    }
}
