/*
 * A dialog for one override: locale, file, minimum age and parental control level. With no
 * existing override, OK builds a new one and adds it to the resource. With one, OK writes the
 * fields straight into that object. The file is stored relative to the build folder, so Ok refuses
 * a rooted path outside it and an empty path, and a refused OK leaves the dialog open. Nothing
 * here touches the undo queue.
 */
using System;
using System.Windows.Forms;
using Home.Object;

namespace Home.ObjectEditor
{
    /// <summary>
    /// Edits one override of a local resource: locale, file (relative to the build folder),
    /// minimum age and parental control level. OK adds a new override to the resource
    /// (LatestOverride) or changes the one given.
    /// </summary>
    public class ResourceOverrideForm : Form
    {
        private readonly ObjectLocalResource m_resource;
        private readonly ResourceOverride m_override;
        /// <summary>
        /// A drop-down list, so only the supported languages can be chosen.
        /// </summary>
        private readonly ComboBox m_locale = new ComboBox { Left = 130, Top = 12, Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox m_file = new TextBox { Left = 130, Top = 40, Width = 170 };
        /// <summary>
        /// NumericUpDown's minimum defaults to 0, giving ages 0 to 99 and levels 0 to 11.
        /// </summary>
        private readonly NumericUpDown m_minAge = new NumericUpDown { Left = 130, Top = 68, Width = 60, Maximum = 99 };
        private readonly NumericUpDown m_level = new NumericUpDown { Left = 130, Top = 96, Width = 60, Maximum = 11 };

        public ResourceOverrideForm(ObjectLocalResource resource) : this(resource, null)
        {
        }

        public ResourceOverrideForm(ObjectLocalResource resource, ResourceOverride existing)
        {
            m_resource = resource;
            m_override = existing;
            Text = ApplicationLocalisation.Instance.GetPhrase(existing == null ? "AddResourceOverride" : "EditResourceOverride");
            ClientSize = new System.Drawing.Size(344, 164);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            m_locale.Items.AddRange(ObjectManager.SupportedLanguages);
            // The first language is preselected so a new override always has a locale; for an
            // existing override it is replaced below.
            m_locale.SelectedIndex = 0;
            AddRow("Locale", 15, m_locale);
            AddRow("File", 43, m_file);
            AddRow("MinAge", 71, m_minAge);
            AddRow("ParentalControlLevel", 99, m_level);
            Button browse = new Button { Text = "...", Left = 304, Top = 39, Width = 26 };
            browse.Click += Browse;
            Controls.Add(browse);
            // OK has no DialogResult of its own. Ok sets one only after the path is accepted, so a
            // refused path keeps the dialog open.
            Button ok = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("OK"), Left = 174, Top = 130 };
            Button cancel = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("Cancel"), DialogResult = DialogResult.Cancel, Left = 255, Top = 130 };
            ok.Click += Ok;
            Controls.Add(ok);
            Controls.Add(cancel);
            CancelButton = cancel;
            if (existing != null)
            {
                m_locale.SelectedItem = existing.Locale;
                m_file.Text = existing.Filename;
                // Assigning Value outside 0..99 or 0..11 throws, so an existing override's numbers
                // must fit those ranges.
                m_minAge.Value = existing.MinAge;
                m_level.Value = existing.ParentalControlLevel;
            }
        }

        /// <summary>The override added by the last OK, or null.</summary>
        public ResourceOverride LatestOverride { get; private set; }

        private void AddRow(string phrase, int top, Control control)
        {
            Controls.Add(new Label { Text = ApplicationLocalisation.Instance.GetPhrase(phrase), Left = 12, Top = top, Width = 115 });
            Controls.Add(control);
        }

        private void Browse(object sender, EventArgs e)
        {
            // Browsing starts in the build folder; Ok turns the absolute path picked into a
            // relative one.
            using (OpenFileDialog dialog = new OpenFileDialog { InitialDirectory = ObjectManager.BuildFolder })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    m_file.Text = dialog.FileName;
                }
            }
        }

        private void Ok(object sender, EventArgs e)
        {
            string file = Home.Core.PathUtils.Simplify(m_file.Text.Trim());
            string build = Home.Core.PathUtils.Simplify(ObjectManager.BuildFolder);
            // Example: if the simplified build folder is "C:\Build\" and the file is
            // "c:\build\tex\a.dds", the case-insensitive prefix test matches and "tex\a.dds" is
            // kept.
            if (file.StartsWith(build, StringComparison.OrdinalIgnoreCase))
            {
                file = file.Substring(build.Length);
            }
            else if (System.IO.Path.IsPathRooted(file) || file.Length == 0)
            {
                MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("FileNotUnderBuildFolder"));
                return;
            }
            // A new override is built from the controls, added to the resource, and kept in
            // LatestOverride for the caller.
            if (m_override == null)
            {
                LatestOverride = new ResourceOverride((string)m_locale.SelectedItem, file, (int)m_minAge.Value, (int)m_level.Value);
                m_resource.AddResourceOverride(LatestOverride);
            }
            else
            {
                // An existing override is changed in place, so the resource sees the new values
                // without the override being added again.
                m_override.Locale = (string)m_locale.SelectedItem;
                m_override.Filename = file;
                m_override.MinAge = (int)m_minAge.Value;
                m_override.ParentalControlLevel = (int)m_level.Value;
            }
            // Setting DialogResult on a modal form closes it with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
