using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    public class ActionControl : UserControl
    {
        private System.Windows.Forms.TreeNode m_actionNode;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabPage GeneralTabPage;
        private TextBox NameTextBox;
        private Label label1;
        private TabControl tabControl;
        private CheckBox LayerCheckBox;
        private TextBox LayerTextBox;
        private TextBox PriorityTextBox;
        private CheckBox PriorityCheckBox;
        private CheckBox IsBlockingCheckBox;
        private CheckBox InitialStateCheckBox;
        private ComboBox InitialStateComboBox;
        private ToolTip toolTip1;

        public ActionControl(System.Windows.Forms.TreeNode actionNode)
        {
            m_actionNode = actionNode;
            InitializeComponent();
            InitNameTextBox();
            InitAttributesTab();
            InitOutputTab();
            InitConditionsTab();
            InitLayerControl();
            InitPriorityControl();
            InitIsBlockingCheckBox();
            InitInitialStateControls();
        }

        private void InitAttributesTab()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;
            AttributeControl attributeControl = new AttributeControl(action.Attributes);
            TabPage tabPage = new TabPage("Attributes");
            this.tabControl.SuspendLayout();
            tabPage.SuspendLayout();
            attributeControl.SuspendLayout();
            this.tabControl.TabPages.Add(tabPage);
            attributeControl.Dock = DockStyle.Fill;
            tabPage.Controls.Add(attributeControl);
            this.tabControl.ResumeLayout(false);
            tabPage.ResumeLayout(false);
            attributeControl.ResumeLayout(false);
        }

        private void InitOutputTab()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;
            OutputControl outputControl = new OutputControl(action.OutputItems);
            TabPage tabPage = new TabPage("Output");
            this.tabControl.SuspendLayout();
            tabPage.SuspendLayout();
            outputControl.SuspendLayout();
            this.tabControl.TabPages.Add(tabPage);
            outputControl.Dock = DockStyle.Fill;
            tabPage.Controls.Add(outputControl);
            this.tabControl.ResumeLayout(false);
            tabPage.ResumeLayout(false);
            outputControl.ResumeLayout(false);
        }

        private void InitNameTextBox()
        {
            NameTextBox.Text = (m_actionNode.Tag as Home.Anim.Repertoire.Action).Name;
            NameTextBox.KeyPress += new KeyPressEventHandler(NameTextBox_KeyPress);
            NameTextBox.Validating += new CancelEventHandler(NameTextBox_Validating);
        }

        private void NameTextBox_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(NameTextBox.Text))
            {
                MessageBox.Show("Please enter a name.");
                e.Cancel = true;
                return;
            }

            // Is this a protected name?
            if (RepertoireManager.Instance.IsProtectedActionName(NameTextBox.Text))
            {
                MessageBox.Show("This name is reserved and cannot be used. Please select a different name.");
                e.Cancel = true;
            }
            else
            {
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Name = NameTextBox.Text;
                m_actionNode.Text = NameTextBox.Text;
            }
        }

        /// <summary>
        /// Used to catch the ENTER key and apply the entered name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                if (RepertoireManager.Instance.IsProtectedActionName(NameTextBox.Text))
                {
                    MessageBox.Show("This name is reserved and cannot be used. Please select a different name.");
                    return;
                }

                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Name = NameTextBox.Text;
                m_actionNode.Text = NameTextBox.Text;

                // Avoid the 'ding' noise
                e.Handled = true;
            }
        }

        private void InitLayerControl()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;

            if (action.Layer != null)
            {
                LayerCheckBox.Checked = true;
                LayerTextBox.Enabled = true;
                LayerTextBox.Text = action.Layer;
            }
            else
            {
                LayerCheckBox.Checked = false;
                LayerTextBox.Text = null;
                LayerTextBox.Enabled = false;
            }

            LayerTextBox.KeyPress += new KeyPressEventHandler(LayerTextBox_KeyPress);
            LayerTextBox.Leave += new EventHandler(LayerTextBox_Leave);
            LayerCheckBox.CheckedChanged += new EventHandler(LayerCheckBox_CheckedChanged);
        }

        private void LayerCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (LayerCheckBox.Checked)
            {
                LayerTextBox.Enabled = true;
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Layer = LayerTextBox.Text;
            }
            else
            {
                LayerTextBox.Enabled = false;
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Layer = null;
            }
        }

        /// <summary>
        /// Used to catch the ENTER key and apply the entered layer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Layer = LayerTextBox.Text;
                // Avoid the 'ding' noise
                e.Handled = true;
            }
        }
        private void LayerTextBox_Leave(object sender, EventArgs e)
        {
            (m_actionNode.Tag as Home.Anim.Repertoire.Action).Layer = LayerTextBox.Text;
        }

        private void InitPriorityControl()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;

            if (action.Priority.HasValue)
            {
                PriorityCheckBox.Checked = true;
                PriorityTextBox.Enabled = true;
                PriorityTextBox.Text = action.Priority.ToString();
            }
            else
            {
                PriorityCheckBox.Checked = false;
                PriorityTextBox.Text = null;
                PriorityTextBox.Enabled = false;
            }

            PriorityTextBox.KeyPress += new KeyPressEventHandler(PriorityTextBox_KeyPress);
            PriorityTextBox.Leave += new EventHandler(PriorityTextBox_Leave);
            PriorityCheckBox.CheckedChanged += new EventHandler(PriorityCheckBox_CheckedChanged);
        }

        private void PriorityCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (PriorityCheckBox.Checked)
            {
                PriorityTextBox.Enabled = true;
                int value;
                if (Int32.TryParse(PriorityTextBox.Text, out value))
                {
                    (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = value;
                }
                else
                {
                    (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = null;
                }
            }
            else
            {
                PriorityTextBox.Enabled = false;
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = null;
            }
        }

        /// <summary>
        /// Used to catch the ENTER key and apply the entered priority
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PriorityTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                int value;
                if (Int32.TryParse(PriorityTextBox.Text, out value))
                {
                    (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = value;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Priority value must be an integer.");
                    (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = null;
                }
            }

            e.Handled = ((e.KeyChar != '.') && (e.KeyChar != (char)Keys.Back) && !Char.IsDigit(e.KeyChar)) || (e.KeyChar == '.');
        }
        private void PriorityTextBox_Leave(object sender, EventArgs e)
        {
            int value;
            if (Int32.TryParse(PriorityTextBox.Text, out value))
            {
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = value;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Priority value must be a valid integer.");
                (m_actionNode.Tag as Home.Anim.Repertoire.Action).Priority = null;
            }
        }

        private void InitConditionsTab()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;
            ConditionControl conditionControl = new ConditionControl(action.Conditions);
            TabPage tabPage = new TabPage("Conditions");
            this.tabControl.SuspendLayout();
            tabPage.SuspendLayout();
            conditionControl.SuspendLayout();
            this.tabControl.TabPages.Add(tabPage);
            conditionControl.Dock = DockStyle.Fill;
            tabPage.Controls.Add(conditionControl);
            this.tabControl.ResumeLayout(false);
            tabPage.ResumeLayout(false);
            conditionControl.ResumeLayout(false);
        }

        private void InitIsBlockingCheckBox()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;
            IsBlockingCheckBox.Checked = action.IsBlocking;
        }

        private void IsBlockingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;
            action.IsBlocking = IsBlockingCheckBox.Checked;
        }

        private void InitInitialStateControls()
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;

            InitialStateCheckBox.Checked = (action.InitialState != null);
            InitialStateComboBox.Items.Clear();
            foreach (Home.Anim.Repertoire.State s in action.States)
            {
                InitialStateComboBox.Items.Add(s.Name);
            }

            if (action.InitialState != null)
            {
                InitialStateComboBox.SelectedItem = action.InitialState;
                if (InitialStateComboBox.SelectedItem == null)
                {
                    action.InitialState = null;
                }
            }

            // No state was selected above
            if (action.InitialState == null)
            {
                // Is there a valid state to select?
                if (action.States.Count > 0)
                {
                    InitialStateComboBox.SelectedIndex = 0;
                }
            }

            InitialStateComboBox.Enabled = (action.InitialState != null);
            InitialStateCheckBox.Checked = (action.InitialState != null);

            InitialStateComboBox.SelectedIndexChanged += new EventHandler(InitialStateComboBox_SelectedIndexChanged);
            InitialStateCheckBox.CheckedChanged += new EventHandler(InitialStateCheckBox_CheckedChanged);
        }

        private void InitialStateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;

            InitialStateComboBox.Enabled = InitialStateCheckBox.Checked;

            if (InitialStateCheckBox.Checked && (action.States.Count > 0))
            {
                if (InitialStateComboBox.SelectedIndex >= 0)
                {
                    action.InitialState = action.States[InitialStateComboBox.SelectedIndex].Name;
                }
                else
                {
                    action.InitialState = null;
                }
            }
            else
            {
                action.InitialState = null;
            }
        }

        private void InitialStateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Home.Anim.Repertoire.Action action = m_actionNode.Tag as Home.Anim.Repertoire.Action;

            if (action.States.Count > 0)
            {
                action.InitialState = action.States[InitialStateComboBox.SelectedIndex].Name;
            }
            else
            {
                action.InitialState = null;
            }
        }

        private void InitialStateComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1)
            {
                toolTip1.Hide(this);
                return;
            }
            if (((e.State & DrawItemState.Selected) == DrawItemState.Selected) && InitialStateComboBox.DroppedDown)
            {
                int x = InitialStateComboBox.Location.X + e.Bounds.X;
                int y = InitialStateComboBox.Bounds.Bottom + e.Bounds.Bottom;
                int duration = (int)TimeSpan.FromSeconds(2).TotalMilliseconds;
                toolTip1.Show(InitialStateComboBox.Items[e.Index].ToString(), this, x, y, duration);
            }
            e.DrawBackground();
            e.DrawFocusRectangle();
            e.Graphics.DrawString(InitialStateComboBox.Items[e.Index].ToString(), e.Font, Brushes.Black, new Point(e.Bounds.X, e.Bounds.Y));

        }

        private void InitialStateComboBox_DropDownClosed(object sender, EventArgs e)
        {
            toolTip1.Hide(this);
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
            this.GeneralTabPage = new System.Windows.Forms.TabPage();
            this.InitialStateComboBox = new System.Windows.Forms.ComboBox();
            this.InitialStateCheckBox = new System.Windows.Forms.CheckBox();
            this.IsBlockingCheckBox = new System.Windows.Forms.CheckBox();
            this.PriorityTextBox = new System.Windows.Forms.TextBox();
            this.PriorityCheckBox = new System.Windows.Forms.CheckBox();
            this.LayerTextBox = new System.Windows.Forms.TextBox();
            this.LayerCheckBox = new System.Windows.Forms.CheckBox();
            this.NameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.GeneralTabPage.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // GeneralTabPage
            // 
            this.GeneralTabPage.BackColor = System.Drawing.Color.Transparent;
            this.GeneralTabPage.Controls.Add(this.InitialStateComboBox);
            this.GeneralTabPage.Controls.Add(this.InitialStateCheckBox);
            this.GeneralTabPage.Controls.Add(this.IsBlockingCheckBox);
            this.GeneralTabPage.Controls.Add(this.PriorityTextBox);
            this.GeneralTabPage.Controls.Add(this.PriorityCheckBox);
            this.GeneralTabPage.Controls.Add(this.LayerTextBox);
            this.GeneralTabPage.Controls.Add(this.LayerCheckBox);
            this.GeneralTabPage.Controls.Add(this.NameTextBox);
            this.GeneralTabPage.Controls.Add(this.label1);
            this.GeneralTabPage.Location = new System.Drawing.Point(4, 29);
            this.GeneralTabPage.Name = "GeneralTabPage";
            this.GeneralTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralTabPage.Size = new System.Drawing.Size(492, 567);
            this.GeneralTabPage.TabIndex = 0;
            this.GeneralTabPage.Text = "General";
            this.GeneralTabPage.UseVisualStyleBackColor = true;
            // 
            // InitialStateComboBox
            // 
            this.InitialStateComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.InitialStateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.InitialStateComboBox.FormattingEnabled = true;
            this.InitialStateComboBox.Location = new System.Drawing.Point(152, 223);
            this.InitialStateComboBox.Name = "InitialStateComboBox";
            this.InitialStateComboBox.Size = new System.Drawing.Size(279, 27);
            this.InitialStateComboBox.TabIndex = 9;
            this.toolTip1.SetToolTip(this.InitialStateComboBox, "Select an Initial State");
            this.InitialStateComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.InitialStateComboBox_DrawItem);
            this.InitialStateComboBox.DropDownClosed += new System.EventHandler(this.InitialStateComboBox_DropDownClosed);
            // 
            // InitialStateCheckBox
            // 
            this.InitialStateCheckBox.AutoSize = true;
            this.InitialStateCheckBox.Location = new System.Drawing.Point(38, 227);
            this.InitialStateCheckBox.Name = "InitialStateCheckBox";
            this.InitialStateCheckBox.Size = new System.Drawing.Size(108, 24);
            this.InitialStateCheckBox.TabIndex = 8;
            this.InitialStateCheckBox.Text = "Initial State";
            this.toolTip1.SetToolTip(this.InitialStateCheckBox, "Enable to specify an Initial State. The Action will begin with this state (if valid)");
            this.InitialStateCheckBox.UseVisualStyleBackColor = true;
            // 
            // IsBlockingCheckBox
            // 
            this.IsBlockingCheckBox.AutoSize = true;
            this.IsBlockingCheckBox.Location = new System.Drawing.Point(38, 182);
            this.IsBlockingCheckBox.Name = "IsBlockingCheckBox";
            this.IsBlockingCheckBox.Size = new System.Drawing.Size(286, 24);
            this.IsBlockingCheckBox.TabIndex = 7;
            this.IsBlockingCheckBox.Text = "Cannot be interrupted by Behaviours";
            this.toolTip1.SetToolTip(this.IsBlockingCheckBox, "Action cannot be interrupted");
            this.IsBlockingCheckBox.UseVisualStyleBackColor = true;
            this.IsBlockingCheckBox.CheckedChanged += new System.EventHandler(this.IsBlockingCheckBox_CheckedChanged);
            // 
            // PriorityTextBox
            // 
            this.PriorityTextBox.Location = new System.Drawing.Point(114, 131);
            this.PriorityTextBox.Name = "PriorityTextBox";
            this.PriorityTextBox.Size = new System.Drawing.Size(317, 26);
            this.PriorityTextBox.TabIndex = 6;
            this.toolTip1.SetToolTip(this.PriorityTextBox, "Specify a Priority number");
            // 
            // PriorityCheckBox
            // 
            this.PriorityCheckBox.AutoSize = true;
            this.PriorityCheckBox.Location = new System.Drawing.Point(38, 133);
            this.PriorityCheckBox.Name = "PriorityCheckBox";
            this.PriorityCheckBox.Size = new System.Drawing.Size(75, 24);
            this.PriorityCheckBox.TabIndex = 5;
            this.PriorityCheckBox.Text = "Priority";
            this.toolTip1.SetToolTip(this.PriorityCheckBox, "Enable to set the Priority number");
            this.PriorityCheckBox.UseVisualStyleBackColor = true;
            // 
            // LayerTextBox
            // 
            this.LayerTextBox.Location = new System.Drawing.Point(114, 78);
            this.LayerTextBox.Name = "LayerTextBox";
            this.LayerTextBox.Size = new System.Drawing.Size(317, 26);
            this.LayerTextBox.TabIndex = 4;
            this.toolTip1.SetToolTip(this.LayerTextBox, "Specify a Layer. Actions on different layers can be played simultaneously.");
            // 
            // LayerCheckBox
            // 
            this.LayerCheckBox.AutoSize = true;
            this.LayerCheckBox.Location = new System.Drawing.Point(38, 80);
            this.LayerCheckBox.Name = "LayerCheckBox";
            this.LayerCheckBox.Size = new System.Drawing.Size(67, 24);
            this.LayerCheckBox.TabIndex = 3;
            this.LayerCheckBox.Text = "Layer";
            this.toolTip1.SetToolTip(this.LayerCheckBox, "Enable to specify a Layer. Actions on different layers can be played simultaneously.");
            this.LayerCheckBox.UseVisualStyleBackColor = true;
            // 
            // NameTextBox
            // 
            this.NameTextBox.Location = new System.Drawing.Point(104, 25);
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.Size = new System.Drawing.Size(327, 26);
            this.NameTextBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.NameTextBox, "Enter the name of the Action");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            this.toolTip1.SetToolTip(this.label1, "Enter the name of the Action");
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.GeneralTabPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(500, 600);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 2;
            // 
            // ActionControl
            // 
            this.AutoSize = true;
            this.Controls.Add(this.tabControl);
            this.Name = "ActionControl";
            this.Size = new System.Drawing.Size(500, 600);
            this.GeneralTabPage.ResumeLayout(false);
            this.GeneralTabPage.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
