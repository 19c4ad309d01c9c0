/*
 * A dialog that edits two filter sets side by side, each made of a nine-entry checklist of Lua
 * type names and a multi-line box of name patterns. OnLoad copies the caller's arrays and lists
 * into the controls. The OK button runs Apply, which writes the controls back into those same
 * objects and records for each set whether anything differed. All four filter properties must be
 * set before the form is shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Sled.Plugin.Lua
{
    /// <summary>
    /// Edits a scope's variable filters: the Lua types and name patterns ('*' for any text) to
    /// hide here (local) and to have the target leave out (target). The arrays and lists given
    /// are changed in place when OK is pressed.
    /// </summary>
    class SledLuaVariableFilterForm : Form
    {
        /// <summary>
        /// The order fixes the index mapping: entry i of each bool array is the checked state of
        /// s_typeNames[i], so the arrays need at least nine entries.
        /// </summary>
        private static readonly string[] s_typeNames = { "nil", "boolean", "lightuserdata", "number", "string", "table", "function", "userdata", "thread" };
        private readonly CheckedListBox m_localTypes = new CheckedListBox();
        private readonly CheckedListBox m_targetTypes = new CheckedListBox();
        private readonly TextBox m_localNames = new TextBox();
        private readonly TextBox m_targetNames = new TextBox();

        public SledLuaVariableFilterForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 330);
            // Each column is 198 wide, so the second column starts at 214: the first ends at 8 +
            // 198 = 206, and 8 more leaves the same gap.
            AddColumn("Hide here", m_localTypes, m_localNames, 8);
            AddColumn("Leave out on the target", m_targetTypes, m_targetNames, 214);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(254, 298, 75, 24) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(337, 298, 75, 24) };
            // Apply runs on Click, before the dialog closes with OK. Cancel never calls it, so the
            // caller's arrays, lists and changed flags stay as they were.
            ok.Click += (s, e) => Apply();
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool[] LocalFilterTypes { get; set; }
        public List<string> LocalFilterNames { get; set; }
        public bool[] TargetFilterTypes { get; set; }
        public List<string> TargetFilterNames { get; set; }
        public bool LocalFilterStateChanged { get; private set; }
        public bool TargetFilterStateChanged { get; private set; }

        protected override void OnLoad(System.EventArgs e)
        {
            // The filter properties are assigned after construction, so copying into the controls
            // has to wait until load.
            Fill(m_localTypes, m_localNames, LocalFilterTypes, LocalFilterNames);
            Fill(m_targetTypes, m_targetNames, TargetFilterTypes, TargetFilterNames);
            base.OnLoad(e);
        }

        /// <summary>
        /// Lays out one column from left edge x: title at y 8, type list from 28 to 198, names
        /// label at 204, names box from 222 to 290, which clears the buttons at 298.
        /// </summary>
        private void AddColumn(string title, CheckedListBox types, TextBox names, int x)
        {
            Controls.Add(new Label { Text = title, Location = new Point(x, 8), AutoSize = true });
            types.CheckOnClick = true;
            types.Items.AddRange(s_typeNames);
            types.SetBounds(x, 28, 198, 170);
            Controls.Add(new Label { Text = "Names (one a line):", Location = new Point(x, 204), AutoSize = true });
            names.Multiline = true;
            names.ScrollBars = ScrollBars.Vertical;
            names.SetBounds(x, 222, 198, 68);
            Controls.Add(types);
            Controls.Add(names);
        }

        /// <summary>
        /// Throws if filterTypes has fewer than nine entries or filterNames is null.
        /// </summary>
        private static void Fill(CheckedListBox types, TextBox names, bool[] filterTypes, List<string> filterNames)
        {
            for (int i = 0; i < s_typeNames.Length; i++)
                types.SetItemChecked(i, filterTypes[i]);
            names.Lines = filterNames.ToArray();
        }

        private void Apply()
        {
            LocalFilterStateChanged = Store(m_localTypes, m_localNames, LocalFilterTypes, LocalFilterNames);
            TargetFilterStateChanged = Store(m_targetTypes, m_targetNames, TargetFilterTypes, TargetFilterNames);
        }

        /// <summary>
        /// Returns true when any check state differs, or when the trimmed, non-blank name list
        /// differs. For example, stored ["a*"] and box lines " a* ", "" give ["a*"], which counts
        /// as unchanged.
        /// </summary>
        private static bool Store(CheckedListBox types, TextBox names, bool[] filterTypes, List<string> filterNames)
        {
            bool changed = false;
            for (int i = 0; i < s_typeNames.Length; i++)
            {
                changed |= filterTypes[i] != types.GetItemChecked(i);
                filterTypes[i] = types.GetItemChecked(i);
            }
            List<string> newNames = new List<string>();
            foreach (string line in names.Lines)
                if (line.Trim().Length > 0)
                    newNames.Add(line.Trim());
            // The lists are joined with "\n" before comparing, so reordering the same names counts
            // as a change.
            changed |= string.Join("\n", newNames) != string.Join("\n", filterNames);
            // Clearing and refilling keeps the caller's list object, which is how results reach
            // the caller.
            filterNames.Clear();
            filterNames.AddRange(newNames);
            return changed;
        }
    }
}
