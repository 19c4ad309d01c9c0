using System;

namespace ExportWizard.OptionsForms
{
    partial class AnimOptionsForm
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PictureBox skeletonPictureBox;
        private System.Windows.Forms.Button saveTemplate_button;
        private System.Windows.Forms.Button save_button;
        private System.Windows.Forms.Button loadTemplate_button;
        private System.Windows.Forms.SaveFileDialog saveTemplate_saveFileDialog;
        private System.Windows.Forms.OpenFileDialog loadTemplat_openFileDialog;
        private global::ExportWizard.OptionsForms.AnimCompressionControl headNeck_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl leftArm_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl rightArm_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl hips_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl spine_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl leftHand_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl rightHand_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl leftFingers_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl rightFingers_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl leftLeg_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl rightLeg_compressControl;
        private global::ExportWizard.OptionsForms.AnimCompressionControl pelvis_compressControl;
        private System.Windows.Forms.GroupBox animCompGroupBox;
        private System.Windows.Forms.Label animCompLabel;
        private System.Windows.Forms.GroupBox animFilterGroupBox;
        private System.Windows.Forms.ComboBox animFilterPresetComboBox;
        private System.Windows.Forms.Label animFilterLabel;
        private System.Windows.Forms.ComboBox animFilterRootComboBox;
        private System.Windows.Forms.Label animFilterRootLable;
        private System.Windows.Forms.Label animFilterPresetLabel;
        private System.Windows.Forms.Button animFilterIgnoreButton;
        private System.Windows.Forms.Label animFilterPrunelabel;
        private System.Windows.Forms.Label animFilterIgnoreLabel;
        private System.Windows.Forms.Button cancel_button;
        private System.Windows.Forms.ComboBox animFilterPruneComboBox;
        private System.Windows.Forms.ComboBox animFilterIgnoreList;        

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimOptionsForm));
            this.saveTemplate_button = new System.Windows.Forms.Button();
            this.save_button = new System.Windows.Forms.Button();
            this.loadTemplate_button = new System.Windows.Forms.Button();
            this.saveTemplate_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.loadTemplat_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.animCompGroupBox = new System.Windows.Forms.GroupBox();
            this.animCompLabel = new System.Windows.Forms.Label();
            this.pelvis_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.rightLeg_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.leftLeg_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.rightFingers_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.leftFingers_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.rightHand_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.leftHand_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.spine_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.hips_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.rightArm_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.leftArm_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.headNeck_compressControl = new global::ExportWizard.OptionsForms.AnimCompressionControl();
            this.skeletonPictureBox = new System.Windows.Forms.PictureBox();
            this.animFilterGroupBox = new System.Windows.Forms.GroupBox();
            this.animFilterIgnoreList = new System.Windows.Forms.ComboBox();
            this.animFilterPruneComboBox = new System.Windows.Forms.ComboBox();
            this.animFilterRootComboBox = new System.Windows.Forms.ComboBox();
            this.animFilterIgnoreButton = new System.Windows.Forms.Button();
            this.animFilterPrunelabel = new System.Windows.Forms.Label();
            this.animFilterIgnoreLabel = new System.Windows.Forms.Label();
            this.animFilterRootLable = new System.Windows.Forms.Label();
            this.animFilterPresetLabel = new System.Windows.Forms.Label();
            this.animFilterPresetComboBox = new System.Windows.Forms.ComboBox();
            this.animFilterLabel = new System.Windows.Forms.Label();
            this.cancel_button = new System.Windows.Forms.Button();
            this.animCompGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.skeletonPictureBox)).BeginInit();
            this.animFilterGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // saveTemplate_button
            // 
            this.saveTemplate_button.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.saveTemplate_button, "saveTemplate_button");
            this.saveTemplate_button.Name = "saveTemplate_button";
            this.saveTemplate_button.UseVisualStyleBackColor = true;
            this.saveTemplate_button.Click += new System.EventHandler(this.saveTemplate_button_Click);
            // 
            // save_button
            // 
            this.save_button.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.save_button, "save_button");
            this.save_button.Name = "save_button";
            this.save_button.UseVisualStyleBackColor = true;
            this.save_button.Click += new System.EventHandler(this.save_button_Click);
            // 
            // loadTemplate_button
            // 
            this.loadTemplate_button.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.loadTemplate_button, "loadTemplate_button");
            this.loadTemplate_button.Name = "loadTemplate_button";
            this.loadTemplate_button.UseVisualStyleBackColor = true;
            this.loadTemplate_button.Click += new System.EventHandler(this.loadTemplate_button_Click);
            // 
            // saveTemplate_saveFileDialog
            // 
            this.saveTemplate_saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveTemplate_saveFileDialog_FileOk);
            // 
            // loadTemplat_openFileDialog
            // 
            this.loadTemplat_openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.loadTemplat_openFileDialog_FileOk);
            // 
            // animCompGroupBox
            // 
            this.animCompGroupBox.Controls.Add(this.animCompLabel);
            this.animCompGroupBox.Controls.Add(this.pelvis_compressControl);
            this.animCompGroupBox.Controls.Add(this.rightLeg_compressControl);
            this.animCompGroupBox.Controls.Add(this.leftLeg_compressControl);
            this.animCompGroupBox.Controls.Add(this.rightFingers_compressControl);
            this.animCompGroupBox.Controls.Add(this.leftFingers_compressControl);
            this.animCompGroupBox.Controls.Add(this.rightHand_compressControl);
            this.animCompGroupBox.Controls.Add(this.leftHand_compressControl);
            this.animCompGroupBox.Controls.Add(this.spine_compressControl);
            this.animCompGroupBox.Controls.Add(this.hips_compressControl);
            this.animCompGroupBox.Controls.Add(this.rightArm_compressControl);
            this.animCompGroupBox.Controls.Add(this.leftArm_compressControl);
            this.animCompGroupBox.Controls.Add(this.headNeck_compressControl);
            this.animCompGroupBox.Controls.Add(this.loadTemplate_button);
            this.animCompGroupBox.Controls.Add(this.saveTemplate_button);
            this.animCompGroupBox.Controls.Add(this.skeletonPictureBox);
            resources.ApplyResources(this.animCompGroupBox, "animCompGroupBox");
            this.animCompGroupBox.Name = "animCompGroupBox";
            this.animCompGroupBox.TabStop = false;
            // 
            // animCompLabel
            // 
            resources.ApplyResources(this.animCompLabel, "animCompLabel");
            this.animCompLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.animCompLabel.Name = "animCompLabel";
            // 
            // pelvis_compressControl
            // 
            this.pelvis_compressControl.Active = false;
            this.pelvis_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.pelvis_compressControl.Id = "Pelvis";
            resources.ApplyResources(this.pelvis_compressControl, "pelvis_compressControl");
            this.pelvis_compressControl.Name = "pelvis_compressControl";
            this.pelvis_compressControl.Tag = "";
            this.pelvis_compressControl.Title = "Pelvis";
            this.pelvis_compressControl.Value = 0;
            // 
            // rightLeg_compressControl
            // 
            this.rightLeg_compressControl.Active = false;
            this.rightLeg_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.rightLeg_compressControl.Id = "RightLeg";
            resources.ApplyResources(this.rightLeg_compressControl, "rightLeg_compressControl");
            this.rightLeg_compressControl.Name = "rightLeg_compressControl";
            this.rightLeg_compressControl.Tag = "";
            this.rightLeg_compressControl.Title = "Right  Leg";
            this.rightLeg_compressControl.Value = 0;
            // 
            // leftLeg_compressControl
            // 
            this.leftLeg_compressControl.Active = false;
            this.leftLeg_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.leftLeg_compressControl.Id = "LeftLeg";
            resources.ApplyResources(this.leftLeg_compressControl, "leftLeg_compressControl");
            this.leftLeg_compressControl.Name = "leftLeg_compressControl";
            this.leftLeg_compressControl.Tag = "";
            this.leftLeg_compressControl.Title = "Left Leg";
            this.leftLeg_compressControl.Value = 0;
            // 
            // rightFingers_compressControl
            // 
            this.rightFingers_compressControl.Active = false;
            this.rightFingers_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.rightFingers_compressControl.Id = "RightFingers";
            resources.ApplyResources(this.rightFingers_compressControl, "rightFingers_compressControl");
            this.rightFingers_compressControl.Name = "rightFingers_compressControl";
            this.rightFingers_compressControl.Tag = "";
            this.rightFingers_compressControl.Title = "Right Fingers";
            this.rightFingers_compressControl.Value = 0;
            // 
            // leftFingers_compressControl
            // 
            this.leftFingers_compressControl.Active = false;
            this.leftFingers_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.leftFingers_compressControl.Id = "LeftFingers";
            resources.ApplyResources(this.leftFingers_compressControl, "leftFingers_compressControl");
            this.leftFingers_compressControl.Name = "leftFingers_compressControl";
            this.leftFingers_compressControl.Tag = "";
            this.leftFingers_compressControl.Title = "Left Fingers";
            this.leftFingers_compressControl.Value = 0;
            // 
            // rightHand_compressControl
            // 
            this.rightHand_compressControl.Active = false;
            this.rightHand_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.rightHand_compressControl.Id = "RightHand";
            resources.ApplyResources(this.rightHand_compressControl, "rightHand_compressControl");
            this.rightHand_compressControl.Name = "rightHand_compressControl";
            this.rightHand_compressControl.Tag = "";
            this.rightHand_compressControl.Title = "Right Hand";
            this.rightHand_compressControl.Value = 0;
            // 
            // leftHand_compressControl
            // 
            this.leftHand_compressControl.Active = false;
            this.leftHand_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.leftHand_compressControl.Id = "LeftHand";
            resources.ApplyResources(this.leftHand_compressControl, "leftHand_compressControl");
            this.leftHand_compressControl.Name = "leftHand_compressControl";
            this.leftHand_compressControl.Tag = "";
            this.leftHand_compressControl.Title = "Left Hand";
            this.leftHand_compressControl.Value = 0;
            // 
            // spine_compressControl
            // 
            this.spine_compressControl.Active = false;
            this.spine_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.spine_compressControl.Id = "Spine";
            resources.ApplyResources(this.spine_compressControl, "spine_compressControl");
            this.spine_compressControl.Name = "spine_compressControl";
            this.spine_compressControl.Tag = "";
            this.spine_compressControl.Title = "Spine";
            this.spine_compressControl.Value = 0;
            // 
            // hips_compressControl
            // 
            this.hips_compressControl.Active = false;
            this.hips_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.hips_compressControl.Id = "Hips";
            resources.ApplyResources(this.hips_compressControl, "hips_compressControl");
            this.hips_compressControl.Name = "hips_compressControl";
            this.hips_compressControl.Tag = "";
            this.hips_compressControl.Title = "Hips";
            this.hips_compressControl.Value = 0;
            // 
            // rightArm_compressControl
            // 
            this.rightArm_compressControl.Active = false;
            this.rightArm_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.rightArm_compressControl.Id = "RightArm";
            resources.ApplyResources(this.rightArm_compressControl, "rightArm_compressControl");
            this.rightArm_compressControl.Name = "rightArm_compressControl";
            this.rightArm_compressControl.Tag = "";
            this.rightArm_compressControl.Title = "Right Arm";
            this.rightArm_compressControl.Value = 0;
            // 
            // leftArm_compressControl
            // 
            this.leftArm_compressControl.Active = false;
            this.leftArm_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.leftArm_compressControl.Id = "LeftArm";
            resources.ApplyResources(this.leftArm_compressControl, "leftArm_compressControl");
            this.leftArm_compressControl.Name = "leftArm_compressControl";
            this.leftArm_compressControl.Tag = "";
            this.leftArm_compressControl.Title = "Left Arm";
            this.leftArm_compressControl.Value = 0;
            // 
            // headNeck_compressControl
            // 
            this.headNeck_compressControl.Active = false;
            this.headNeck_compressControl.BackColor = System.Drawing.SystemColors.Control;
            this.headNeck_compressControl.Id = "HeadNeck";
            resources.ApplyResources(this.headNeck_compressControl, "headNeck_compressControl");
            this.headNeck_compressControl.Name = "headNeck_compressControl";
            this.headNeck_compressControl.Tag = "";
            this.headNeck_compressControl.Title = "Head and Neck";
            this.headNeck_compressControl.Value = 0;
            // 
            // skeletonPictureBox
            // 
            this.skeletonPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.skeletonPictureBox.Image = global::ExportWizard.Properties.Resources.skeleton_All;
            resources.ApplyResources(this.skeletonPictureBox, "skeletonPictureBox");
            this.skeletonPictureBox.Name = "skeletonPictureBox";
            this.skeletonPictureBox.TabStop = false;
            // 
            // animFilterGroupBox
            // 
            this.animFilterGroupBox.Controls.Add(this.animFilterIgnoreList);
            this.animFilterGroupBox.Controls.Add(this.animFilterPruneComboBox);
            this.animFilterGroupBox.Controls.Add(this.animFilterRootComboBox);
            this.animFilterGroupBox.Controls.Add(this.animFilterIgnoreButton);
            this.animFilterGroupBox.Controls.Add(this.animFilterPrunelabel);
            this.animFilterGroupBox.Controls.Add(this.animFilterIgnoreLabel);
            this.animFilterGroupBox.Controls.Add(this.animFilterRootLable);
            this.animFilterGroupBox.Controls.Add(this.animFilterPresetLabel);
            this.animFilterGroupBox.Controls.Add(this.animFilterPresetComboBox);
            this.animFilterGroupBox.Controls.Add(this.animFilterLabel);
            resources.ApplyResources(this.animFilterGroupBox, "animFilterGroupBox");
            this.animFilterGroupBox.Name = "animFilterGroupBox";
            this.animFilterGroupBox.TabStop = false;
            // 
            // animFilterIgnoreList
            // 
            this.animFilterIgnoreList.AllowDrop = true;
            this.animFilterIgnoreList.FormattingEnabled = true;
            resources.ApplyResources(this.animFilterIgnoreList, "animFilterIgnoreList");
            this.animFilterIgnoreList.Name = "animFilterIgnoreList";
            this.animFilterIgnoreList.Sorted = true;
            // 
            // animFilterPruneComboBox
            // 
            this.animFilterPruneComboBox.FormattingEnabled = true;
            this.animFilterPruneComboBox.Items.AddRange(new object[] {
            resources.GetString("animFilterPruneComboBox.Items"),
            resources.GetString("animFilterPruneComboBox.Items1"),
            resources.GetString("animFilterPruneComboBox.Items2"),
            resources.GetString("animFilterPruneComboBox.Items3"),
            resources.GetString("animFilterPruneComboBox.Items4"),
            resources.GetString("animFilterPruneComboBox.Items5"),
            resources.GetString("animFilterPruneComboBox.Items6"),
            resources.GetString("animFilterPruneComboBox.Items7"),
            resources.GetString("animFilterPruneComboBox.Items8"),
            resources.GetString("animFilterPruneComboBox.Items9"),
            resources.GetString("animFilterPruneComboBox.Items10"),
            resources.GetString("animFilterPruneComboBox.Items11"),
            resources.GetString("animFilterPruneComboBox.Items12"),
            resources.GetString("animFilterPruneComboBox.Items13"),
            resources.GetString("animFilterPruneComboBox.Items14"),
            resources.GetString("animFilterPruneComboBox.Items15"),
            resources.GetString("animFilterPruneComboBox.Items16"),
            resources.GetString("animFilterPruneComboBox.Items17"),
            resources.GetString("animFilterPruneComboBox.Items18"),
            resources.GetString("animFilterPruneComboBox.Items19"),
            resources.GetString("animFilterPruneComboBox.Items20"),
            resources.GetString("animFilterPruneComboBox.Items21"),
            resources.GetString("animFilterPruneComboBox.Items22"),
            resources.GetString("animFilterPruneComboBox.Items23"),
            resources.GetString("animFilterPruneComboBox.Items24"),
            resources.GetString("animFilterPruneComboBox.Items25"),
            resources.GetString("animFilterPruneComboBox.Items26"),
            resources.GetString("animFilterPruneComboBox.Items27"),
            resources.GetString("animFilterPruneComboBox.Items28"),
            resources.GetString("animFilterPruneComboBox.Items29"),
            resources.GetString("animFilterPruneComboBox.Items30"),
            resources.GetString("animFilterPruneComboBox.Items31"),
            resources.GetString("animFilterPruneComboBox.Items32"),
            resources.GetString("animFilterPruneComboBox.Items33")});
            resources.ApplyResources(this.animFilterPruneComboBox, "animFilterPruneComboBox");
            this.animFilterPruneComboBox.Name = "animFilterPruneComboBox";
            // 
            // animFilterRootComboBox
            // 
            this.animFilterRootComboBox.FormattingEnabled = true;
            this.animFilterRootComboBox.Items.AddRange(new object[] {
            resources.GetString("animFilterRootComboBox.Items"),
            resources.GetString("animFilterRootComboBox.Items1"),
            resources.GetString("animFilterRootComboBox.Items2"),
            resources.GetString("animFilterRootComboBox.Items3"),
            resources.GetString("animFilterRootComboBox.Items4"),
            resources.GetString("animFilterRootComboBox.Items5"),
            resources.GetString("animFilterRootComboBox.Items6"),
            resources.GetString("animFilterRootComboBox.Items7"),
            resources.GetString("animFilterRootComboBox.Items8"),
            resources.GetString("animFilterRootComboBox.Items9"),
            resources.GetString("animFilterRootComboBox.Items10"),
            resources.GetString("animFilterRootComboBox.Items11"),
            resources.GetString("animFilterRootComboBox.Items12"),
            resources.GetString("animFilterRootComboBox.Items13"),
            resources.GetString("animFilterRootComboBox.Items14"),
            resources.GetString("animFilterRootComboBox.Items15"),
            resources.GetString("animFilterRootComboBox.Items16"),
            resources.GetString("animFilterRootComboBox.Items17"),
            resources.GetString("animFilterRootComboBox.Items18"),
            resources.GetString("animFilterRootComboBox.Items19"),
            resources.GetString("animFilterRootComboBox.Items20"),
            resources.GetString("animFilterRootComboBox.Items21"),
            resources.GetString("animFilterRootComboBox.Items22"),
            resources.GetString("animFilterRootComboBox.Items23"),
            resources.GetString("animFilterRootComboBox.Items24"),
            resources.GetString("animFilterRootComboBox.Items25"),
            resources.GetString("animFilterRootComboBox.Items26"),
            resources.GetString("animFilterRootComboBox.Items27"),
            resources.GetString("animFilterRootComboBox.Items28"),
            resources.GetString("animFilterRootComboBox.Items29"),
            resources.GetString("animFilterRootComboBox.Items30"),
            resources.GetString("animFilterRootComboBox.Items31"),
            resources.GetString("animFilterRootComboBox.Items32"),
            resources.GetString("animFilterRootComboBox.Items33")});
            resources.ApplyResources(this.animFilterRootComboBox, "animFilterRootComboBox");
            this.animFilterRootComboBox.Name = "animFilterRootComboBox";
            // 
            // animFilterIgnoreButton
            // 
            resources.ApplyResources(this.animFilterIgnoreButton, "animFilterIgnoreButton");
            this.animFilterIgnoreButton.ForeColor = System.Drawing.Color.SlateGray;
            this.animFilterIgnoreButton.Name = "animFilterIgnoreButton";
            this.animFilterIgnoreButton.UseVisualStyleBackColor = true;
            this.animFilterIgnoreButton.Click += new System.EventHandler(this.animFilterIgnoreButton_Click);
            // 
            // animFilterPrunelabel
            // 
            resources.ApplyResources(this.animFilterPrunelabel, "animFilterPrunelabel");
            this.animFilterPrunelabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.animFilterPrunelabel.Name = "animFilterPrunelabel";
            // 
            // animFilterIgnoreLabel
            // 
            resources.ApplyResources(this.animFilterIgnoreLabel, "animFilterIgnoreLabel");
            this.animFilterIgnoreLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.animFilterIgnoreLabel.Name = "animFilterIgnoreLabel";
            // 
            // animFilterRootLable
            // 
            resources.ApplyResources(this.animFilterRootLable, "animFilterRootLable");
            this.animFilterRootLable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.animFilterRootLable.Name = "animFilterRootLable";
            // 
            // animFilterPresetLabel
            // 
            resources.ApplyResources(this.animFilterPresetLabel, "animFilterPresetLabel");
            this.animFilterPresetLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.animFilterPresetLabel.Name = "animFilterPresetLabel";
            // 
            // animFilterPresetComboBox
            // 
            this.animFilterPresetComboBox.FormattingEnabled = true;
            this.animFilterPresetComboBox.Items.AddRange(new object[] {
            resources.GetString("animFilterPresetComboBox.Items"),
            resources.GetString("animFilterPresetComboBox.Items1"),
            resources.GetString("animFilterPresetComboBox.Items2"),
            resources.GetString("animFilterPresetComboBox.Items3"),
            resources.GetString("animFilterPresetComboBox.Items4"),
            resources.GetString("animFilterPresetComboBox.Items5")});
            resources.ApplyResources(this.animFilterPresetComboBox, "animFilterPresetComboBox");
            this.animFilterPresetComboBox.Name = "animFilterPresetComboBox";
            // 
            // animFilterLabel
            // 
            resources.ApplyResources(this.animFilterLabel, "animFilterLabel");
            this.animFilterLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.animFilterLabel.Name = "animFilterLabel";
            // 
            // cancel_button
            // 
            this.cancel_button.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.cancel_button, "cancel_button");
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // AnimOptionsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.cancel_button);
            this.Controls.Add(this.animFilterGroupBox);
            this.Controls.Add(this.animCompGroupBox);
            this.Controls.Add(this.save_button);
            this.Name = "AnimOptionsForm";
            this.Load += new System.EventHandler(this.compressionForm_Load);
            this.animCompGroupBox.ResumeLayout(false);
            this.animCompGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.skeletonPictureBox)).EndInit();
            this.animFilterGroupBox.ResumeLayout(false);
            this.animFilterGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
