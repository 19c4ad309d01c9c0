/*
 * Provides two small modal tools for a RichTextBox: find and replace, and go to line. FindNext
 * searches from the end of the current selection and wraps to the start of the text, then selects
 * the match. Replace changes the selection only if it equals the search text, then moves to the
 * next match, so a Find Next / Replace sequence walks through the text. Replace All swaps every
 * literal match in one edit and returns how many there were.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Pridaren.Sled.Shared
{
    /// <summary>Finds and replaces text in an editor, from the caret on, wrapping at the end.</summary>
    public class SledFindReplaceForm : Form
    {
        private readonly RichTextBox m_target;
        private readonly TextBox m_find = new TextBox();
        private readonly TextBox m_replace = new TextBox();
        private readonly CheckBox m_matchCase = new CheckBox();

        public SledFindReplaceForm(RichTextBox target)
        {
            m_target = target;
            Text = "Find and Replace";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            // The layout is fixed pixel positions for a 360 by 110 client area; controls are
            // placed by SetBounds, not by layout panels.
            ClientSize = new Size(360, 110);
            StartPosition = FormStartPosition.CenterParent;

            Controls.Add(new Label { Text = "Find:", Location = new Point(8, 12), AutoSize = true });
            Controls.Add(new Label { Text = "Replace:", Location = new Point(8, 40), AutoSize = true });
            m_find.SetBounds(70, 8, 180, 20);
            m_replace.SetBounds(70, 36, 180, 20);
            m_matchCase.Text = "Match case";
            m_matchCase.SetBounds(70, 64, 120, 20);
            Controls.AddRange(new Control[] { m_find, m_replace, m_matchCase });

            AddButton("Find Next", 8, (s, e) => FindNext());
            AddButton("Replace", 36, (s, e) => Replace());
            AddButton("Replace All", 64, (s, e) => ReplaceAll());
            // Starts with the editor's current selection as the search text.
            m_find.Text = target.SelectedText;
        }

        public string FindText { get { return m_find.Text; } set { m_find.Text = value; } }
        public string ReplaceText { get { return m_replace.Text; } set { m_replace.Text = value; } }

        public bool FindNext()
        {
            // An empty search text finds nothing, so an empty match is never selected.
            if (m_find.Text.Length == 0)
                return false;
            StringComparison comparison = m_matchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // Searching after the selection makes repeated calls advance: with a 3-character
            // selection at 10, the search starts at 13.
            int start = m_target.SelectionStart + m_target.SelectionLength;
            // Math.Min keeps the start within the text; IndexOf accepts a start equal to the
            // length and then finds nothing there.
            int index = m_target.Text.IndexOf(m_find.Text, Math.Min(start, m_target.TextLength), comparison);
            if (index < 0)
                index = m_target.Text.IndexOf(m_find.Text, comparison);
            if (index < 0)
                return false;
            m_target.Select(index, m_find.Text.Length);
            m_target.ScrollToCaret();
            return true;
        }

        public void Replace()
        {
            StringComparison comparison = m_matchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // Replaces only a selection that is the search text, under the same case rule as
            // FindNext. Otherwise the click just finds the next match.
            if (string.Equals(m_target.SelectedText, m_find.Text, comparison) && m_find.Text.Length > 0)
                m_target.SelectedText = m_replace.Text;
            FindNext();
        }

        public int ReplaceAll()
        {
            if (m_find.Text.Length == 0)
                return 0;
            // Regex.Escape makes the search text literal, so "a.b" matches only "a.b".
            Regex find = new Regex(Regex.Escape(m_find.Text), m_matchCase.Checked ? RegexOptions.None : RegexOptions.IgnoreCase);
            string text = m_target.Text;
            // Counts the matches before replacing, for the return value; 0 leaves the text
            // untouched.
            int count = find.Matches(text).Count;
            if (count > 0)
            {
                // Selecting everything and setting SelectedText puts the whole replacement into
                // the box in one change.
                m_target.SelectAll();
                // Doubling "$" keeps the replacement literal: a replacement of "$1" is passed as
                // "$$1" and inserts "$1", not a group.
                m_target.SelectedText = find.Replace(text, m_replace.Text.Replace("$", "$$"));
            }
            return count;
        }

        private void AddButton(string text, int y, EventHandler click)
        {
            Button button = new Button { Text = text };
            // All buttons share the right-hand column at x 262; only y differs.
            button.SetBounds(262, y, 90, 24);
            button.Click += click;
            Controls.Add(button);
        }
    }

    /// <summary>Asks for a line to go to.</summary>
    public class SledGotoLineForm : Form
    {
        private readonly NumericUpDown m_line = new NumericUpDown();

        public SledGotoLineForm(int lineCount)
        {
            Text = "Go To Line";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(240, 80);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Text = "Line (1 - " + lineCount + "):", Location = new Point(8, 12), AutoSize = true });
            m_line.Minimum = 1;
            // Max keeps Maximum at least Minimum, so a document of 0 lines still gives the range 1
            // to 1.
            m_line.Maximum = Math.Max(1, lineCount);
            m_line.SetBounds(120, 8, 110, 20);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(70, 44, 75, 24);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(155, 44, 75, 24);
            Controls.AddRange(new Control[] { m_line, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// NumericUpDown throws ArgumentOutOfRangeException when the setter gets a value outside 1
        /// to the line count.
        /// </summary>
        public int Line { get { return (int)m_line.Value; } set { m_line.Value = value; } }
    }
}
