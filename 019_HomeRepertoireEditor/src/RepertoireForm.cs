/*
 * A modal dialog that collects a repertoire's name, target rig, label and XML file path, in one of
 * three modes: creating a new repertoire, loading one from an existing file, or editing an
 * existing RepertoireResource. The constructor chosen sets the starting values and the m_load
 * flag. That flag then steers the file picker, the tooltip and which file checks the OK handler
 * runs. OkButton_Click checks the entries against RepertoireManager and EmoteManager and may
 * create the target file or its folder. Only after every check passes does it copy the controls
 * into the m_ fields, which the read-only properties expose once the dialog returns OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Home.RepertoireEditor
{
    public class RepertoireForm : Form
    {
        /// <summary>
        /// These four properties return the constructor's values until OK passes validation, and
        /// the committed values after that, so callers should read them only when the dialog result
        /// is OK.
        /// </summary>
        public string RepertoireName
        {
            get { return m_repertoireName; }
        }

        public RepertoireResource.RigType TargetRig
        {
            get { return m_targetRig; }
        }

        public string RepertoireFile
        {
            get { return m_repertoireFile; }
        }

        public string RepertoireLabel
        {
            get { return m_repertoireLabel; }
        }

        /// <summary>
        /// Starts with empty fields and the Male rig. With load true the dialog picks an existing
        /// file and requires it to exist, and with load false it picks a file to write.
        /// </summary>
        public RepertoireForm(bool load)
        {
            InitializeComponent();

            m_repertoireName  = "";
            m_repertoireFile  = "";
            m_repertoireLabel = "";
            m_targetRig       = RepertoireResource.RigType.Male;
            // m_targetRig must already be assigned here because the combo box selection is taken
            // from it.
            InitTargetRigComboBox();

            m_load = load;
            if (load)
            {
                toolTip1.SetToolTip(RepertoireFileLabel,  "Select the xml file to load the repertoire data from");
            }
            else
            {
                toolTip1.SetToolTip(RepertoireFileLabel, "Select a xml file to write the repertoire data to");
            }
        }

        /// <summary>
        /// Edit mode copies the resource's values into the fields before the controls exist. The OK
        /// checks then treat this name and this file as the resource's own, so keeping them is not
        /// reported as a conflict.
        /// </summary>
        public RepertoireForm(RepertoireResource rep)
        {
            m_repertoireName    = rep.Name;
            m_repertoireFile    = rep.File;
            m_targetRig         = rep.TargetRig;
            m_repertoireLabel   = rep.Label;
            m_load              = false;

            // The text boxes only exist after InitializeComponent, so they are filled after it
            // runs.
            InitializeComponent();
            InitTargetRigComboBox();

            RepertoireNameTextBox.Text  = rep.Name;
            RepertoireFileTextBox.Text  = rep.File;
            RepertoireLabelTextBox.Text = rep.Label;

            // Replaces the designer's placeholder tooltip. Edit mode always writes, so it shares
            // the save-mode text.
            toolTip1.SetToolTip(RepertoireFileLabel, "Select a xml file to write the repertoire data to");
        }

        /// <summary>
        /// Selects the combo item that matches m_targetRig, using the EnumSet stored in the combo
        /// box's Tag.
        /// </summary>
        private void InitTargetRigComboBox()
        {
            PopulateTargetRigComboBox();
            EnumSet<RepertoireResource.RigType> rigSet = TargetRigComboBox.Tag as EnumSet<RepertoireResource.RigType>;
            TargetRigComboBox.SelectedItem = rigSet.GetItem(m_targetRig);
        }

        /// <summary>
        /// Builds the rig choices. Fallback is offered only under the TrainWreck profile, so the
        /// combo box has two or three entries. The set is kept in Tag so that InitTargetRigComboBox
        /// can map a rig value back to its item.
        /// </summary>
        private void PopulateTargetRigComboBox()
        {
            EnumSet<RepertoireResource.RigType> valSet = new EnumSet<RepertoireResource.RigType>();
            valSet.AddItem(RepertoireResource.RigType.Male,   "Male Rig");
            valSet.AddItem(RepertoireResource.RigType.Female, "Female Rig");
            if (Core.Config.Instance.Profile == Core.Config.ProfileType.TrainWreck)
            {
                valSet.AddItem(RepertoireResource.RigType.Fallback, "Fallback Rig");  
            }
            TargetRigComboBox.Tag = valSet;
            // Clearing first means a repeated call does not duplicate the entries.
            TargetRigComboBox.Items.Clear();
            foreach (EnumItem<RepertoireResource.RigType> item in valSet.Items)
            {
                TargetRigComboBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Validates the form in a fixed order, and each failure shows a message and returns with
        /// the dialog still open. Only a missing folder that the user agrees to create makes the
        /// loop run again, repeating every check with the folder in place.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            //
            // Verify the name 
            //
            if (String.IsNullOrEmpty(RepertoireNameTextBox.Text))
            {
                MessageBox.Show("Please enter a name for this repertoire");
                return;
            }

            // Comparing with m_repertoireName lets an edited resource keep its own name. Editing
            // "Idle" and leaving it as "Idle" skips the lookup, while renaming it to a name that
            // is already taken fails.
            if (RepertoireNameTextBox.Text != m_repertoireName && RepertoireManager.Instance.DoesNamedResourceExist(RepertoireNameTextBox.Text))
            {
                MessageBox.Show("This name is already in use by another resource");
                return;
            }

            //
            // Verify the path
            //
            bool done = false;
            while (!done)
            {
                string path = RepertoireFileTextBox.Text;
                try
                {
                    if (String.IsNullOrEmpty(path))
                    {
                        MessageBox.Show("Please choose a file to save the repertoire to");
                        return;
                    }

                    // Prepend relative paths (often) that do not refer to a specific drive, with the HDK Build Directory
                    if (!Path.IsPathRooted(RepertoireFileTextBox.Text))
                    {
                        // For example, a relative entry such as reps\a.xml becomes an absolute
                        // path under HDKBuildDir. Writing it back to the text box means the later
                        // checks, and the stored m_repertoireFile, all see the same absolute path.
                        path = Core.PathUtils.SimplifyPath(Path.Combine(RepertoireManager.Instance.HDKBuildDir, path));
                        RepertoireFileTextBox.Text = path;
                    }

                    // Verify that we must have a valid resource path (under the hdk build dir and no invalid characters)
                    if (!RepertoireManager.Instance.IsValidResourcePath(RepertoireFileTextBox.Text))
                    {
                        MessageBox.Show("The file must be under the HDK build folder");
                        return;
                    }

                    if (RepertoireManager.Instance.PathContainsInvalidCharacters(path))
                    {
                        MessageBox.Show("The path or filename contains invalid characters. Only alphanumeric characters, hyphen and underscore are allowed.");
                        return;
                    }

                    // ToLower makes the check case-insensitive, so A.XML is accepted.
                    if (Path.GetExtension(RepertoireFileTextBox.Text).ToLower() != ".xml")
                    {
                        MessageBox.Show("The filename must have an xml extension");
                        return;
                    }

                    // Only load mode needs the file to be there already, and save mode may name a
                    // new file.
                    if (m_load)
                    {
                        if (!File.Exists(RepertoireFileTextBox.Text))
                        {
                            MessageBox.Show("The specified file does not exist");
                            return;
                        }
                    }

                    // Check to see if this resource will conflict with an existing resource. 
                    // Its ok if the resource that we are editing is the same as the existing resource.
                    // Thus, this test will fail when editing a resource, since its always in use.
                    if (!RepertoireManager.Instance.PathsAreIdentical(path,m_repertoireFile))
                    {
                        if (RepertoireManager.Instance.RepertoirePathIsAlreadyInUse(path) ||
                            EmoteManager.Instance.EmoteDataPathIsAlreadyInUse(path))
                        {
                            MessageBox.Show("The selected file is already assigned to another Repertoire/Emote resource. Please select another.");
                            return;
                        }
                    }

                    // The user says the file DOES exist. Its not going to be an overwrite if we are editing
                    // the file itself
                    if (!m_load && File.Exists(RepertoireFileTextBox.Text) && !RepertoireManager.Instance.PathsAreIdentical(path, m_repertoireFile))
                    {
                        if (MessageBox.Show("The file already exists. Overwrite?", 
                                             "Existing file", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            return;
                        }
                    }

                    //
                    // Ok, the user wants to overwrite. Let's at least prove that the path is not read-only
                    //
                    if (!File.Exists(RepertoireFileTextBox.Text))
                    {
                        // Creating and closing an empty file is a write test. An
                        // UnauthorizedAccessException or DirectoryNotFoundException from it is
                        // caught below, and the empty file stays on disk once this succeeds.
                        FileStream fstream = File.Create(RepertoireFileTextBox.Text);
                        fstream.Close();
                    }
                    else
                    {
                        FileInfo fiStream = new FileInfo(RepertoireFileTextBox.Text);
                        // An existing file is not opened. Only its read-only attribute is checked.
                        if (fiStream.IsReadOnly)
                        {
                            MessageBox.Show("The file is read-only. Please change permissions or select another file.");
                            return;
                        }
                    }

                    done = true;
                }

                catch(ArgumentException)
                {
                    MessageBox.Show("The path or filename contains invalid characters");
                    return;
                }

                catch(UnauthorizedAccessException)
                {
                    MessageBox.Show("The file cannot be created. Check write permissions.");
                    return;
                }

                catch (PathTooLongException)
                {
                    MessageBox.Show("The filename you entered is too long");
                    return;
                }

                catch(DirectoryNotFoundException)
                {
                    // File.Create throws this when the folder is missing. OK creates the folder
                    // and the loop repeats, and Cancel leaves the dialog open.
                    if (DialogResult.OK == MessageBox.Show("The directory does not exist. Create?", "Create Directory", MessageBoxButtons.OKCancel))
                    {
                        // create the directory and the file
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(RepertoireFileTextBox.Text));
                            // fall through and try again
                        }
                        catch (Exception exc)
                        {
                            // If the folder cannot be created, the loop still repeats and the same
                            // prompt can appear again.
                            MessageBox.Show("Directory could not be created: " + exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                catch(System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            
            // all good
            m_repertoireName  = RepertoireNameTextBox.Text;
            m_repertoireFile  = RepertoireFileTextBox.Text;
            // DropDownList style means SelectedItem is one of the EnumItem entries or null. It is
            // null when the current rig is not offered under this profile, and the rig is then kept.
            m_targetRig       = TargetRigComboBox.SelectedItem != null ? (TargetRigComboBox.SelectedItem as EnumItem<RepertoireResource.RigType>).EnumValue : m_targetRig;
            m_repertoireLabel = RepertoireLabelTextBox.Text;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Fills the file text box from a file dialog that opens in HDKBuildDir, using an open
        /// dialog in load mode and a save dialog otherwise. The chosen path is not checked here,
        /// because OkButton_Click validates it. If the user cancels the file dialog, the text box
        /// keeps its value.
        /// </summary>
        private void RepertoireFileButton_Click(object sender, System.EventArgs e)
        {
            string path = "";
            if (m_load)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter           = "XML Files|*.xml";
                dlg.Title            = "Select a file to load the Repertoire from";
                dlg.InitialDirectory = RepertoireManager.Instance.HDKBuildDir;
                
                if (DialogResult.OK != dlg.ShowDialog())
                {
                    return;
                }
                path = dlg.FileName;
            }
            else
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter           = "XML Files|*.xml";
                dlg.Title            = "Select a file to save the Repertoire to";
                dlg.OverwritePrompt  = false; // make sure we control this or else the user could choose a prefix which exists!
                dlg.InitialDirectory = RepertoireManager.Instance.HDKBuildDir;
                
                if (DialogResult.OK != dlg.ShowDialog())
                {
                    return;
                }
                path = dlg.FileName;
            }

            RepertoireFileTextBox.BackColor = SystemColors.Window;
            RepertoireFileTextBox.Text = path;
        }

        /// <summary>
        /// KeyPress fires before the typed character reaches Text. So this restores the normal
        /// background only when the key is the first one typed into an empty box.
        /// </summary>
        private void RepertoireNameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (String.IsNullOrEmpty(RepertoireNameTextBox.Text))
            {
                RepertoireNameTextBox.BackColor = SystemColors.Window;
            }
        }

        private void RepertoireFileTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (String.IsNullOrEmpty(RepertoireFileTextBox.Text))
            {
                RepertoireFileTextBox.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Closes with DialogResult.Cancel and leaves the m_ fields as the constructor set them.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }


        private System.ComponentModel.IContainer components;
        /// <summary>
        /// These m_ fields hold the committed values that the public properties return.
        /// </summary>
        private string              m_repertoireName;
        private RepertoireResource.RigType m_targetRig;
        private string              m_repertoireFile;
        private string              m_repertoireLabel;
        /// <summary>
        /// The m_load flag is true only in load mode. It selects the open dialog and the existence
        /// check, and it skips the overwrite prompt.
        /// </summary>
        private bool                m_load;

        private Label               RepertoireNameLabel;
        private TextBox             RepertoireNameTextBox;
        private Button              OkButton;
        private Label               TargetRigLabel;
        private ComboBox            TargetRigComboBox;
        private Label               RepertoireFileLabel;
        private TextBox             RepertoireFileTextBox;
        private Button              RepertoireFileButton;
        private Label               RepertoireLabelLabel;
        private TextBox             RepertoireLabelTextBox;
        private ToolTip             toolTip1;
        private Button AbortButton;

        /// <summary>
        /// Disposes the designer container, which owns toolTip1, and then the form's own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null) 
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates and lays out the controls and wires their events. It must run before anything
        /// touches a control. The name box is limited to 32 characters, and the file label's
        /// tooltip here is a placeholder that both constructors replace.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.RepertoireNameLabel = new System.Windows.Forms.Label();
            this.RepertoireNameTextBox = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.TargetRigLabel = new System.Windows.Forms.Label();
            this.TargetRigComboBox = new System.Windows.Forms.ComboBox();
            this.RepertoireFileLabel = new System.Windows.Forms.Label();
            this.RepertoireFileTextBox = new System.Windows.Forms.TextBox();
            this.RepertoireFileButton = new System.Windows.Forms.Button();
            this.RepertoireLabelLabel = new System.Windows.Forms.Label();
            this.RepertoireLabelTextBox = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.AbortButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // RepertoireNameLabel
            // 
            this.RepertoireNameLabel.AutoSize = true;
            this.RepertoireNameLabel.Location = new System.Drawing.Point(12, 19);
            this.RepertoireNameLabel.Name = "RepertoireNameLabel";
            this.RepertoireNameLabel.Size = new System.Drawing.Size(105, 13);
            this.RepertoireNameLabel.TabIndex = 0;
            this.RepertoireNameLabel.Text = "Name (max. 32 char)";
            this.toolTip1.SetToolTip(this.RepertoireNameLabel, "Enter a name for this Repertoire");
            // 
            // RepertoireNameTextBox
            // 
            this.RepertoireNameTextBox.Location = new System.Drawing.Point(12, 35);
            this.RepertoireNameTextBox.MaxLength = 32;
            this.RepertoireNameTextBox.Name = "RepertoireNameTextBox";
            this.RepertoireNameTextBox.Size = new System.Drawing.Size(206, 20);
            this.RepertoireNameTextBox.TabIndex = 1;
            this.RepertoireNameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RepertoireNameTextBox_KeyPress);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(12, 259);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(117, 22);
            this.OkButton.TabIndex = 9;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // TargetRigLabel
            // 
            this.TargetRigLabel.AutoSize = true;
            this.TargetRigLabel.Location = new System.Drawing.Point(12, 74);
            this.TargetRigLabel.Name = "TargetRigLabel";
            this.TargetRigLabel.Size = new System.Drawing.Size(57, 13);
            this.TargetRigLabel.TabIndex = 2;
            this.TargetRigLabel.Text = "Target Rig";
            this.toolTip1.SetToolTip(this.TargetRigLabel, "Select the character rig targeted by this Repertoire");
            // 
            // TargetRigComboBox
            // 
            this.TargetRigComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TargetRigComboBox.FormattingEnabled = true;
            this.TargetRigComboBox.Location = new System.Drawing.Point(12, 91);
            this.TargetRigComboBox.Name = "TargetRigComboBox";
            this.TargetRigComboBox.Size = new System.Drawing.Size(129, 21);
            this.TargetRigComboBox.TabIndex = 3;
            // 
            // RepertoireFileLabel
            // 
            this.RepertoireFileLabel.AutoSize = true;
            this.RepertoireFileLabel.Location = new System.Drawing.Point(12, 189);
            this.RepertoireFileLabel.Name = "RepertoireFileLabel";
            this.RepertoireFileLabel.Size = new System.Drawing.Size(23, 13);
            this.RepertoireFileLabel.TabIndex = 6;
            this.RepertoireFileLabel.Text = "File";
            this.toolTip1.SetToolTip(this.RepertoireFileLabel, "Placeholder Tooltip");
            // 
            // RepertoireFileTextBox
            // 
            this.RepertoireFileTextBox.Location = new System.Drawing.Point(12, 206);
            this.RepertoireFileTextBox.Name = "RepertoireFileTextBox";
            this.RepertoireFileTextBox.Size = new System.Drawing.Size(203, 20);
            this.RepertoireFileTextBox.TabIndex = 7;
            this.RepertoireFileTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RepertoireFileTextBox_KeyPress);
            // 
            // RepertoireFileButton
            // 
            this.RepertoireFileButton.Location = new System.Drawing.Point(221, 205);
            this.RepertoireFileButton.Name = "RepertoireFileButton";
            this.RepertoireFileButton.Size = new System.Drawing.Size(30, 23);
            this.RepertoireFileButton.TabIndex = 8;
            this.RepertoireFileButton.Text = "...";
            this.RepertoireFileButton.UseVisualStyleBackColor = true;
            this.RepertoireFileButton.Click += new System.EventHandler(this.RepertoireFileButton_Click);
            // 
            // RepertoireLabelLabel
            // 
            this.RepertoireLabelLabel.AutoSize = true;
            this.RepertoireLabelLabel.Location = new System.Drawing.Point(12, 129);
            this.RepertoireLabelLabel.Name = "RepertoireLabelLabel";
            this.RepertoireLabelLabel.Size = new System.Drawing.Size(33, 13);
            this.RepertoireLabelLabel.TabIndex = 4;
            this.RepertoireLabelLabel.Text = "Label";
            this.toolTip1.SetToolTip(this.RepertoireLabelLabel, "Enter a label for this Repertoire (optional). ");
            // 
            // RepertoireLabelTextBox
            // 
            this.RepertoireLabelTextBox.Location = new System.Drawing.Point(12, 146);
            this.RepertoireLabelTextBox.Name = "RepertoireLabelTextBox";
            this.RepertoireLabelTextBox.Size = new System.Drawing.Size(203, 20);
            this.RepertoireLabelTextBox.TabIndex = 5;
            // 
            // AbortButton
            // 
            this.AbortButton.Location = new System.Drawing.Point(134, 259);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(117, 22);
            this.AbortButton.TabIndex = 10;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // RepertoireForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(263, 293);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.RepertoireLabelTextBox);
            this.Controls.Add(this.RepertoireLabelLabel);
            this.Controls.Add(this.RepertoireFileButton);
            this.Controls.Add(this.RepertoireFileTextBox);
            this.Controls.Add(this.RepertoireFileLabel);
            this.Controls.Add(this.TargetRigComboBox);
            this.Controls.Add(this.TargetRigLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.RepertoireNameTextBox);
            this.Controls.Add(this.RepertoireNameLabel);
            this.Name = "RepertoireForm";
            this.Text = "RepertoireForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
