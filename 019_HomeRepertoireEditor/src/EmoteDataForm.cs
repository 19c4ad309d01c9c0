/*
 * A dialog that collects a name, a target repertoire and an XML file path for a set of emotes,
 * either to load, where the file must exist, or to save, where the file may be created. Callers
 * read EmoteDataName, TargetRepertoire and EmotesFile after an OK close. Until OkButton_Click
 * passes every check, these hold the constructor defaults. The OK handler checks the name through
 * RepertoireManager and confirms before replacing a repertoire's existing emote set. It then
 * checks the file and creates it if needed, trying again when the user agrees to create a missing
 * directory. The browse button fills the path from an open or save dialog, depending on the mode.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Home.Anim.Emotes;
using Home.Core;

namespace Home.RepertoireEditor
{
    /// <summary>
    /// Form for creating/editing EmoteData.
    /// </summary>
	public partial class EmoteDataForm : Form
	{
		/// <summary>
		/// These values are committed on OK. Until then they hold the defaults, which are compared
		/// with the edited text to tell a changed name or path from an unchanged one.
		/// </summary>
		string m_emoteDataName;
		string m_emotesFile;
		RepertoireResource m_targetRepertoire;
        bool m_load; // whether we're loading, as opposed to saving
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="load">If true, we're loading, otherwise saving.</param>
		public EmoteDataForm(bool load)
		{
            m_emoteDataName = "";
            m_emotesFile = "";
            m_targetRepertoire = null;
            m_load = load;
			InitializeComponent();
            // Empty defaults mean no name is exempt from the in-use check and no repertoire is
            // preselected.
            InitRepertoireComboBox();
		}

        /// <summary>
        /// Constructor 2 : Create with defaults
        /// </summary>
        /// <param name="emo">The default Emote resource to create the form with.</param>
        public EmoteDataForm(EmoteResource emo)
        {
            m_emoteDataName = emo.Name;
            m_emotesFile = emo.File;
            m_targetRepertoire = emo.TargetRepertoire;
            // Editing an existing resource is always a save.
            m_load = false;
            InitializeComponent();

            // The boxes start from the resource's values, so pressing OK without changes passes
            // the name and path in-use checks, because both equal the stored defaults.
            EmoteDataNameTextBox.Text = emo.Name;
            EmotesFileTextBox.Text = emo.File;
            InitRepertoireComboBox();
        }

        /// <summary>
        /// The entered EmoteDataName.
        /// </summary>
        public string EmoteDataName
        {
            get { return this.m_emoteDataName; }
        }

        /// <summary>
        /// The entered TargetRepertoire
        /// </summary>
        public RepertoireResource TargetRepertoire
        {
            get { return this.m_targetRepertoire; }
        }

        /// <summary>
        /// The entered EmotesFile
        /// </summary>
        public string EmotesFile
        {
            get { return this.m_emotesFile; }
        }

        // Init targe repertoire combobox
        private void InitRepertoireComboBox()
        {
            // Lists every repertoire by name and preselects the one matching the current target;
            // items are plain strings and are resolved back through GetNamedRepertoireResource.
            foreach (RepertoireResource mrr in RepertoireManager.Instance.Repertoires)
            {
                this.TargetRepertoireComboBox.Items.Add(mrr.Name);
                if (m_targetRepertoire != null && m_targetRepertoire.Name == mrr.Name)
                {
                    this.TargetRepertoireComboBox.SelectedItem = mrr.Name;
                }
            }
        }

        // Validate inputs
        private void OkButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.EmoteDataNameTextBox.Text))
            {
                MessageBox.Show("Please enter a name for this set of Emotes");
                return;
            }
            // The in-use check is skipped for an unchanged name, so a resource can be saved again
            // under its own name.
            if (this.EmoteDataNameTextBox.Text != m_emoteDataName)
            {
                if (RepertoireManager.Instance.DoesNamedResourceExist(this.EmoteDataNameTextBox.Text))
                {
                    MessageBox.Show("This name is already in use by another resource");
                    return;
                }
            }

            if (this.TargetRepertoireComboBox.SelectedItem == null)
            {
                MessageBox.Show("Please select a target Repertoire.");
                return;
            }
            // A name that resolves to null skips the emote-set checks below.
            RepertoireResource mre = RepertoireManager.Instance.GetNamedRepertoireResource(this.TargetRepertoireComboBox.SelectedItem as string);

            if (mre != null)
            {
                // A repertoire with no emote set is taken directly. One whose set has the name
                // being edited is kept without asking. Any other set prompts before it is
                // replaced.
                if (mre.EmoteData == null)
                {
                    m_targetRepertoire = mre;
                }
                else if (mre.EmoteData.Name != m_emoteDataName)
                {
                    if (DialogResult.No == MessageBox.Show("Warning - this will replace the set of emotes currently assigned to this Repertoire. Continue?",
                                 "Warning", MessageBoxButtons.YesNo))
                    {
                        // Declining restores the previous selection, or clears it when there was
                        // none, and leaves the dialog open.
                        if (m_targetRepertoire != null)
                        {
                            this.TargetRepertoireComboBox.SelectedItem = m_targetRepertoire.Name;
                        }
                        else
                        {
                            this.TargetRepertoireComboBox.SelectedItem = null;
                        }
                        return;
                    }
                    else
                    {
                        m_targetRepertoire = mre;
                    }
                }
            }

            // The loop ends only once every file check passes. Each failure returns, and the only
            // way back to the top is a DirectoryNotFoundException after the user agrees to create
            // the directory, so the checks run again against the new folder.
            bool abnormalTry = false; // if true, skip final file exists checks etc (already done)

            while (!abnormalTry)
                try
                {
                    string path = this.EmotesFileTextBox.Text;
                    if (string.IsNullOrEmpty(path))
                    {
                        MessageBox.Show("Please choose a file to save the emotes to");
                        return;
                    }
                    if (!Path.IsPathRooted(this.EmotesFileTextBox.Text))
                    {
                        // A relative path is joined to the HDK build directory, simplified, and
                        // written back into the box, so the user sees the resolved path.
                        path = PathUtils.SimplifyPath(Path.Combine(EmoteManager.Instance.HDKBuildDir, path));
                        this.EmotesFileTextBox.Text = path;
                    }
                    // From here the box holds the resolved path, so path and box text agree for
                    // the remaining checks.
                    if (RepertoireManager.Instance.IsValidResourcePath(this.EmotesFileTextBox.Text) == false)
                    {
                        MessageBox.Show(@"The file must be under the HDK build folder");
                        return;
                    }
                    if (RepertoireManager.Instance.PathContainsInvalidCharacters(path))
                    {
                        MessageBox.Show(@"The path or filename contains invalid characters. Only alphanumeric characters, hyphen and underscore are allowed.");
                        return;
                    }
                    if (Path.GetExtension(this.EmotesFileTextBox.Text).ToLower() != ".xml")
                    {
                        MessageBox.Show(@"The filename must have an xml extension");
                        return;
                    }
                    if (m_load && !File.Exists(this.EmotesFileTextBox.Text))
                    {
                        MessageBox.Show(@"The specified file does not exist");
                        return;
                    }
                    // The in-use checks apply only when the path differs from the stored file, so
                    // a resource may keep its own file.
                    if (!RepertoireManager.Instance.PathsAreIdentical(path, m_emotesFile))
                    {
                        if (EmoteManager.Instance.EmoteDataPathIsAlreadyInUse(path) ||
                            RepertoireManager.Instance.RepertoirePathIsAlreadyInUse(path))
                        {
                            MessageBox.Show(@"The selected file is already assigned to another Repertoire/Emote resource. Please select another.");
                            return;
                        }
                    }
                    // Overwrite is asked only when saving to an existing file other than the
                    // current one; the save dialog's own prompt is turned off, so this is the only
                    // confirmation.
                    if (!m_load && // if saving
                        File.Exists(this.EmotesFileTextBox.Text) &&
                        !RepertoireManager.Instance.PathsAreIdentical(path, m_emotesFile)) // allow if same as before, eg over-writing
                    {
                        if (MessageBox.Show("The file already exists. Overwrite?", "Existing file", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            return;
                        }
                    }

                    // A missing file is created empty and closed at once, which is where the path,
                    // permission and directory exceptions below come from. An existing file is
                    // only checked for the read-only flag.
                    if (!File.Exists(this.EmotesFileTextBox.Text))
                    {
                        FileStream test = File.Create(this.EmotesFileTextBox.Text);
                        test.Close();
                    }
                    else
                    {
                        FileInfo file = new FileInfo(this.EmotesFileTextBox.Text);
                        if (file.IsReadOnly)
                        {
                            MessageBox.Show(@"The file is read-only. Please change permissions or select another file.");
                            return;
                        }
                    }

                    abnormalTry = true; // to leave the while loop
                }
                catch (ArgumentException)
                {
                    MessageBox.Show("The path or filename contains invalid characters");
                    return;
                }
                catch (UnauthorizedAccessException)
                {
                    MessageBox.Show("The file cannot be created. Check write permissions.");
                    return;
                }
                catch (PathTooLongException)
                {
                    MessageBox.Show("The filename you entered is too long");
                    return;
                }
                catch (DirectoryNotFoundException)
                {

                    // On OK the directory is created and the loop runs again to recheck and create
                    // the file. If creation fails, the error is shown, and the next pass raises
                    // the same exception and prompts again.
                    if (DialogResult.OK == MessageBox.Show("The directory does not exist. Create?",
                                                            "Create Directory", MessageBoxButtons.OKCancel))
                    {
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(this.EmotesFileTextBox.Text));
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Directory could not be created: " + ex.Message, "",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }


            // Values are committed only here, after every check has passed. The repertoire is
            // looked up again from the combo box, so it is set even when the existing set was kept
            // without a prompt.
            this.m_emoteDataName = this.EmoteDataNameTextBox.Text;
            this.m_emotesFile = this.EmotesFileTextBox.Text;
            this.m_targetRepertoire = RepertoireManager.Instance.GetNamedRepertoireResource(this.TargetRepertoireComboBox.SelectedItem as string);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        // Cancel
        private void AbortButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves the exposed values as the constructor set them.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        // Browse - select a file to load from or save to
        private void EmotesFileButton_Click(object sender, EventArgs e)
        {
            string fileName = "";
            // Load mode uses an open dialog and save mode a save dialog; both are filtered to XML
            // and start in the HDK build directory.
            if (m_load)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "XML Files|*.xml";
                ofd.Title = "Select a file to load the Emote data from";
                ofd.InitialDirectory = EmoteManager.Instance.HDKBuildDir;
                if (DialogResult.OK != ofd.ShowDialog())
                {
                    return;
                }
                fileName = ofd.FileName;
            }
            else
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "XML Files|*.xml";
                sfd.Title = "Select a file to save the Emote data to";
                // Overwrite prompting is left to OkButton_Click, which skips it when the file is
                // the resource's current one.
                sfd.OverwritePrompt = false;
                sfd.InitialDirectory = EmoteManager.Instance.HDKBuildDir;
                if (DialogResult.OK != sfd.ShowDialog())
                {
                    return;
                }
                fileName = sfd.FileName;
            }

            // Resets the box to the standard window colour before showing the picked path; the
            // path itself is checked only when OK is pressed.
            this.EmotesFileTextBox.BackColor = SystemColors.Window;

            this.EmotesFileTextBox.Text = fileName;
        }
    }
}
