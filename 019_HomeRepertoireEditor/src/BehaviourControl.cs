/*
 * Shows and edits one Behaviour taken from a tree node's Tag, laying it out as tabs: the
 * designer's General tab, then Attributes, Output and Conditions tabs. Each of these tabs is built
 * around a child control that is given one of the Behaviour's collections. Nodes whose parent is
 * titled "Locomotions" get no Attributes tab and no initial-state controls. A name edit is
 * committed to both the Behaviour and the node text, on Enter or on validation, and names that
 * RepertoireManager reports as reserved are rejected. The initial-state check box and combo box
 * keep Behaviour.InitialState in step with the state list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Home.Object;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    public partial class BehaviourControl : UserControl
    {
        /// <summary>
        /// The Tag of this node holds the Behaviour, and its Parent must exist because the Init
        /// methods read Parent.Text.
        /// </summary>
        TreeNode m_behaviourNode = null;

        public BehaviourControl(TreeNode behaviourNode)
        {
            m_behaviourNode = behaviourNode;
            InitializeComponent();
            InitGeneralTab();
            // The call order sets the tab order: General, Attributes, Output, Conditions.
            InitAttributesTab();
            InitOutputTab();
            InitConditionsTab();
            InitInitialStateControls();
        }

        private void InitGeneralTab()
        {
            NameTextBox_init();

            // hide behaviour-related things
            if (m_behaviourNode.Parent.Text == "Locomotions")
            {
                InitialStateCheckBox.Visible = false;
                InitialStateComboBox.Visible = false;
            }
        }

        private void InitAttributesTab()
        {
            if (m_behaviourNode.Parent.Text == "Locomotions")
            {
                // Locomotion nodes have no Attributes tab, so the next tab added is Output.
                return;
            }

            Home.Anim.Repertoire.Behaviour behaviour = m_behaviourNode.Tag as Home.Anim.Repertoire.Behaviour;
            AttributeControl attribControl = new AttributeControl(behaviour.Attributes);
            TabPage attributeTP = new TabPage("Attributes");
            // Layout is suspended on the tab control, the page and the child while the page is
            // added and the child docked, then resumed without forcing a layout pass.
            tabControl.SuspendLayout();
            attributeTP.SuspendLayout();
            attribControl.SuspendLayout();
            tabControl.TabPages.Add(attributeTP);
            attribControl.Dock = DockStyle.Fill;
            attributeTP.Controls.Add(attribControl);
            tabControl.ResumeLayout(false);
            attributeTP.ResumeLayout(false);
            attribControl.ResumeLayout(false);
        }
 
        public void InitOutputTab()
        {
            Home.Anim.Repertoire.Behaviour behaviour = m_behaviourNode.Tag as Home.Anim.Repertoire.Behaviour;
            OutputControl attribControl = new OutputControl(behaviour.OutputItems);
            TabPage attributeTP = new TabPage("Output");
            tabControl.SuspendLayout();
            attributeTP.SuspendLayout();
            attribControl.SuspendLayout();
            tabControl.TabPages.Add(attributeTP);
            attribControl.Dock = DockStyle.Fill;
            attributeTP.Controls.Add(attribControl);
            tabControl.ResumeLayout(false);
            attributeTP.ResumeLayout(false);
            attribControl.ResumeLayout(false);
        }

        public void NameTextBox_init()
        {
            NameTextBox.Text = (m_behaviourNode.Tag as Behaviour).Name;
            // The handlers are attached here, so calling this method again would attach them a
            // second time.
            NameTextBox.KeyPress += new KeyPressEventHandler(NameTextBox_KeyPress);
            NameTextBox.Validating += new CancelEventHandler(NameTextBox_Validating);
        }

        void NameTextBox_Validating(object sender, CancelEventArgs e)
        {
            // Setting e.Cancel keeps focus in the box until the name is non-empty and not
            // reserved. Only a name that passes reaches the Behaviour and the node.
            if (string.IsNullOrEmpty(NameTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show("Please enter a name.");
                e.Cancel = true;
            }
            else if (RepertoireManager.Instance.IsProtectedBehaviourName(NameTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show("This name is reserved and cannot be used. Please select a different name.");
                e.Cancel = true;
            }
            else
            {
                (m_behaviourNode.Tag as Behaviour).Name = NameTextBox.Text;
                m_behaviourNode.Text = NameTextBox.Text;
            }
        }

        public void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits the name at once and leaves the empty-name check to Validating. A
            // reserved name only shows the message and leaves the key unhandled.
            if (e.KeyChar == '\r')
            {
                if (RepertoireManager.Instance.IsProtectedBehaviourName(NameTextBox.Text))
                {
                    System.Windows.Forms.MessageBox.Show("This name is reserved and cannot be used. Please select a different name.");                    
                }
                else
                {
                    (m_behaviourNode.Tag as Behaviour).Name = NameTextBox.Text;
                    m_behaviourNode.Text = NameTextBox.Text;
                    e.Handled = true;
                }
            }
        }

        private void InitConditionsTab()
        {
            Home.Anim.Repertoire.Behaviour behaviour = m_behaviourNode.Tag as Home.Anim.Repertoire.Behaviour;
            ConditionControl attribControl = new ConditionControl(behaviour.Conditions);
            TabPage attributeTP = new TabPage("Conditions");
            tabControl.SuspendLayout();
            attributeTP.SuspendLayout();
            attribControl.SuspendLayout();
            tabControl.TabPages.Add(attributeTP);
            attribControl.Dock = DockStyle.Fill;
            attributeTP.Controls.Add(attribControl);
            tabControl.ResumeLayout(false);
            attributeTP.ResumeLayout(false);
            attribControl.ResumeLayout(false);
        }

        private void InitInitialStateControls()
        {
            Home.Anim.Repertoire.Behaviour behaviour = m_behaviourNode.Tag as Home.Anim.Repertoire.Behaviour;

            InitialStateComboBox.Items.Clear();
            // Items are added in the order of behaviour.States, so a combo index maps straight to
            // a state. Both handlers below rely on this.
            foreach (State state in behaviour.States)
            {
                InitialStateComboBox.Items.Add(state.Name);
            }

            if (behaviour.InitialState != null)
            {
                // The selection is made by name string, and if no item equals it SelectedItem
                // stays null. For example, with states Idle and Walk and InitialState "Run", the
                // value is cleared, Idle is shown, the combo is disabled and the box is unchecked.
                InitialStateComboBox.SelectedItem = behaviour.InitialState;

                // if the script's initial state could not be loaded to the list, forget it
                if (InitialStateComboBox.SelectedItem == null)
                    behaviour.InitialState = null;
            }

            // set up initial states; if none is set, select the first
            if (behaviour.InitialState == null && behaviour.States.Count > 0)
                InitialStateComboBox.SelectedIndex = 0;

            // only allow changes in initial state if checkbox is clicked
            InitialStateComboBox.Enabled = (behaviour.InitialState != null);
            InitialStateCheckBox.Checked = (behaviour.InitialState != null);

            // The handlers are attached last so the selections above do not write InitialState
            // back. The first-state default then shows only on screen.
            InitialStateComboBox.SelectedIndexChanged += InitialStateComboBox_SelectedIndexChanged;
            InitialStateCheckBox.CheckedChanged += InitialStateCheckBox_CheckedChanged;
        }

        void InitialStateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Home.Anim.Repertoire.Behaviour behaviour = m_behaviourNode.Tag as Home.Anim.Repertoire.Behaviour;
            InitialStateComboBox.Enabled = InitialStateCheckBox.Checked;
            if (InitialStateCheckBox.Checked && behaviour.States.Count > 0)
            {
                if (InitialStateComboBox.SelectedIndex >= 0)
                {
                    // Checking the box adopts the state the combo shows, so with the default above
                    // it becomes the first state.
                    behaviour.InitialState = behaviour.States[InitialStateComboBox.SelectedIndex].Name;
                }
                else
                {
                    behaviour.InitialState = null;
                }
            }
            else
            {
                // Unchecking the box, or having no states, clears the initial state.
                behaviour.InitialState = null;
            }
        }

        void InitialStateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Home.Anim.Repertoire.Behaviour behaviour = m_behaviourNode.Tag as Home.Anim.Repertoire.Behaviour;
            // User changes come only while the box is checked, because the combo is disabled
            // otherwise. The selected index picks the state name.
            if (behaviour.States.Count > 0)
            {
                behaviour.InitialState = behaviour.States[InitialStateComboBox.SelectedIndex].Name;
            }
            else
            {
                behaviour.InitialState = null;
            }
        }
    }
}
