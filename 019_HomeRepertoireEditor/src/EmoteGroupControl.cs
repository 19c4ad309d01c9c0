/*
 * Lets the user rename an emote group shown as a tree node. The node's Tag holds the EmoteGroup,
 * and the parent node's Tag holds the EmoteContext that performs the rename. A rename is tried
 * when the box loses focus or when Enter is pressed. On success the tree node's text follows the
 * new name; on failure a message is shown and the box reverts to the group's current name.
 */
using System;
using System.Windows.Forms;

using Home.Anim.Repertoire;
using Home.Anim.Emotes;

namespace Home.RepertoireEditor
{
	public partial class EmoteGroupControl : UserControl
	{
		TreeNode m_groupNode;

		public EmoteGroupControl(TreeNode emoteGroupNode)
		{
			m_groupNode = emoteGroupNode;
			// InitializeComponent must run first because it creates NameTextBox, which
			// InitNameTextBox fills and hooks.
			InitializeComponent();

			InitNameTextBox();
		}

		void InitNameTextBox()
		{
			EmoteGroup g = m_groupNode.Tag as EmoteGroup;
			if (g != null)
			{
				NameTextBox.Text = g.Name;
			}

			NameTextBox.KeyPress += new KeyPressEventHandler(NameTextBox_KeyPress);
			NameTextBox.Leave += new EventHandler(NameTextBox_Leave);
		}

		void NameTextBox_Leave(object sender, EventArgs e)
		{
			EmoteContext c = m_groupNode.Parent.Tag as EmoteContext;
			EmoteGroup g = m_groupNode.Tag as EmoteGroup;
			// Unchanged text skips the rename call, so leaving the box without editing shows no
			// message.
			if (NameTextBox.Text != g.Name)
			{
				if (c.RenameEmoteGroup(g.Name, NameTextBox.Text))
				{
					m_groupNode.Text = NameTextBox.Text;
				}
				else
				{
					MessageBox.Show("Could not rename the Emote Group. Make sure the new name is not already in use within this Context.");
					NameTextBox.Text = g.Name;
				}
			}
		}

		void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Return)
			{
				EmoteContext c = m_groupNode.Parent.Tag as EmoteContext;
				EmoteGroup g = m_groupNode.Tag as EmoteGroup;
				if (NameTextBox.Text != g.Name)
				{
					if (c.RenameEmoteGroup(g.Name, NameTextBox.Text))
					{
						m_groupNode.Text = NameTextBox.Text;
					}
					else
					{
						MessageBox.Show("Could not rename the Emote Group. Make sure the new name is not already in use within this Context.");
						NameTextBox.Text = g.Name;
					}
					// Enter is marked handled only when a rename was tried; with unchanged text
					// the key passes through.
					e.Handled = true; //don't want the enter key
				}
			}
		}
	}
}
