/*
 * A modal editor that splits a delimited string into lines and shows them in a multiline text box.
 * On OK it joins the non-blank lines back together with the same delimiter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Home.ObjectEditor.PropertyEditing
{
    /// <summary>
    /// Edits a string that holds a list (items joined by a delimiter) one item a line.
    /// </summary>
    internal class ListTypeEditor : UITypeEditor
    {
        private readonly string m_delimiter;

        public ListTypeEditor(string delimiter)
        {
            m_delimiter = delimiter;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A null or non-string value counts as empty. Empty entries are dropped, so "a;;b"
            // with ";" becomes the lines a and b.
            string[] items = (value as string ?? "").Split(new string[] { m_delimiter }, StringSplitOptions.RemoveEmptyEntries);
            // The window takes the property's display name as its title when the grid supplies a
            // context.
            using (Form form = new Form { Text = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : "", Width = 300, Height = 300, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox text = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Lines = items };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    // Closing without OK returns the original value untouched.
                    return value;
                }
                // Blank and whitespace-only lines are dropped, but kept lines are not trimmed: the
                // lines "a", "  ", " b" with ";" give "a; b".
                return string.Join(m_delimiter, Array.FindAll(text.Lines, line => line.Trim().Length > 0));
            }
        }
    }
}
