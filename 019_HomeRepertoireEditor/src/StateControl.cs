/*
 * Binds one State, held in the Tag of a tree node, to an editor panel, and every handler casts
 * that Tag back to State when it runs. The constructor first builds the designer controls. It then
 * copies the state's name and ease settings into them and adds Output, Conditions and Animations
 * tabs after the designer's General tab. When the state has locomotions, a Locomotion tab takes
 * the place of Conditions. Edits are written back to the State straight away, and a name change
 * also updates the tree node's text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    public partial class StateControl : UserControl
    {
        /// <summary>
        /// The node whose Tag is the State being edited; the same node is relabelled when the name
        /// changes.
        /// </summary>
        private TreeNode m_stateNode;
        private TabPage m_conditionsTab;
        private TabPage m_outputTab;
        private TabPage m_animationTab;
        private TabPage m_locomotionTab;

        public StateControl(TreeNode stateNode)
        {
            m_stateNode = stateNode;

            // Must run before the init calls, because they use the designer controls and the
            // CheckedChanged handlers it wires up.
            InitializeComponent();
            NameTextBox_init();
            InitEaseInCheckBox();
            InitEaseOutCheckBox();
            InitOutputTab();
            InitConditionsTab();
            InitAnimationTab();
            // Has to follow InitConditionsTab, since it removes m_conditionsTab; the tab order
            // then ends as General, Output, Animations, Locomotion.
            InitLocomotionUI();
        }

        private void InitLocomotionUI()
        {
            State state = m_stateNode.Tag as State;

            // A null or empty Locomotions list leaves the Conditions tab in place and adds no
            // Locomotion tab.
            if (state.Locomotions != null && state.Locomotions.Count > 0)
            {
                m_locomotionTab = new TabPage("Locomotion");
                m_locomotionTab.SuspendLayout();

                LocomotionControl locomotionControl = new LocomotionControl(state);
                locomotionControl.Dock = DockStyle.Fill;
                m_locomotionTab.Controls.Add(locomotionControl);
                m_locomotionTab.ResumeLayout(false);

                tabControl.SuspendLayout();
                tabControl.TabPages.Remove(m_conditionsTab);
                tabControl.TabPages.Add(m_locomotionTab);
                // Keeps the inherited font family but uses 10 points instead of the 12-point font
                // the tab control passes down.
                locomotionControl.Font = new Font(locomotionControl.Font.FontFamily, 10f);
                tabControl.ResumeLayout(false);
            }
        }

        #region Name

        private void NameTextBox_init()
        {
            NameTextBox.Text = (m_stateNode.Tag as State).Name;
            NameTextBox.KeyPress += new KeyPressEventHandler(NameTextBox_KeyPress);
            NameTextBox.Leave += new EventHandler(NameTextBox_Leave);
        }

        /// <summary>
        /// Commits the name when focus leaves the box, so an edit is saved without Enter being
        /// pressed.
        /// </summary>
        private void NameTextBox_Leave(object sender, EventArgs e)
        {
            (m_stateNode.Tag as State).Name = NameTextBox.Text;
            m_stateNode.Text = NameTextBox.Text;
        }

        private void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                (m_stateNode.Tag as State).Name = NameTextBox.Text;
                m_stateNode.Text = NameTextBox.Text;
                // Marks Enter as handled so the carriage return is not passed on to the text box.
                e.Handled = true;
            }
        }

        #endregion

        #region Tabs

        private void InitAnimationTab()
        {
            State state = m_stateNode.Tag as State;
            AnimationControl animationControl = new AnimationControl(state);
            m_animationTab = new TabPage("Animations");

            tabControl.SuspendLayout();
            m_animationTab.SuspendLayout();
            animationControl.SuspendLayout();

            tabControl.TabPages.Add(m_animationTab);
            animationControl.Dock = DockStyle.Fill;
            m_animationTab.Controls.Add(animationControl);

            tabControl.ResumeLayout(false);
            m_animationTab.ResumeLayout(false);
            animationControl.ResumeLayout(false);
        }

        private void InitOutputTab()
        {
            State state = m_stateNode.Tag as State;
            OutputControl outputControl = new OutputControl(state.OutputItems);
            m_outputTab = new TabPage("Output");

            tabControl.SuspendLayout();
            m_outputTab.SuspendLayout();
            outputControl.SuspendLayout();

            tabControl.TabPages.Add(m_outputTab);
            outputControl.Dock = DockStyle.Fill;
            m_outputTab.Controls.Add(outputControl);

            tabControl.ResumeLayout(false);
            m_outputTab.ResumeLayout(false);
            outputControl.ResumeLayout(false);
        }

        private void InitConditionsTab()
        {
            State state = m_stateNode.Tag as State;
            ConditionControl conditionControl = new ConditionControl(state.Conditions);
            m_conditionsTab = new TabPage("Conditions");

            tabControl.SuspendLayout();
            m_conditionsTab.SuspendLayout();
            conditionControl.SuspendLayout();

            tabControl.TabPages.Add(m_conditionsTab);
            conditionControl.Dock = DockStyle.Fill;
            m_conditionsTab.Controls.Add(conditionControl);

            tabControl.ResumeLayout(false);
            m_conditionsTab.ResumeLayout(false);
            conditionControl.ResumeLayout(false);
        }

        #endregion

        #region Ease In / Ease Out

        private void InitEaseInCheckBox()
        {
            State state = m_stateNode.Tag as State;
            easeInControl.Initialize(state.EaseIn);

            // Casting to object makes this a reference check that bypasses any == operator defined
            // on EaseInOut.
            bool enabled = (object)state.EaseIn != null;
            // Moving Checked from false to true raises easeInCheckBox_CheckedChanged, which then
            // assigns easeInControl.Tag to state.EaseIn.
            easeInCheckBox.Checked = enabled;
            easeInControl.Enabled = enabled;
        }

        private void InitEaseOutCheckBox()
        {
            State state = m_stateNode.Tag as State;
            easeOutControl.Initialize(state.EaseOut);

            bool enabled = (object)state.EaseOut != null;
            easeOutCheckBox.Checked = enabled;
            easeOutControl.Enabled = enabled;
        }

        private void easeInCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            easeInControl.Enabled = easeInCheckBox.Checked;
            State state = m_stateNode.Tag as State;

            if (easeInControl.Enabled)
            {
                // The Tag object stays on the control after unchecking, so checking again restores
                // the same object with its earlier settings.
                state.EaseIn = easeInControl.Tag as EaseInOut;
                // InOut is true for ease-in; the ease-out handler sets it to false on its own
                // object.
                state.EaseIn.InOut = true;
                return;
            }
            // A null EaseIn means the state has no ease-in, which matches the unchecked box at
            // load time.
            state.EaseIn = null;
        }

        private void easeOutCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            easeOutControl.Enabled = easeOutCheckBox.Checked;
            State state = m_stateNode.Tag as State;

            if (easeOutControl.Enabled)
            {
                state.EaseOut = easeOutControl.Tag as EaseInOut;
                // Sets the direction flag on each enable, because this object comes from the
                // control's Tag.
                state.EaseOut.InOut = false;
                return;
            }
            state.EaseOut = null;
        }

        #endregion
    }
}
