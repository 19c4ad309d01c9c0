namespace Home.RepertoireEditor
{
    public class AnimationControl : System.Windows.Forms.UserControl
    {
        private Home.Anim.Repertoire.State m_state;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView AnimationsListView;
        private System.Windows.Forms.ColumnHeader ResourceColumnHeader;
        private System.Windows.Forms.ColumnHeader TypeColumnHeader;
        private System.Windows.Forms.ColumnHeader OverrideDurationColumnHeader;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.ToolTip toolTip1;

        public AnimationControl(Home.Anim.Repertoire.State s)
        {
            m_state = s;
            InitializeComponent();

            this.Font = new System.Drawing.Font(this.Font.FontFamily, 10);
            PopulateControl(s);
        }

        private void PopulateControl(Home.Anim.Repertoire.State s)
        {
            if (s.Animations == null)
            {
                return;
            }

            foreach (Home.Anim.Repertoire.Animation anim in s.Animations)
            {
                // Create a new item
                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[]{
                    anim.Resource, 
                    anim.Type.ToString(), 
                    anim.OverrideDuration.ToString()
                });
                item.Tag = anim;
                if (RepertoireManager.Instance.ResourceExists(anim.Resource))
                {
                    item.ToolTipText = RepertoireManager.Instance.GetResourceFile(anim.Resource);
                }
                else
                {
                    item.ToolTipText = "Warning: Resource could not be found";
                }
                // Add it to the list
                AnimationsListView.Items.Add(item);
            }
        }

        private void addButton_Click(object sender, System.EventArgs e)
        {
            Home.Anim.Repertoire.Animation newAnimation = new Home.Anim.Repertoire.Animation();
            newAnimation.Resource = "";
            
            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[]{
                newAnimation.Resource,
                newAnimation.Type.ToString(),
                newAnimation.OverrideDuration.ToString()
            });
            item.Tag = newAnimation;
            item.ToolTipText = "Warning: Resource could not be found";
            // Add it to the list
            AnimationsListView.Items.Add(item);

            // Show editor to allow user to edit animation properties
            AnimationForm f = new AnimationForm(item);
            if (System.Windows.Forms.DialogResult.OK == f.ShowDialog())
            {
                if (m_state.Animations == null)
                {
                    m_state.Animations = new System.Collections.Generic.List<Home.Anim.Repertoire.Animation>();
                }
                m_state.Animations.Add(newAnimation);
            }
            else
            {
                AnimationsListView.Items.Remove(item);
            }
        }

        private void removeButton_Click(object sender, System.EventArgs e)
        {
            if (AnimationsListView.SelectedItems.Count == 0)
            {
                return;
            }

            // Give the user a chance to cancel
            if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show("Are you sure you want to delete the selected item(s)?", "Delete Animation", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning))
            {
                return;
            }

            foreach (System.Windows.Forms.ListViewItem item in AnimationsListView.SelectedItems)
            {
                Home.Anim.Repertoire.Animation anim = item.Tag as Home.Anim.Repertoire.Animation;
                m_state.Animations.Remove(anim);
                AnimationsListView.Items.Remove(item);
            }
        }
        private void editButton_Click(object sender, System.EventArgs e)
        {
            if (AnimationsListView.SelectedItems.Count == 1)
            {
                System.Windows.Forms.ListViewItem item = AnimationsListView.SelectedItems[0];
                Home.Anim.Repertoire.Animation anim = item.Tag as Home.Anim.Repertoire.Animation;
                Home.Anim.Repertoire.Animation anim_SAVE = new Home.Anim.Repertoire.Animation(anim);

                AnimationForm f = new AnimationForm(item);
                if (System.Windows.Forms.DialogResult.OK != f.ShowDialog())
                {
                    anim.OverrideDuration = anim_SAVE.OverrideDuration;
                    anim.Resource = anim_SAVE.Resource;
                    anim.Type = anim_SAVE.Type;
                    item.Text = anim_SAVE.Resource;
                    item.SubItems[1].Text = anim_SAVE.Type.ToString();
                    item.SubItems[2].Text = anim_SAVE.OverrideDuration.ToString();
                    item.ToolTipText = RepertoireManager.Instance.GetResourceFile(anim_SAVE.Resource);
                }
            }
        }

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AnimationsListView = new System.Windows.Forms.ListView();
            this.ResourceColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TypeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.OverrideDurationColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // AnimationsListView
            // 
            this.AnimationsListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AnimationsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ResourceColumnHeader,
            this.TypeColumnHeader,
            this.OverrideDurationColumnHeader});
            this.AnimationsListView.FullRowSelect = true;
            this.AnimationsListView.GridLines = true;
            this.AnimationsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.AnimationsListView.Location = new System.Drawing.Point(14, 19);
            this.AnimationsListView.Name = "AnimationsListView";
            this.AnimationsListView.ShowItemToolTips = true;
            this.AnimationsListView.Size = new System.Drawing.Size(466, 415);
            this.AnimationsListView.TabIndex = 31;
            this.AnimationsListView.UseCompatibleStateImageBehavior = false;
            this.AnimationsListView.View = System.Windows.Forms.View.Details;
            // 
            // ResourceColumnHeader
            // 
            this.ResourceColumnHeader.Text = "Resource";
            this.ResourceColumnHeader.Width = 200;
            // 
            // TypeColumnHeader
            // 
            this.TypeColumnHeader.Text = "Type";
            this.TypeColumnHeader.Width = 120;
            // 
            // OverrideDurationColumnHeader
            // 
            this.OverrideDurationColumnHeader.Text = "Override Duration";
            this.OverrideDurationColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.OverrideDurationColumnHeader.Width = 120;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(14, 451);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(150, 31);
            this.addButton.TabIndex = 32;
            this.addButton.Text = "Add New";
            this.toolTip1.SetToolTip(this.addButton, "add an Animation");
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Location = new System.Drawing.Point(328, 451);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(152, 31);
            this.removeButton.TabIndex = 33;
            this.removeButton.Text = "Remove Selected";
            this.toolTip1.SetToolTip(this.removeButton, "remove the selected Animation(s)");
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // editButton
            // 
            this.editButton.Location = new System.Drawing.Point(170, 451);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(152, 31);
            this.editButton.TabIndex = 34;
            this.editButton.Text = "Edit Selected";
            this.toolTip1.SetToolTip(this.editButton, "edit the selected Animation");
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // AnimationControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.AnimationsListView);
            this.Name = "AnimationControl";
            this.Size = new System.Drawing.Size(495, 500);
            this.ResumeLayout(false);
        }
    }
}
