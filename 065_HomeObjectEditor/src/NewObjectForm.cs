/*
 * A modal dialog that asks for one name and offers OK and Cancel. Its protected constructor lets a
 * derived dialog reuse the layout under another title phrase.
 */
using System.Windows.Forms;

namespace Home.ObjectEditor
{
    /// <summary>Asks for the name of a new object; NameValue is empty when cancelled.</summary>
    public class NewObjectForm : Form
    {
        /// <summary>
        /// Protected so a derived dialog can read or prefill the box.
        /// </summary>
        protected readonly TextBox m_name = new TextBox { Left = 12, Top = 32, Width = 260 };

        public NewObjectForm() : this("NewObject")
        {
        }

        protected NewObjectForm(string titlePhrase)
        {
            Text = ApplicationLocalisation.Instance.GetPhrase(titlePhrase);
            ClientSize = new System.Drawing.Size(284, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Left = 12, Top = 10, Width = 260, Text = ApplicationLocalisation.Instance.GetPhrase("ObjectName") });
            Controls.Add(m_name);
            Button ok = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("OK"), DialogResult = DialogResult.OK, Left = 116, Top = 64 };
            Button cancel = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("Cancel"), DialogResult = DialogResult.Cancel, Left = 197, Top = 64 };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string NameValue
        {
            // The text is trimmed only on OK. Any other result, including closing the window,
            // gives an empty string, and so does whitespace-only input. Callers can therefore test
            // for empty instead of checking DialogResult.
            get { return DialogResult == DialogResult.OK ? m_name.Text.Trim() : ""; }
        }
    }
}
