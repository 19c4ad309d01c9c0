/*
 * Builds the script editor as a RichTextBox docked beside an 18-pixel owner-drawn margin inside
 * one panel, and that panel is what Control hands out. Breakpoints and current-statement arrows
 * live in two lists of 1-based line numbers; the margin paints from those lists, and both margin
 * clicks and ToggleBreakpoint go through Breakpoint, which asks BreakpointChanging first and then
 * raises BreakpointAdded or BreakpointRemoved. On each TextChanged the line count is compared with
 * the stored one and the markers shift by the difference. Mouse moves restart a 500 ms timer whose
 * tick finds the token under the pointer and lets listeners supply a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Pridaren.Sled.Util;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// The script editor of a document: a text box with a margin on its left. A click in the
    /// margin toggles the line's breakpoint; markers move with their lines as text is edited.
    /// </summary>
    public class SyntaxEditorControl : ISyntaxEditorControl
    {
        /// <summary>
        /// Used both for the margin panel's width and by GetRegion to decide whether an x
        /// coordinate lies in the margin.
        /// </summary>
        private const int MarginWidth = 18;
        /// <summary>
        /// The alternatives are tried left to right: identifier, number with optional fraction,
        /// double- or single-quoted string whose closing quote may be missing, "--" comment to the
        /// end of the line, then any other single non-space character; for example, local x = "a
        /// gives local, x, = and "a.
        /// </summary>
        private static readonly Regex s_tokens = new Regex(@"[A-Za-z_]\w*|\d+(\.\d+)?|""[^""]*""?|'[^']*'?|--.*|\S");

        /// <summary>
        /// LineNumber is settable so that Text_TextChanged can move the marker; Margin_Paint fills
        /// the circle only when Enabled is true and adds a white square when Marker is true.
        /// </summary>
        private class BreakpointMarker : IBreakpoint
        {
            public int LineNumber { get; set; }
            public bool Enabled { get; set; }
            public bool Marker { get; set; }
        }

        private readonly Panel m_panel = new Panel();
        private readonly Panel m_margin = new Panel();
        private readonly RichTextBox m_text = new RichTextBox();
        private readonly Timer m_hoverTimer = new Timer();
        private readonly ToolTip m_toolTip = new ToolTip();
        private readonly List<BreakpointMarker> m_breakpoints = new List<BreakpointMarker>();
        private readonly List<int> m_currentStatements = new List<int>();
        /// <summary>
        /// The line count recorded at the last text change; the difference from LineCount decides
        /// how far markers move.
        /// </summary>
        private int m_lineCount = 1;
        /// <summary>
        /// The last pointer position over the text box, in its own coordinates; HoverTimer_Tick
        /// reads it.
        /// </summary>
        private Point m_hoverPoint;

        public SyntaxEditorControl(string languageId)
        {
            // The Text setter compares this with "Lua" using an exact, case-sensitive match before
            // colouring.
            CurrentLanguageId = languageId;
            m_text.Dock = DockStyle.Fill;
            m_text.WordWrap = false;
            m_text.AcceptsTab = true;
            m_text.DetectUrls = false;
            m_text.Font = new Font(FontFamily.GenericMonospace, 10f);
            m_margin.Dock = DockStyle.Left;
            m_margin.Width = MarginWidth;
            m_margin.BackColor = SystemColors.Control;
            // The Fill text box is added before the left-docked margin so the margin takes the
            // left edge first and the text box fills what is left, without lying under the margin.
            m_panel.Controls.Add(m_text);
            m_panel.Controls.Add(m_margin);

            m_margin.Paint += Margin_Paint;
            m_margin.MouseClick += Margin_MouseClick;
            m_text.MouseUp += Text_MouseUp;
            m_text.TextChanged += Text_TextChanged;
            // Markers are drawn at positions read from the text box, so the margin has to repaint
            // whenever the text scrolls.
            m_text.VScroll += (s, e) => m_margin.Invalidate();
            m_text.MouseMove += Text_MouseMove;
            // The pointer has to rest this long before a token lookup is done.
            m_hoverTimer.Interval = 500;
            m_hoverTimer.Tick += HoverTimer_Tick;
        }

        public Control Control { get { return m_panel; } }
        public string CurrentLanguageId { get; private set; }
        public string Selection { get { return m_text.SelectedText; } }
        public bool ReadOnly { get { return m_text.ReadOnly; } set { m_text.ReadOnly = value; } }
        public bool CanUndo { get { return m_text.CanUndo; } }
        public bool CanRedo { get { return m_text.CanRedo; } }
        public bool CanPaste { get { return !m_text.ReadOnly && Clipboard.ContainsText(); } }
        /// <summary>
        /// Returns a copy, so callers cannot change the list and can keep enumerating while
        /// CurrentStatement changes it.
        /// </summary>
        public IEnumerable<int> CurrentStatements { get { return m_currentStatements.ToArray(); } }

        public string Text
        {
            get { return m_text.Text; }
            set
            {
                m_text.Text = value;
                // Keywords, strings and comments are coloured only for this exact id and only when
                // the whole text is set, not while the user types.
                if (CurrentLanguageId == "Lua")
                    Highlight();
                // Re-reads the count after the new text is in place so the next edit measures its
                // change from this text.
                m_lineCount = LineCount;
                // Cleared last, so a freshly set text reports no unsaved changes.
                m_text.Modified = false;
            }
        }

        public bool Modified
        {
            get { return m_text.Modified; }
            set { m_text.Modified = value; }
        }

        /// <summary>Colours the keywords (SledUtil.LuaKeywords), strings and comments of the text.</summary>
        private void Highlight()
        {
            // Each coloured match is selected and then recoloured, so the caret and selection move
            // during this loop.
            foreach (Match match in s_tokens.Matches(m_text.Text))
            {
                Color color;
                // Comments are checked first, then quoted strings, then keywords; numbers, names
                // that are not keywords and single symbols keep the default colour.
                if (match.Value.StartsWith("--"))
                    color = Color.Green;
                else if (match.Value[0] == '"' || match.Value[0] == '\'')
                    color = Color.Brown;
                else if (SledUtil.LuaKeywords.Contains(match.Value))
                    color = Color.Blue;
                else
                    continue;
                m_text.Select(match.Index, match.Length);
                m_text.SelectionColor = color;
            }
            // Clears the selection left by the loop and puts the caret at the start of the text.
            m_text.Select(0, 0);
        }

        public int LineCount
        {
            // Maps the end of the text to a zero-based line and adds one, so empty text counts as
            // one line.
            get { return m_text.GetLineFromCharIndex(m_text.TextLength) + 1; }
        }

        public int CurrentLineNumber
        {
            get { return m_text.GetLineFromCharIndex(m_text.SelectionStart) + 1; }
            set
            {
                // A line past the end gives -1 here and the setter returns without moving the
                // caret.
                int index = m_text.GetFirstCharIndexFromLine(value - 1);
                if (index < 0)
                    return;
                m_text.SelectionStart = index;
                m_text.ScrollToCaret();
                m_margin.Invalidate();
            }
        }

        public string GetLineText(int line)
        {
            string[] lines = m_text.Lines;
            // A line outside 1 to Lines.Length gives an empty string instead of throwing; Lines is
            // rebuilt on every call.
            return line >= 1 && line <= lines.Length ? lines[line - 1] : string.Empty;
        }

        /// <summary>
        /// Columns are zero-based offsets within the line and whitespace yields no token, so "  x =
        /// 1" gives x at 2, = at 4 and 1 at 6.
        /// </summary>
        public Token[] GetTokens(int line)
        {
            List<Token> tokens = new List<Token>();
            foreach (Match match in s_tokens.Matches(GetLineText(line)))
                tokens.Add(new Token(match.Value, match.Index));
            return tokens.ToArray();
        }

        public void SelectLine(int line)
        {
            int start = m_text.GetFirstCharIndexFromLine(line - 1);
            if (start < 0)
                return;
            // Selects from the line's first character to its end, without the line break.
            m_text.Select(start, GetLineText(line).Length);
        }

        public void SelectLine(int line, int startColumn, int endColumn)
        {
            int start = m_text.GetFirstCharIndexFromLine(line - 1);
            if (start < 0 || startColumn < 0)
                return;
            // endColumn is inclusive: columns 4 to 6 select three characters.
            m_text.Select(start + startColumn, endColumn - startColumn + 1);
        }

        public void CurrentStatement(int line, bool set)
        {
            // Removing before adding keeps each line in the list at most once through this method;
            // passing false only removes it.
            m_currentStatements.Remove(line);
            if (set)
                m_currentStatements.Add(line);
            m_margin.Invalidate();
        }

        public SyntaxEditorRegions GetRegion(Point location)
        {
            return location.X < MarginWidth ? SyntaxEditorRegions.IndicatorMargin : SyntaxEditorRegions.TextArea;
        }

        public void Breakpoint(int line, bool set)
        {
            IBreakpoint existing = GetBreakpoint(line);
            // Nothing happens when the line is already in the requested state, for example setting
            // a line that already has a breakpoint, so no event fires.
            if ((existing != null) == set)
                return;

            BreakpointEventArgs args = new BreakpointEventArgs(line, set);
            if (BreakpointChanging != null)
                BreakpointChanging(this, args);
            // A BreakpointChanging handler can cancel the change before the list is touched.
            if (args.Cancel)
                return;

            if (set)
            {
                // New breakpoints always start enabled, with Marker false.
                BreakpointMarker marker = new BreakpointMarker { LineNumber = line, Enabled = true };
                m_breakpoints.Add(marker);
                if (BreakpointAdded != null)
                    BreakpointAdded(this, marker);
            }
            else
            {
                m_breakpoints.Remove((BreakpointMarker)existing);
                if (BreakpointRemoved != null)
                    BreakpointRemoved(this, existing);
            }
            m_margin.Invalidate();
        }

        public IBreakpoint GetBreakpoint(int line)
        {
            // Returns the first breakpoint on that line, or null when there is none.
            return m_breakpoints.Find(bp => bp.LineNumber == line);
        }

        public IBreakpoint[] GetBreakpoints()
        {
            return m_breakpoints.ToArray();
        }

        public void ToggleBreakpoint()
        {
            int line = CurrentLineNumber;
            // Toggles at the caret's line, using the same path as a left click in the margin.
            Breakpoint(line, GetBreakpoint(line) == null);
        }

        public void Undo() { m_text.Undo(); }
        public void Redo() { m_text.Redo(); }
        public void Cut() { m_text.Cut(); }
        public void Copy() { m_text.Copy(); }
        public void Paste() { m_text.Paste(); }
        /// <summary>
        /// Replacing the selection with an empty string removes it; with nothing selected the text
        /// stays the same.
        /// </summary>
        public void Delete() { m_text.SelectedText = string.Empty; }

        public void ShowFindReplaceForm()
        {
            // Shown modeless, owned by the form that holds the panel, and not disposed here.
            new SledFindReplaceForm(m_text).Show(m_panel.FindForm());
        }

        public void ShowGoToLineForm()
        {
            using (SledGotoLineForm form = new SledGotoLineForm(LineCount))
            {
                if (form.ShowDialog(m_panel.FindForm()) == DialogResult.OK)
                {
                    // The caret moves first and then the whole line is selected.
                    CurrentLineNumber = form.Line;
                    SelectLine(form.Line);
                }
            }
        }

        public void Dispose()
        {
            m_hoverTimer.Dispose();
            // Disposing the panel also disposes the margin and the text box it contains.
            m_panel.Dispose();
        }

        public event EventHandler<ShowContextMenuEventArg> ShowContextMenu;
        public event EventHandlerNC<IBreakpoint> BreakpointAdded;
        public event EventHandlerNC<IBreakpoint> BreakpointRemoved;
        public event EventHandler<BreakpointEventArgs> BreakpointChanging;
        public event EventHandler<MouseHoverOverTokenEventArgs> MouseHoveringOverToken;
        public event EventHandler<DocumentLineCountChangedArgs> LineCountChanged;

        /// <summary>The line shown at a height of the margin.</summary>
        private int LineAt(int y)
        {
            // GetCharIndexFromPosition returns the nearest character, so a click below the last
            // line would map to that line.
            int index = m_text.GetCharIndexFromPosition(new Point(1, y));
            int line = m_text.GetLineFromCharIndex(index);
            int top = m_text.GetPositionFromCharIndex(m_text.GetFirstCharIndexFromLine(line)).Y;
            // The click counts as past the end when it falls more than one font height below the
            // top of the last line: with height 15 and a last-line top of 300, y = 320 gives -1.
            if (y > top + m_text.Font.Height && line == LineCount - 1)
                return -1;
            return line + 1;
        }

        private void Margin_Paint(object sender, PaintEventArgs e)
        {
            int height = m_text.Font.Height;
            foreach (BreakpointMarker bp in m_breakpoints)
            {
                int y = Top(bp.LineNumber);
                // Breakpoints more than a line above the margin, or below its bottom edge, are
                // skipped.
                if (y < -height || y > m_margin.Height)
                    continue;
                // A 12-pixel circle centred on the line: with a font height of 16 it starts 2
                // pixels below the line's top.
                Rectangle circle = new Rectangle(3, y + (height - 12) / 2, 12, 12);
                if (bp.Enabled)
                    e.Graphics.FillEllipse(Brushes.Firebrick, circle);
                e.Graphics.DrawEllipse(Pens.Firebrick, circle);
                if (bp.Marker)
                    e.Graphics.FillRectangle(Brushes.White, circle.X + 4, circle.Y + 4, 4, 4);
            }
            foreach (int line in m_currentStatements)
            {
                // The arrow is a 10-pixel-high triangle pointing right, centred on the line's
                // middle.
                int y = Top(line) + height / 2;
                e.Graphics.FillPolygon(Brushes.Gold, new Point[] { new Point(2, y - 5), new Point(12, y), new Point(2, y + 5) });
                e.Graphics.DrawPolygon(Pens.DarkGoldenrod, new Point[] { new Point(2, y - 5), new Point(12, y), new Point(2, y + 5) });
            }
        }

        private int Top(int line)
        {
            int index = m_text.GetFirstCharIndexFromLine(line - 1);
            // -1000 stands for a line that is not in the text, so the painter places it outside
            // the visible band; adding the text box's Top gives a position on the panel, which
            // matches the margin's position.
            return index < 0 ? -1000 : m_text.GetPositionFromCharIndex(index).Y + m_text.Top;
        }

        private void Margin_MouseClick(object sender, MouseEventArgs e)
        {
            int line = LineAt(e.Y);
            // Clicks below the last line are ignored.
            if (line < 1)
                return;
            if (e.Button == MouseButtons.Left)
                Breakpoint(line, GetBreakpoint(line) == null);
            else if (e.Button == MouseButtons.Right && ShowContextMenu != null)
                ShowContextMenu(this, new ShowContextMenuEventArg(line, e.Location));
        }

        private void Text_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || ShowContextMenu == null)
                return;
            int line = m_text.GetLineFromCharIndex(m_text.GetCharIndexFromPosition(e.Location)) + 1;
            // The point is shifted by the text box's offset so listeners get it in the panel's
            // coordinates, the same as for margin clicks.
            ShowContextMenu(this, new ShowContextMenuEventArg(line, new Point(e.X + m_text.Left, e.Y + m_text.Top)));
        }

        /// <summary>When lines come or go, the markers below the caret's line move with their text.</summary>
        private void Text_TextChanged(object sender, EventArgs e)
        {
            int count = LineCount;
            int delta = count - m_lineCount;
            if (delta == 0)
            {
                m_margin.Invalidate();
                return;
            }

            int caretLine = CurrentLineNumber;
            int changedFrom = delta > 0 ? caretLine - delta : caretLine;
            foreach (BreakpointMarker bp in m_breakpoints.ToArray())
            {
                if (bp.LineNumber > changedFrom)
                    bp.LineNumber = Math.Max(changedFrom, bp.LineNumber + delta);
            }
            for (int i = 0; i < m_currentStatements.Count; i++)
                if (m_currentStatements[i] > changedFrom)
                    m_currentStatements[i] += delta;

            int old = m_lineCount;
            m_lineCount = count;
            m_margin.Invalidate();
            // Raised after the stored count is updated, and it carries both the old and the new
            // count.
            if (LineCountChanged != null)
                LineCountChanged(this, new DocumentLineCountChangedArgs(old, count));
        }

        private void Text_MouseMove(object sender, MouseEventArgs e)
        {
            // MouseMove can fire without movement; only a real move restarts the wait.
            if (e.Location == m_hoverPoint)
                return;
            m_hoverPoint = e.Location;
            m_hoverTimer.Stop();
            // Stopping before starting resets the countdown, so the tick comes 500 ms after the
            // last move.
            m_hoverTimer.Start();
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            // Stopped at once so each rest of the pointer gives at most one lookup.
            m_hoverTimer.Stop();
            if (MouseHoveringOverToken == null || m_text.TextLength == 0)
                return;
            int index = m_text.GetCharIndexFromPosition(m_hoverPoint);
            int line = m_text.GetLineFromCharIndex(index) + 1;
            int column = index - m_text.GetFirstCharIndexFromLine(line - 1);
            foreach (Token token in GetTokens(line))
            {
                // A token covers Column up to Column plus its length, not including the end: "foo"
                // at column 4 covers 4 to 6. Only the first matching token is used, and whitespace
                // matches none.
                if (column >= token.Column && column < token.Column + token.Text.Length)
                {
                    MouseHoverOverTokenEventArgs args = new MouseHoverOverTokenEventArgs(token, line);
                    MouseHoveringOverToken(this, args);
                    if (args.TooltipText != null)
                        m_toolTip.Show(args.TooltipText.Replace("<br/>", Environment.NewLine), m_text, m_hoverPoint.X, m_hoverPoint.Y + m_text.Font.Height, 5000);
                    return;
                }
            }
        }
    }
}
