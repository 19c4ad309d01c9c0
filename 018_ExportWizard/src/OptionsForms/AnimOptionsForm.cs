/*
 * Holds the animation export options for one export group and converts them to and from string
 * aliases. A preset string is a list of per-body-part entries "id,value,active" separated by ','
 * and ';'. Incoming presets are normalized, then `LoadPresetIntoGui` copies each entry into the
 * matching compression control, and `GetPresetFromGui` builds the string back from the controls.
 * Choosing an entry in the filter preset combo box shows or hides compression controls and fills
 * the filter root, prune and ignore fields. `GetAliases` and `SetAliases` exchange all of these
 * values with the host under the five key constants.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ExportWizard.OptionsForms;
using Home.Core;

namespace ExportWizard.OptionsForms
{
    public partial class AnimOptionsForm : Form, IGroupOptionsForm
    {
        /// <summary>
        /// Alias keys used by GetAliases and SetAliases; each key maps to one string value built
        /// from the GUI.
        /// </summary>
        public const string ACP = "$ANIM_COMP_PRESET";
        public const string SETROOT = "$ANIM_SETROOT";
        public const string IGNORE = "$ANIM_IGNORE";
        public const string PRUNE = "$ANIM_PRUNE";
        public const string PRESET = "$ANIM_PRESET";

        #region Constructor

        /// <summary>
        /// The steps run in this order: the controls must exist before the settings are loaded into
        /// them. Events are hooked last, so the initial SelectedIndex assignment and preset load do
        /// not run the change handlers.
        /// </summary>
        public AnimOptionsForm(string arg)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //Primer
            Home.Core.FileUtils.Primer.Initialise();

            // Runs before InitializeEvents, so setting the preset combo to index 0 here does not
            // call animExportPresetComboBox_SelectedValueChanged.
            InitializeFilterSetting();
            InitializeCompressionSetting(arg);
            InitializeEvents();   
        }
                
        #endregion


        #region Private Functions

        private void InitializeFilterSetting()
        {
            animFilterIgnoreList.Items.Clear();
            // Index 0 is the first preset entry. SetAnimationOptionsEnable treats this entry as
            // "filter options disabled", which matches the next call.
            animFilterPresetComboBox.SelectedIndex = 0;
            //default is off
            SetFilterOptionsEnable(false);
            // In this profile the sixth preset entry (index 5), the only one that enables the
            // filter options, is removed. The root, ignore and prune fields are hidden, so only
            // presets 0 to 4 can be chosen.
            if (Config.Instance.Profile == Config.ProfileType.Testing_Release)
                {
                    animFilterPresetComboBox.Items.RemoveAt(5);
                    SetFilterOptionsVisible(false);
                }

        }
        /// <summary>
        /// The constructor argument is normalized before loading, so LoadPresetIntoGui receives a
        /// string that is expected to contain an entry for every control Id.
        /// </summary>
        private void InitializeCompressionSetting(string arg)
        {

            //get presets values, if exist
            string preset = Home.Dcc.Animation.CompressionPresetNormalizing.GetNormalizedPreset(arg);
            LoadPresetIntoGui(preset);
        }

        /// <summary>
        /// Each compression control raises UserFocus to swap the skeleton image and MouseLeave to
        /// restore the full image. Entering the picture box or the filter group box also restores
        /// the full image.
        /// </summary>
        private void InitializeEvents()
        {
            //set events for compresseion controls
            SetControlsEvent(headNeck_compressControl);
            SetControlsEvent(leftArm_compressControl);
            SetControlsEvent(leftHand_compressControl);
            SetControlsEvent(leftFingers_compressControl);
            SetControlsEvent(leftLeg_compressControl);
            SetControlsEvent(rightArm_compressControl);
            SetControlsEvent(rightHand_compressControl);
            SetControlsEvent(rightFingers_compressControl);
            SetControlsEvent(rightLeg_compressControl);
            SetControlsEvent(hips_compressControl);
            SetControlsEvent(spine_compressControl);
            SetControlsEvent(pelvis_compressControl);

            //pic
            this.skeletonPictureBox.MouseEnter += new EventHandler(skeletonPictureBox_MouseEnter);
            this.animFilterGroupBox.MouseEnter += new EventHandler(animFilterGroupBox_MouseEnter);

            //combobox
            animFilterPresetComboBox.SelectedValueChanged += new EventHandler(animExportPresetComboBox_SelectedValueChanged);

 
        }
        #region Set Option GUI
        /// <summary>
        /// Returns all twelve compression controls. Loading, saving, tooltips and resets all go
        /// through this list, so a new body-part control must be added here to take part in
        /// presets.
        /// </summary>
        private List<AnimCompressionControl> GetCompressionControls()
        {
            return new List<AnimCompressionControl>(
                new AnimCompressionControl[] {
                    headNeck_compressControl,
                    leftArm_compressControl,
                    leftHand_compressControl,
                    leftFingers_compressControl,
                    leftLeg_compressControl,
                    rightArm_compressControl,
                    rightHand_compressControl,
                    rightFingers_compressControl,
                    rightLeg_compressControl,
                    hips_compressControl,
                    spine_compressControl,
                    pelvis_compressControl
                });


        }


        /// <summary>
        /// Controls hidden by preset 1 in SetAnimationOptionsEnable: every control except head and
        /// neck, which stays the only visible one.
        /// </summary>
        private List<AnimCompressionControl> GetEnableCompressionControls_Head()
        {
            return new List<AnimCompressionControl>(
                new AnimCompressionControl[] {
                    leftArm_compressControl,
                    leftHand_compressControl,
                    leftFingers_compressControl,
                    leftLeg_compressControl,
                    rightArm_compressControl,
                    rightHand_compressControl,
                    rightFingers_compressControl,
                    rightLeg_compressControl,
                    hips_compressControl,
                    spine_compressControl,
                    pelvis_compressControl
                });


        }


        /// <summary>
        /// Controls hidden by preset 2: legs, hips and pelvis, leaving head, arms, hands, fingers
        /// and spine visible.
        /// </summary>
        private List<AnimCompressionControl> GetEnableCompressionControls_UpperBody()
        {
            return new List<AnimCompressionControl>(
                new AnimCompressionControl[] {
                    leftLeg_compressControl,
                    rightLeg_compressControl,
                    hips_compressControl,
                    pelvis_compressControl
                });


        }


        /// <summary>
        /// Controls hidden by preset 3: head, arms, hands, fingers and pelvis, leaving legs, hips
        /// and spine visible.
        /// </summary>
        private List<AnimCompressionControl> GetEnableCompressionControls_LowerBody()
        {
            return new List<AnimCompressionControl>(
                new AnimCompressionControl[] {
                    headNeck_compressControl,
                    leftArm_compressControl,
                    leftHand_compressControl,
                    leftFingers_compressControl,
                    rightArm_compressControl,
                    rightHand_compressControl,
                    rightFingers_compressControl,
                    pelvis_compressControl
                });
        }


        /// <summary>
        /// Controls hidden by preset 4: the left arm, hand and fingers, both legs, hips and pelvis,
        /// leaving head, spine and the right arm, hand and fingers visible.
        /// </summary>
        private List<AnimCompressionControl> GetEnableCompressionControls_RightArmAndHead()
        {
            return new List<AnimCompressionControl>(
                new AnimCompressionControl[] {
                    leftArm_compressControl,
                    leftHand_compressControl,
                    leftFingers_compressControl,
                    leftLeg_compressControl,
                    rightLeg_compressControl,
                    hips_compressControl,
                    pelvis_compressControl
                });
        }

        private void LoadPresetIntoGui(string preset)
        {
            // Splitting on both separators gives a flat token list. For example,
            // "pelvis,3,True;spine,1,False;" becomes pelvis, 3, True, spine, 1, False, followed by
            // one empty token.
            var presetnames = preset.Split(new char[] {',', ';'});
            //Id = presenames[number+0]; Value = presetnames[number+1]; Active = presetnames[number+2];
            foreach (AnimCompressionControl c in GetCompressionControls())
            {
                // Tokens are matched exactly, so the preset must store ids in lower case for this
                // lookup to find them.
                string id = c.Id.ToLower();
                // The position of the id token is the anchor: the value is one token after it and
                // the active flag two tokens after it.
                int number = (new List<string>(presetnames)).IndexOf(id);
                // In the example above, "pelvis" sits at index 0, so Value becomes 3 and Active
                // becomes true. Convert.ToBoolean accepts "True" or "False" in any letter case.
                c.Value =  Convert.ToInt32(presetnames[number + 1]);
                c.Active = Convert.ToBoolean(presetnames[number + 2]);
            }

        }


        #region Get Compression Setting From GUI
        /// <summary>
        /// Generate preset string based on current GUI
        /// </summary>
        /// <returns></returns>
        private string GetPresetFromGui()
        {
            // Produces the same "id,value,active;" layout that LoadPresetIntoGui reads. Every
            // control writes exactly one entry, in GetCompressionControls order, and each entry
            // ends with ';'.
            string preset = "";
            List<AnimCompressionControl> controls = GetCompressionControls();
            foreach(AnimCompressionControl c in controls)
            {
                // An enabled control with Id "HeadNeck", Value 5 and Active true writes
                // "headneck,5,True;". bool.ToString gives "True" or "False".
                if (c.Enabled)
                {
                    preset += string.Format("{0},{1},{2};", c.Id.ToLower(), c.Value.ToString(), c.Active.ToString());
                }
                else
                {
                    // A disabled control still writes its entry, so the string always has twelve
                    // entries, but with value 0 and inactive.
                    preset += string.Format("{0},{1},{2};", c.Id.ToLower(),"0","False");
                }
            }
            return preset;
        }

        #endregion

        /// <summary>
        /// Joins the ignore list items into one space-separated string. For example, items Spine3
        /// and Neck give "Spine3 Neck", and an empty list gives "".
        /// </summary>
        private string GetFilterIgnoreFromGui()
        {
            string preset = "";
            for (int i = 0; i < animFilterIgnoreList.Items.Count; i++)
            {
                preset += animFilterIgnoreList.Items[i].ToString() + " ";
            }
            // Removes only the single space left after the last item.
            preset = preset.TrimEnd(' ');

            return preset;
 
        }

        /// <summary>
        /// Splits the string from GetFilterIgnoreFromGui back into list items.
        /// </summary>
        private void SetFilterIgnoreIntoGui(string ignoreJoints)
        {
            // Splitting "" yields one empty string, so an empty value adds one empty item. Joining
            // that item again gives "", so the value round-trips unchanged.
            string[] items = ignoreJoints.Split(' ');
            animFilterIgnoreList.Items.Clear();
            foreach(string s in items)
            {
                animFilterIgnoreList.Items.Add(s);
            }
        }

        /// <summary>
        /// Selects the first item whose text, with leading and trailing spaces removed, equals
        /// findItem exactly (case-sensitive). For example, an item " Spine3 " matches "Spine3".
        /// </summary>
        private void SetComboBoxSeletedItem(ComboBox comboBox, string findItem)
        {
            // 9999 marks "not found". When no item matches, the current selection is left
            // unchanged rather than cleared.
            int Item = 9999;
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                string s = comboBox.Items[i].ToString();
                s = s.TrimStart(' ');
                s = s.TrimEnd(' ');
                if (s == findItem)
                {
                    Item = i;
                    break;
                }
            }
            if (Item != 9999)
                comboBox.SelectedIndex = Item;
        }

        /// <summary>
        /// Returns the selected item's text with surrounding spaces removed, in the same form
        /// SetComboBoxSeletedItem compares against, so a value saved by GetAliases can be selected
        /// again.
        /// </summary>
        private string GetComboBoxSeletedItemName(ComboBox comboBox)
        {
            if (comboBox.SelectedItem != null)
            {
                string s = comboBox.SelectedItem.ToString();
                s = s.TrimStart(' ');
                s = s.TrimEnd(' ');
                return s;
            }
            // With no selection the alias value is "". SetComboBoxSeletedItem then finds no match
            // unless an item's trimmed text is empty.
            return "";
        }

        /// <summary>
        /// Shows or hides the root, ignore and prune controls with their labels; the preset combo
        /// box and its label are not affected.
        /// </summary>
        private void SetFilterOptionsVisible(bool visible)
        {
            animFilterRootLable.Visible = visible;
            animFilterRootComboBox.Visible = visible;
            animFilterIgnoreLabel.Visible = visible;
            animFilterIgnoreButton.Visible = visible;
            animFilterIgnoreList.Visible = visible;
            animFilterPrunelabel.Visible = visible;
            animFilterPruneComboBox.Visible = visible;
        }


        /// <summary>
        /// Enables or disables the same group of controls that SetFilterOptionsVisible handles.
        /// </summary>
        private void SetFilterOptionsEnable(bool activity)
        {
            animFilterRootLable.Enabled = activity;
            animFilterRootComboBox.Enabled = activity;
            animFilterIgnoreLabel.Enabled = activity;
            animFilterIgnoreButton.Enabled = activity;
            animFilterIgnoreList.Enabled = activity;
            animFilterPrunelabel.Enabled = activity;
            animFilterPruneComboBox.Enabled = activity;
        }
        /// <summary>
        /// Sets the Visible property of each given control, so a hidden control drops out of the
        /// layout. GetPresetFromGui checks Enabled, not Visible, so hidden controls still write
        /// their current values.
        /// </summary>
        private void SetCompressionOptionsEnable(bool activity, List<AnimCompressionControl> controls)
        {
            foreach(AnimCompressionControl acControl in controls)
            {
                acControl.Visible = activity;
            }
        }

        /// <summary>
        /// First makes every compression control visible again, so a preset only ever hides
        /// controls relative to the full set and earlier choices do not accumulate.
        /// </summary>
        private void SetAnimationOptionsEnable(int presetId)
        {
            //reset
            SetCompressionOptionsEnable(true, GetCompressionControls());

            // presetId is the combo box SelectedIndex. Index 0 keeps all controls visible with
            // filters disabled, indices 1 to 4 hide a body-part set, and index 5 enables the
            // filter fields.
            switch (presetId)
            {
                case 0:
                    SetFilterOptionsEnable(false);
                    break;
                case 1:
                    SetFilterOptionsEnable(false);
                    SetCompressionOptionsEnable(false, GetEnableCompressionControls_Head());
                    break;
                case 2:
                    SetFilterOptionsEnable(false);
                    SetCompressionOptionsEnable(false, GetEnableCompressionControls_UpperBody());
                    break;
                case 3:
                    SetFilterOptionsEnable(false);
                    SetCompressionOptionsEnable(false, GetEnableCompressionControls_LowerBody());
                    break;
                case 4:
                    SetFilterOptionsEnable(false);
                    SetCompressionOptionsEnable(false, GetEnableCompressionControls_RightArmAndHead());
                   break;
                case 5:
                    SetFilterOptionsEnable(true);
                    break;
                // A SelectedIndex of -1 (no selection) also lands here and enables the filter
                // fields.
                default:
                    SetFilterOptionsEnable(true);
                    break;

            }
        }

        /// <summary>
        /// Fills the filter fields for a preset index and runs after SetAnimationOptionsEnable in
        /// the change handler. Indices other than 1 to 4 leave the fields cleared.
        /// </summary>
        private void SetFilerOptions(int presetId)
        {
            // Clears all three selections first, so fields the chosen preset does not set stay
            // empty instead of keeping earlier values.
            animFilterRootComboBox.SelectedItem = null;
            animFilterPruneComboBox.SelectedItem = null;
            animFilterIgnoreList.SelectedItem = null;

            // Clearing the items removes any earlier ignore entries. Setting the text shows a
            // placeholder in the empty combo box.
            animFilterIgnoreList.Items.Clear();
            animFilterIgnoreList.Text = "List:";

            // Each case selects items by trimmed text. If a name such as "Neck" is not in a combo
            // box's item list, that field stays unselected.
            switch (presetId)
            {
                case 1:
                    SetComboBoxSeletedItem(animFilterRootComboBox, "Neck");
                    break;
                case 2:
                    SetComboBoxSeletedItem(animFilterRootComboBox, "Spine");
                    break;
                case 3:
                    SetComboBoxSeletedItem(animFilterRootComboBox, "Pelvis");
                    SetComboBoxSeletedItem(animFilterPruneComboBox, "Spine3");
                    break;
                case 4:
                    SetComboBoxSeletedItem(animFilterRootComboBox, "Spine3");
                    SetComboBoxSeletedItem(animFilterPruneComboBox, "LeftShoulder");
                    //set ignore
                    animFilterIgnoreList.Items.Add("Spine3");
                    // Selecting the added entry makes "Spine3" show as the combo box text.
                    animFilterIgnoreList.SelectedIndex = 0;

                    break;
            }

        }
        #endregion

        #endregion

        #region Event Handlers

        #region Control I/O
        /// <summary>
        /// Exit form state OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_button_Click(object sender, System.EventArgs e)
        {
            //exit without setting filter
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// exit form state cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_button_Click(object sender, System.EventArgs e)
        {
            // Closing with Cancel tells the caller not to use the options. The form values are
            // still readable through GetAliases.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// click filter button.
        /// Open the AnimJointListForm.
        /// User will select a group of joint from list.
        /// write selected filter into ignore list text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void animFilterIgnoreButton_Click(object sender, EventArgs e)
        {
            // Only OK and Cancel change the list; any other result leaves the current ignore
            // entries as they were.
            DialogResult reDiag = DialogResult.None;
            AnimJointListForm jointList = new AnimJointListForm();
            reDiag = jointList.ShowDialog();
            if (reDiag == DialogResult.OK)
            {
                string filter = jointList.SelectedJoints;
                // Removes all spaces before splitting on commas. For example, "Spine3, Neck"
                // becomes the items Spine3 and Neck.
                filter = filter.Replace(" ", "");
                string[] jointFilters = filter.Split(',');
                animFilterIgnoreList.Items.Clear();
                foreach (string s in jointFilters)
                {
                    animFilterIgnoreList.Items.Add(s);
                }
            }
            // Cancelling the joint picker empties the ignore list instead of keeping the old one.
            if (reDiag == DialogResult.Cancel)
            {
                //clear old
                animFilterIgnoreList.Items.Clear();
            }

        }

        /// <summary>
        /// Save setting to the chosen file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveTemplate_saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs only after the user confirms a file name. The dialog result in
            // saveTemplate_button_Click is not checked, so all of the saving happens here.
            string filename = saveTemplate_saveFileDialog.FileName;
            // The GUI string is normalized before writing, so template files hold the same form
            // that LoadPresetIntoGui expects when they are loaded back.
            string acp = Home.Dcc.Animation.CompressionPresetNormalizing.GetNormalizedPreset(GetPresetFromGui());
            Home.Dcc.Animation.PresetFileHelper.SaveToFile(acp, filename);
        }

        /// <summary>
        /// Save file button setup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveTemplate_button_Click(object sender, System.EventArgs e)
        {
            // Both template dialogs open in the same folder under the tools root. The path is
            // converted to Windows separators for the dialog.
            string path = PathUtils.GetToolsRoot() + "/config/AnimCompressPresetTemplates/";
            path = PathUtils.ToWindowsPath(path);
            saveTemplate_saveFileDialog.InitialDirectory = path;
            saveTemplate_saveFileDialog.Filter = "Animation Compression (*.acp)|*.acp|All Files (*.*)|*.*";
            saveTemplate_saveFileDialog.FilterIndex = 1;
            // The return value is ignored; the save itself happens in
            // saveTemplate_saveFileDialog_FileOk.
            saveTemplate_saveFileDialog.ShowDialog();
        }

        /// <summary>
        /// Open file button setup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadTemplate_button_Click(object sender, System.EventArgs e)
        {
            string path = PathUtils.GetToolsRoot() + "/config/AnimCompressPresetTemplates/";
            path = PathUtils.ToWindowsPath(path);
            loadTemplat_openFileDialog.InitialDirectory = path;

            loadTemplat_openFileDialog.Filter = "Animation Compression (*.acp)|*.acp|All Files (*.*)|*.*";
            loadTemplat_openFileDialog.FilterIndex = 1;
            loadTemplat_openFileDialog.ShowDialog();          
        }

        /// <summary>
        /// Load preset file into GUI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadTemplat_openFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The loaded text goes to LoadPresetIntoGui without the normalization applied in
            // SetAliases and the constructor, so the file must already be in normalized form.
            string filename = loadTemplat_openFileDialog.FileName;
            string preset = Home.Dcc.Animation.PresetFileHelper.LoadFromFile(filename);
            LoadPresetIntoGui(preset);
        }
        #endregion

        #region Anim Compression
        /// <summary>
        /// Set control event, mouse enter and leave
        /// </summary>
        /// <param name="control"></param>
        private void SetControlsEvent(AnimCompressionControl control)
        {

            // UserFocus supplies the control's Id to control_UserFocus, which picks the matching
            // skeleton image.
            control.UserFocus += new OptionsForms.AnimCompressionControl.UserFocused(control_UserFocus);
            control.MouseLeave += new EventHandler(control_MouseLeave);
        }

        /// <summary>
        /// Mouse move out of the control, set photo to default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void control_MouseLeave(object sender, EventArgs e)
        {
            skeletonPictureBox.Image = Properties.Resources.skeleton_All;
        }

        /// <summary>
        /// Set picture into picture box.
        /// </summary>
        /// <param name="id"> Id of AnimCompressionControl </param>
        private void control_UserFocus(string id)
        {
            System.Reflection.Assembly _assembly;
            System.IO.Stream _imageStream;
            _assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The embedded resource name is built from the control Id. For example, Id "Pelvis"
            // gives "ExportWizard.Resources.skeleton_Pelvis.jpg", so every Id needs an embedded
            // image with exactly that name.
            string path = "ExportWizard.Resources.skeleton_"+ id +".jpg";
            // A new Image is created on each focus event and replaces the picture box image; the
            // earlier image is not disposed here.
            _imageStream = _assembly.GetManifestResourceStream(path);
            System.Drawing.Image image = System.Drawing.Image.FromStream(_imageStream);
            skeletonPictureBox.Image = image;
        }
        #endregion

        #region ComboBoxChangeCollection

        /// <summary>
        /// Runs on every preset change, including the ones caused by SetAliases. Visibility is
        /// reset first, then the filter fields are refilled for the same index.
        /// </summary>
        private void animExportPresetComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            //get id
            int id = animFilterPresetComboBox.SelectedIndex;
            SetAnimationOptionsEnable(id);
            SetFilerOptions(id);

        }
        #endregion

        #region Photo and Picture Box Mouse Enter Controls
        private void skeletonPictureBox_MouseEnter(object sender, EventArgs e)
        {
            skeletonPictureBox.Image = Properties.Resources.skeleton_All;
        }

        private void animFilterGroupBox_MouseEnter(object sender, EventArgs e)
        {
            skeletonPictureBox.Image = Properties.Resources.skeleton_All;
        }
        #endregion

        /// <summary>
        /// Tooltips are set at load time and list the joint names each compression control covers;
        /// this text is display only and is not used when building presets.
        /// </summary>
        private void compressionForm_Load(object sender, EventArgs e)
        {
            //set tool tip for controls
            headNeck_compressControl.SetToolTipText(
                "Head & Neck Groups:\n-------------------------\n" +
                " Neck \n"  +
                " Neck1 \n" +
                " Head");

            leftArm_compressControl.SetToolTipText(
                "Left Arm Groups:\n-------------------------\n" +
                " LeftShoulder \n" +
                " LeftArm \n" +
                " LeftArm_Helper1 \n" +
                " LeftArm_Helper2\n" +
                " LeftFormArm \n" +
                " LeftFormArm_Helper1 \n" +
                " LeftFormArm_Helper2");

            rightArm_compressControl.SetToolTipText(
                "Right Arm Group:\n-------------------------\n" +
                " RightShoulder \n" +
                " RightArm \n" +
                " RightArm_Helper1 \n" +
                " RightArm_Helper2\n" +
                " RightForeArm \n" +
                " RightForeArm_Helper1 \n" +
                " RightForeArm_Helper2");


            hips_compressControl.SetToolTipText(
                "Hip Group:\n-------------------------\n" +
                " Hips");

            spine_compressControl.SetToolTipText(
                "Spine Group:\n-------------------------\n" +
                " Spine \n" +
                " Spine1 \n" +
                " Spine2 \n" +
                " Spine3");

            leftHand_compressControl.SetToolTipText(
                "Left Hand Group:\n-------------------------\n" +
                " LeftHand");

            rightHand_compressControl.SetToolTipText(
                "Right Hand Group:\n-------------------------\n" +
                " RightHand");

            leftFingers_compressControl.SetToolTipText(
                "Left Fingers Group:\n-------------------------\n" +
                " LeftIndex1 \n" +
                " LeftIndex2 \n" +
                " LeftIndex3\n" +
                " LeftMiddle1 \n" +
                " LeftMiddle2 \n" +
                " LeftMiddle3\n" +
                " LeftRing1 \n" +
                " LeftRing2 \n" +
                " LeftRing3\n" +
                " LeftPinky1 \n" +
                " LeftPinky2 \n" +
                " LeftPinky3\n" +
                " LeftThumb1 \n" +
                " LeftThumb2 \n" +
                " LeftThumb3");

            rightFingers_compressControl.SetToolTipText(
                "Right Fingers Groups:\n-------------------------\n" +
                " RightIndex1 \n" +
                " RightIndex2 \n" +
                " RightIndex3\n" +
                " RightMiddle1 \n" +
                " RightMiddle2 \n" +
                " RightMiddle3\n" +
                " RightRing1 \n" +
                " RightRing2 \n" +
                " RightRing3\n" +
                " RightPinky1 \n" +
                " RightPinky2 \n" +
                " RightPinky3\n" +
                " RightThumb1 \n" +
                " RightThumb2 \n" +
                " RightThumb3");

            leftLeg_compressControl.SetToolTipText(
                "Left Leg Groups:\n-------------------------\n" +
                " LeftUpLeg \n" +
                " LeftUpLeg_Helper1 \n" +
                " LeftUpLeg_Helper2\n" +
                " LeftLeg \n" +
                " LeftFoot \n" +
                " LeftToes");

            rightLeg_compressControl.SetToolTipText(
                "Right Leg Group:\n-------------------------\n" +
                " RightUpLeg \n" +
                " RightUpLeg_Helper1 \n" +
                " RightUpLeg_Helper2\n" +
                " RightLeg \n" +
                " RightFoot \n" +
                " RightToes");

            pelvis_compressControl.SetToolTipText(
                "Pelvis Group:\n-------------------------\n" +
                " Pelvis");

        }


        #endregion

        #region IGroupOptionsForm implementation

        /// <summary>
        /// Lets the host show this form through the IGroupOptionsForm interface.
        /// </summary>
        public System.Windows.Forms.Form GetForm()
        {
            return this;
        }

        /// <summary>
        /// Collects the current GUI state under the five alias keys. Fields with no selection yield
        /// "", and the compression preset always has one entry per control.
        /// </summary>
        public Dictionary<string, string> GetAliases()
        {

            return new Dictionary<string, string>()
            {
                {ACP, GetPresetFromGui()},
                {PRESET, GetComboBoxSeletedItemName(this.animFilterPresetComboBox)},
                {SETROOT, GetComboBoxSeletedItemName(this.animFilterRootComboBox)},
                {PRUNE, GetComboBoxSeletedItemName(this.animFilterPruneComboBox)},
                {IGNORE, GetFilterIgnoreFromGui()}
            };
        }

        /// <summary>
        /// Each key is optional, and a missing key leaves that part of the form unchanged.
        /// </summary>
        public void SetAliases(Dictionary<string ,string> aliases)
        {
            if (aliases.ContainsKey(ACP))
            {
                // The stored preset is normalized before loading, as in the constructor.
                string preset = aliases[ACP];
                preset = Home.Dcc.Animation.CompressionPresetNormalizing.GetNormalizedPreset(preset);
                LoadPresetIntoGui(preset);
            }
                
            // The preset must be applied before root, prune and ignore: changing the preset
            // selection fires the change handler, which clears those fields and sets its own
            // defaults, and the following lines then overwrite them with the stored values.
            if (aliases.ContainsKey(PRESET))
                SetComboBoxSeletedItem(this.animFilterPresetComboBox, aliases[PRESET]);

            if (aliases.ContainsKey(SETROOT))
                SetComboBoxSeletedItem(this.animFilterRootComboBox, aliases[SETROOT]);

            if (aliases.ContainsKey(PRUNE))
                SetComboBoxSeletedItem(this.animFilterPruneComboBox, aliases[PRUNE]);

            // The ignore list is replaced last, after any clearing done by the preset change.
            if (aliases.ContainsKey(IGNORE))
                SetFilterIgnoreIntoGui(aliases[IGNORE]);
        }

        #endregion
    }
}
