using System;
using System.ComponentModel;
using System.Windows.Forms;

using Home.Core;
using Home.RepertoireEditor;

namespace Home.RepertoireEditor
{
    public partial class ResourceControl : UserControl
    {
        private ListViewItem m_resource;

        public ResourceControl( ListViewItem resource)
        {
            this.InitializeComponent();

            Home.Core.FileUtils.Primer.Initialise();

            // Initialize
            if (resource != null)
            {
                m_resource = resource;
                NameTextBox.Text = m_resource.Text;
                // Each item carries the resource name in Text and the file path, relative to the
                // build folder, in Tag.
                FileTextBox.Text = m_resource.Tag as String;

                // renaming refactored into resource manager..
                this.NameTextBox.Validating += new CancelEventHandler(NameTextBox_Validating);
                this.NameTextBox.KeyPress += new KeyPressEventHandler(NameTextBox_KeyPress);
            }
        }

        // Respond to user entry in name text field
        private void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits the rename right away rather than waiting for focus to leave.
            if (e.KeyChar == '\r') // "Return" key pressed
            {
                // If no name was entered, reset this to the original name
                if (String.IsNullOrEmpty(NameTextBox.Text))
                {
                    NameTextBox.Text = m_resource.Text;
                }

                // Ignore if the name hasn't changed
                if (m_resource.Text == NameTextBox.Text)
                {
                    return;
                }

                // Update the resource data.
                if (!RepertoireManager.Instance.RenameAnimResource(m_resource.Text, NameTextBox.Text))
                {
                    MessageBox.Show("This name is already in use by another resource");
                }
                else // Name was ok
                {
                    // Update the control
                    m_resource.Text = NameTextBox.Text;

                    // Remove the enter key as that could trigger the next event (validating)
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs when focus leaves the box, so an edit committed without pressing Enter is still
        /// applied. e.Cancel is never set.
        /// </summary>
        private void NameTextBox_Validating(object sender, CancelEventArgs e)
        {
            // If no name was entered, reset this to the original name
            if (String.IsNullOrEmpty(NameTextBox.Text))
            {
                NameTextBox.Text = m_resource.Text;
            }

            // Ignore if the name hasn't changed
            if (m_resource.Text == NameTextBox.Text)
            {
                return;
            }

            // Update the resource data. (RepertoireManager returns false if the name already exists in this manager)
            if (!RepertoireManager.Instance.RenameAnimResource(m_resource.Text, NameTextBox.Text))
            {
                MessageBox.Show("A resource with this name already exists. Please choose a different name.", "Resource already exists", MessageBoxButtons.OK);
            }
            else // Name was ok
            {
                m_resource.Text = NameTextBox.Text;
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Animation Files (*.ani)|*.ani";
            openFileDialog.InitialDirectory = RepertoireManager.Instance.HDKBuildDir;

            bool bAccepted = false;

            // The dialog reopens until a file under the build folder is chosen or the user
            // cancels.
            while (!bAccepted)
            {
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Check that a file has been correctly chosen
                    if (RepertoireManager.Instance.IsValidResourcePath(openFileDialog.FileName))
                    {
                        bAccepted = true;
                        // The path is stored relative to the build folder, which matches the form
                        // SelectObject uses.
                        FileTextBox.Text = PathUtils.GetRelativeDifference(RepertoireManager.Instance.HDKBuildDir, openFileDialog.FileName);
                        RepertoireManager.Instance.SetResourceFile(m_resource.Text, FileTextBox.Text);
                        m_resource.Tag = FileTextBox.Text; // Propagate change to ListView item
                    }
                    else
                    {
                        MessageBox.Show( "The resource file must be located under the Build folder.");
                    }
                }
                else // Cancel was pressed or the dialogue was closed
                {
                    return;
                }
            }
        }		
	}
}
