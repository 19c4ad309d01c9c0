// Stand-in for the syntax editor of the Authoring Tools Framework (Sce.Atf.Controls.
// SyntaxEditorControl, outside code that no registry serves): a plain text box, without
// highlighting, behind the editor interface its callers use.
using System;
using System.Windows.Forms;

namespace Sce.Atf.Controls.SyntaxEditorControl
{
    /// <summary>The languages an editor can be set to</summary>
    public enum Languages
    {
        TXT,
        Lua,
        Python,
        XML,
    }

    /// <summary>A text editor for source code</summary>
    public interface ISyntaxEditorControl
    {
        /// <summary>Gets the control to show</summary>
        Control Control { get; }

        /// <summary>Gets or sets the whole text</summary>
        string Text { get; set; }

        /// <summary>Raised when the user changes the text</summary>
        event EventHandler EditorTextChanged;

        /// <summary>Sets the language of the text</summary>
        void SetLanguage(Languages language);
    }

    /// <summary>Makes text editors</summary>
    public static class TextEditorFactory
    {
        public static ISyntaxEditorControl CreateSyntaxHighlightingEditor()
        {
            return new PlainEditor();
        }

        private class PlainEditor : ISyntaxEditorControl
        {
            public PlainEditor()
            {
                m_textBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true, Font = new System.Drawing.Font(FontFamily, 9), Dock = DockStyle.Fill };
                // the text box sits in a panel, whose Text is free for the document's caption
                m_panel = new UserControl();
                m_panel.Controls.Add(m_textBox);
                m_textBox.TextChanged += (s, e) =>
                {
                    if (!m_setting && EditorTextChanged != null)
                        EditorTextChanged(this, EventArgs.Empty);
                };
            }

            public Control Control { get { return m_panel; } }

            public string Text
            {
                get { return m_textBox.Text; }
                set
                {
                    m_setting = true;
                    m_textBox.Text = value ?? string.Empty;
                    m_setting = false;
                }
            }

            public event EventHandler EditorTextChanged;

            public void SetLanguage(Languages language)
            {
                m_language = language;
            }

            private static System.Drawing.FontFamily FontFamily { get { return System.Drawing.FontFamily.GenericMonospace; } }

            private readonly TextBox m_textBox;
            private readonly UserControl m_panel;
            private Languages m_language;
            private bool m_setting;
        }
    }
}
