/*
 * Edits one Animation held in the Tag of a list view item, writing each change into that Animation
 * and mirroring it into the item's text and sub-item columns. The constructor fills the controls
 * from the Animation, and setting their values fires the change handlers, which write the same
 * values back and refresh the item. OK closes only when a resource is set, while Cancel only sets
 * the dialog result.
 */
using System;
using System.Windows.Forms;
using Home.Object;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    public partial class AnimationForm : Form
    {


        public AnimationForm(ListViewItem animationItem)            // note: Animation is a tag, not a Control.
        {
            // Stored before the controls are filled, because the Init methods set control values
            // that raise handlers reading this item.
            m_animationItem = animationItem;
            InitializeComponent();

            InitResourceComboBox();
            InitAnimTypeComboBox();
            InitDurationCheckBox();
        }

        #region resourceComboBox
        private void InitResourceComboBox()
        {
            var animation = m_animationItem.Tag as Animation;

            foreach (string resource in RepertoireManager.Instance.GetResourceList())
            {
                ResourceComboBox.Items.Add(resource);

                // If several entries match, each match moves the selection, so the last one stays
                // selected. With no match nothing is selected and the Animation keeps its
                // Resource.
                if (resource == animation.Resource)
                {
                    ResourceComboBox.SelectedIndex = ResourceComboBox.Items.Count - 1;
                }
            }
        }


        private void ResourceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var animation = m_animationItem.Tag as Animation;
            animation.Resource = ResourceComboBox.SelectedItem as string;
            m_animationItem.ToolTipText = RepertoireManager.Instance.GetResourceFile(animation.Resource);
            m_animationItem.Text = animation.Resource;
        }
        #endregion

        #region animTypeCombobox
        private void InitAnimTypeComboBox()
        {
            var animation = m_animationItem.Tag as Animation;
            // Relies on the enum values following the item order, so SKELETAL is 0 and BLENDSHAPE
            // is 1.
            animTypeComboBox.SelectedIndex = (int)animation.Type;
        }

        private void animTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var animation = m_animationItem.Tag as Animation;
            animation.Type = (Animation.AnimationType)animTypeComboBox.SelectedIndex;
            // Sub-item 1 shows the type and sub-item 2 shows the override flag as "True" or
            // "False".
            m_animationItem.SubItems[1].Text = animTypeComboBox.SelectedItem.ToString();
        }
        #endregion

        #region checkbox Override Duration
        private void InitDurationCheckBox()
        {
            var animation = m_animationItem.Tag as Animation;
            // CheckedChanged is raised only when the value changes, so a false flag leaves
            // sub-item 2 untouched.
            durationCheckBox.Checked = animation.OverrideDuration;
        }

        private void durationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var animation = m_animationItem.Tag as Animation;
            animation.OverrideDuration = durationCheckBox.Checked;
            m_animationItem.SubItems[2].Text = durationCheckBox.Checked.ToString();
        }




        #endregion

        #region OKButton and CancelButton
        private void OKButton_Click(object sender, EventArgs e)
        {
            var animation = m_animationItem.Tag as Animation;
            if (string.IsNullOrEmpty(animation.Resource))
            {
                System.Windows.Forms.MessageBox.Show("Please specify an animation resource.");
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

    }
}
