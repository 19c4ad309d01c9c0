/*
 * Modal dialog that asks for an absolute URI and returns it through UriText after an OK result.
 * Validation keeps focus in the text box while the text is not a well-formed absolute URI. The
 * Cancel button skips validation, so the dialog can still be closed.
 */
using System;
using System.Windows.Forms;

namespace SceneEditor.Sound
{
    public partial class AddUri : Form
    {
        public AddUri()
        {
            InitializeComponent();
        }

        public string UriText
        {
            get
            {
                return AddUriTextBox.Text;
            }
        }

        private void AddUriTextBox_TextChanged(object sender, EventArgs e)
        {
            
        }

        private void AddUriTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Uri.IsWellFormedUriString(AddUriTextBox.Text, UriKind.Absolute) != true)
            {
                // Setting Cancel keeps focus in the box, and the error provider shows the message
                // beside it. An empty message clears the message again.
                e.Cancel = true;
                UriValidErrorProvider.SetError(AddUriTextBox, "Not a valid Uri");
            }
            else
            {
                UriValidErrorProvider.SetError(AddUriTextBox, "");
            }
        }

        private void AbortButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
