/*
 * Sets out what the IDE and a script editor control exchange: the editor interface, the tokens a
 * line splits into, the breakpoint marker, and the argument types of the editor's events. Handlers
 * receive these argument objects. The settable Cancel and TooltipText let a handler hand a result
 * back to the code that raised the event, while the other event argument properties are fixed by
 * their constructors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Sled.Shared
{
    /// <summary>An event handler whose argument need not derive from EventArgs.</summary>
    public delegate void EventHandlerNC<T>(object sender, T e);

    /// <summary>A breakpoint marker in an editor's margin; Marker shows that it has a condition.</summary>
    public interface IBreakpoint
    {
        int LineNumber { get; }
        bool Enabled { get; set; }
        bool Marker { get; set; }
    }

    /// <summary>A word, number, string or sign of a line, and the column it starts at.</summary>
    public class Token
    {
        public Token(string text, int column)
        {
            Text = text;
            Column = column;
        }

        public string Text { get; private set; }
        /// <summary>
        /// FindAndConcatTokens looks a token up in its line's array by this column alone, so it
        /// takes the first token in the array with that column.
        /// </summary>
        public int Column { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The margin that holds breakpoint and current-statement markers, or the text itself;
    /// GetRegion sorts a point into one of these.
    /// </summary>
    public enum SyntaxEditorRegions
    {
        IndicatorMargin,
        TextArea,
    }

    public class ShowContextMenuEventArg : EventArgs
    {
        public ShowContextMenuEventArg(int lineNumber, Point mouseLocation)
        {
            LineNumber = lineNumber;
            MouseLocation = mouseLocation;
        }

        public int LineNumber { get; private set; }

        /// <summary>Where the mouse was, relative to the editor's control.</summary>
        public Point MouseLocation { get; private set; }
    }

    public class BreakpointEventArgs : EventArgs
    {
        public BreakpointEventArgs(int lineNumber, bool adding)
        {
            LineNumber = lineNumber;
            Adding = adding;
        }

        public int LineNumber { get; private set; }
        public bool Adding { get; private set; }
        /// <summary>
        /// Unlike the line and direction, this can be set, so a BreakpointChanging handler can give
        /// an answer back to whoever raised the event.
        /// </summary>
        public bool Cancel { get; set; }
    }

    public class MouseHoverOverTokenEventArgs : EventArgs
    {
        public MouseHoverOverTokenEventArgs(Token token, int lineNumber)
        {
            Token = token;
            LineNumber = lineNumber;
        }

        public Token Token { get; private set; }
        public int LineNumber { get; private set; }

        /// <summary>What a handler wants shown at the mouse; lines are separated by "&lt;br/&gt;".</summary>
        public string TooltipText { get; set; }
    }

    public class DocumentLineCountChangedArgs : EventArgs
    {
        public DocumentLineCountChangedArgs(int oldCount, int newCount)
        {
            OldCount = oldCount;
            NewCount = newCount;
        }

        /// <summary>
        /// A change from 10 lines to 12 arrives as OldCount 10 and NewCount 12. The difference, 2,
        /// counts added lines, and a negative difference counts removed ones.
        /// </summary>
        public int OldCount { get; private set; }
        public int NewCount { get; private set; }
    }

    /// <summary>
    /// A script editor: text with a margin of breakpoints and current-statement markers. Lines
    /// count from 1.
    /// </summary>
    public interface ISyntaxEditorControl : IDisposable
    {
        /// <summary>
        /// The WinForms control to place in a window; the MouseLocation of ShowContextMenu is
        /// relative to it.
        /// </summary>
        Control Control { get; }
        string Text { get; set; }
        string CurrentLanguageId { get; }
        string Selection { get; }
        bool ReadOnly { get; set; }
        bool CanUndo { get; }
        bool CanRedo { get; }
        bool CanPaste { get; }
        int CurrentLineNumber { get; set; }
        IEnumerable<int> CurrentStatements { get; }

        string GetLineText(int line);
        Token[] GetTokens(int line);
        void SelectLine(int line);
        void SelectLine(int line, int startColumn, int endColumn);
        void CurrentStatement(int line, bool set);
        SyntaxEditorRegions GetRegion(Point location);

        void Breakpoint(int line, bool set);
        IBreakpoint GetBreakpoint(int line);
        IBreakpoint[] GetBreakpoints();
        void ToggleBreakpoint();

        void Undo();
        void Redo();
        void Cut();
        void Copy();
        void Paste();
        void Delete();
        void ShowFindReplaceForm();
        void ShowGoToLineForm();

        /// <summary>
        /// BreakpointChanging carries a settable Cancel, while BreakpointAdded and
        /// BreakpointRemoved pass the IBreakpoint directly.
        /// </summary>
        event EventHandler<ShowContextMenuEventArg> ShowContextMenu;
        event EventHandlerNC<IBreakpoint> BreakpointAdded;
        event EventHandlerNC<IBreakpoint> BreakpointRemoved;
        event EventHandler<BreakpointEventArgs> BreakpointChanging;
        event EventHandler<MouseHoverOverTokenEventArgs> MouseHoveringOverToken;
        event EventHandler<DocumentLineCountChangedArgs> LineCountChanged;
    }
}
