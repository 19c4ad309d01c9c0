/*
 * Edits the Transition held in a tree node's Tag through four drop-down lists. From, To and Via
 * list every resource from RepertoireManager, and Type lists the animation type. Each selection
 * change writes its value straight back to the Transition. A change to From or To also relabels
 * the node as "FROM x TO y".
 */
using System;
using System.Windows.Forms;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    public partial class TransitionControl : UserControl
    {
        private TreeNode m_transitionNode;

        public TransitionControl(TreeNode transitionNode)
        {
            m_transitionNode = transitionNode;

            InitializeComponent();
            ComboBoxes_init();
        }

        #region ComboBoxes

        public void ComboBoxes_init()
        {
            Transition transition = m_transitionNode.Tag as Transition;

            // The three lists are filled in parallel, so Count - 1 is the index of the resource
            // just added; if the list holds a name twice, the last match stays selected.
            foreach (string resource in RepertoireManager.Instance.GetResourceList())
            {
                this.FromComboBox.Items.Add(resource);
                this.ToComboBox.Items.Add(resource);
                this.ViaComboBox.Items.Add(resource);

                if (resource == transition.To)
                {
                    // Setting SelectedIndex raises the handler that is already wired, which writes
                    // the same value back and renames the node. For example, From "walk" and To
                    // "run" give "FROM walk TO run".
                    this.ToComboBox.SelectedIndex = this.ToComboBox.Items.Count - 1;
                }

                if (resource == transition.From)
                {
                    this.FromComboBox.SelectedIndex = this.FromComboBox.Items.Count - 1;
                }
                if (resource == transition.Via.Resource)
                {
                    this.ViaComboBox.SelectedIndex = this.ViaComboBox.Items.Count - 1;
                }
            }

            // The order of these items must match Animation.AnimationType, because the index is
            // cast to and from that enum: Skeletal is 0 and Blendshape is 1.
            TypeComboBox.Items.Add("Skeletal");
            TypeComboBox.Items.Add("Blendshape");
            TypeComboBox.SelectedIndex = (int)transition.Via.Type;
        }

        private void FromComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Transition animationTransition = m_transitionNode.Tag as Transition;

            animationTransition.From = (string)this.FromComboBox.SelectedItem;
            UpdateTransitionName();
        }

        private void ToComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Transition animationTransition = m_transitionNode.Tag as Transition;

            animationTransition.To = (string)this.ToComboBox.SelectedItem;
            UpdateTransitionName();
        }

        private void ViaComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Transition animationTransition = m_transitionNode.Tag as Transition;

            // Via is left out of the node label, so this handler does not call
            // UpdateTransitionName.
            animationTransition.Via.Resource = (string)this.ViaComboBox.SelectedItem;
        }

        private void TypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Transition transition = m_transitionNode.Tag as Transition;

            transition.Via.Type = (Animation.AnimationType)this.TypeComboBox.SelectedIndex;
        }

        private void UpdateTransitionName()
        {
            Transition transition = m_transitionNode.Tag as Transition;
            // Reads both ends from the Transition, so while one end is still unset its part of the
            // label stays empty.
            this.m_transitionNode.Text = "FROM " + transition.From + " TO " + transition.To;
        }

        #endregion

    }
}
