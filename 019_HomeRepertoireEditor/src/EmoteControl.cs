/*
 * A WinForms user control that edits one Emote, which it reads from a tree node's Tag, next to the
 * EmoteResource whose target repertoire supplies the actions and behaviours to choose from. The
 * constructor stores the node and the resource, builds the designer layout, and then fills the
 * name box and the target controls. Both init methods read those fields, so they must be set
 * first. Edits go straight into the Emote object. Renames go through the EmoteGroup in the parent
 * node's Tag and update the node text, while radio button and combo box changes rewrite IsAction
 * and Resource.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Objects = Home.Object;

using Home.Anim.Emotes;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    /// <summary>
    /// A control for editing Emotes
    /// </summary>
    public partial class EmoteControl : UserControl
    {
        /// <summary>
        /// Tree node whose Tag holds the Emote being edited; its Parent's Tag is cast to the
        /// EmoteGroup that performs renames.
        /// </summary>
        private TreeNode m_emoteNode;
        /// <summary>
        /// Source of the TargetRepertoire whose action and behaviour names fill the combo boxes.
        /// </summary>
        private EmoteResource m_resource;

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="emoteNode">The Emote's TreeNode</param>
        /// <param name="rsc">The Emote's EmoteResource</param>
        public EmoteControl(TreeNode emoteNode, EmoteResource rsc)
        {
            // Init
            this.m_emoteNode = emoteNode;
            this.m_resource = rsc;

            // Create 
            this.InitializeComponent();
            // These run after InitializeComponent because they fill controls it creates.
            this.InitNameTextBox();
            this.InitTargetControls();
        }

        // Init Name text box
        private void InitNameTextBox()
        {
            Emote emote = m_emoteNode.Tag as Emote;
            if (emote != null)
            {
                this.NameTextBox.Text = emote.Name;
            }
            // Pressing Enter and leaving the box both commit the rename through the same steps.
            this.NameTextBox.KeyPress += new KeyPressEventHandler(this.NameTextBox_KeyPress);
            this.NameTextBox.Leave += new EventHandler(this.NameTextBox_Leave);
        }


        // Init controls used to select the emote target and action/behaviour
        private void InitTargetControls()
        {
            List<Anim.Repertoire.Action> actions;
            List<Behaviour> behaviours;
            // With no target repertoire, both lists are empty, so the combo boxes stay empty and
            // no stored Resource is selected below.
            if (this.m_resource.TargetRepertoire != null)
            {
                actions = this.m_resource.TargetRepertoire.GetActions();
                behaviours = this.m_resource.TargetRepertoire.GetBehaviours();
            }
            else
            {
                actions = new List<Anim.Repertoire.Action>();
                behaviours = new List<Behaviour>();
            }

            // Populate action combobox
            foreach (Anim.Repertoire.Action act in actions)
            {
                this.ActionComboBox.Items.Add(act.Name);
            }

            // Populate behaviour combobox - select enabled behas only - ones with no locomotions
            bool disabled;
            // A behaviour is left out if any of its states has a non-null, non-empty Locomotions
            // list; for example, a behaviour whose states have 0 and 2 locomotions is skipped.
            foreach (Behaviour bhv in behaviours)
            {
                disabled = false;
                foreach (State st in bhv.States)
                {
                    if (st.Locomotions != null && st.Locomotions.Count > 0)
                    {
                        disabled = true;
                    }
                }
                if (disabled == false) BehaviourComboBox.Items.Add(bhv.Name);
            }

            // Select target resource in each combobox
            Emote emote = m_emoteNode.Tag as Emote;
            if (emote != null)
            {
                this.ActionRadioButton.Checked = emote.IsAction;
                this.ActionComboBox.Enabled = emote.IsAction;

                this.BehaviourRadioButton.Checked = !emote.IsAction;
                this.BehaviourComboBox.Enabled = !emote.IsAction;

                // The stored Resource is selected only when it matches a name in the repertoire;
                // otherwise that combo box starts with no selection.
                List<string> actionNames = new List<string>();
                List<string> behaviourNames = new List<string>();
                foreach (Anim.Repertoire.Action act in actions)
                {
                    actionNames.Add(act.Name);
                }
                foreach (Behaviour bhv in behaviours)
                {
                    behaviourNames.Add(bhv.Name);
                }

                if (emote.IsAction)
                {
                    if (actionNames.Contains(emote.Resource))
                    {
                        this.ActionComboBox.SelectedItem = emote.Resource;
                    }
                    // The inactive combo box gets its first item preselected, so switching radio
                    // buttons later hands a Resource over at once instead of null.
                    if (this.BehaviourComboBox.Items.Count > 0)
                    {
                        this.BehaviourComboBox.SelectedIndex = 0;
                    }
                }
                else // behaviour selected
                {
                    if (behaviourNames.Contains(emote.Resource))
                    {
                        this.BehaviourComboBox.SelectedItem = emote.Resource;
                    }
                    if (this.ActionComboBox.Items.Count > 0)
                    {
                        this.ActionComboBox.SelectedIndex = 0;
                    }
                }
            }

            // Event handlers
            this.ActionRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // Both radio buttons share one handler. Subscribing only here, after the initial
            // Checked and selection values are set, keeps those assignments from being written
            // back into the emote.
            this.BehaviourRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);

            this.ActionComboBox.SelectedIndexChanged += new EventHandler(this.ActionComboBox_SelectedIndexChanged);
            this.BehaviourComboBox.SelectedIndexChanged += new EventHandler(this.BehaviourComboBox_SelectedIndexChanged);
        }


        // -----------------
        // [Name] event handlers
        // -----------------

        private void NameTextBox_Leave(object sender, EventArgs e)
        {
            // Unchanged text returns early. Otherwise the parent EmoteGroup does the rename, and
            // the tree node label follows only when it reports success.
            EmoteGroup group = m_emoteNode.Parent.Tag as EmoteGroup;
            Emote emote = m_emoteNode.Tag as Emote;

            if (this.NameTextBox.Text == emote.Name) return;

            if (group.RenameEmote(emote.Name, this.NameTextBox.Text) == true)
            {
                m_emoteNode.Text = this.NameTextBox.Text;
            }
            else
            {
                MessageBox.Show(@"Could not rename the emote. Make sure the new name is not already in use within this group.");
                this.NameTextBox.Text = emote.Name; // restore
            }
        }

        private void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                EmoteGroup group = m_emoteNode.Parent.Tag as EmoteGroup;
                Emote emote = m_emoteNode.Tag as Emote;

                if (this.NameTextBox.Text == emote.Name) return;

                if (group.RenameEmote(emote.Name, this.NameTextBox.Text) == true)
                {
                    m_emoteNode.Text = this.NameTextBox.Text;
                }
                else
                {
                    MessageBox.Show(@"Could not rename the emote. Make sure the new name is not already in use within this group.");
                    this.NameTextBox.Text = emote.Name; // restore
                }
                // This is reached only when the name changed; an unchanged name returns above
                // without marking the key as handled.
                e.Handled = true;
            }
        }

        // -----------------
        // Target event handlers
        // -----------------

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            Emote emote = m_emoteNode.Tag as Emote;

            // This fires for both buttons on each toggle, so one switch runs it twice. Each run
            // reads the current checked state and copies the active combo box's selected name, or
            // null if it has none, into Resource.
            emote.IsAction = this.ActionRadioButton.Checked;
            this.ActionComboBox.Enabled = emote.IsAction;
            this.BehaviourComboBox.Enabled = !emote.IsAction;

            if (emote.IsAction)
            {
                emote.Resource = (this.ActionComboBox.SelectedItem as string);
            }
            else
            {
                emote.Resource = (this.BehaviourComboBox.SelectedItem as string);
            }
        }

        private void ActionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Emote emote = m_emoteNode.Tag as Emote;
            // Writes the chosen action name whatever the radio state is; the combo box is disabled
            // in behaviour mode, so the user can change it only in action mode.
            emote.Resource = (this.ActionComboBox.SelectedItem as string);
        }

        private void BehaviourComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Emote emote = m_emoteNode.Tag as Emote;
            // The behaviour counterpart; SelectedItem is one of the name strings added during
            // init.
            emote.Resource = (this.BehaviourComboBox.SelectedItem as string);
        }
    }
}
