/*
 * Shows a caller-supplied list of Condition objects as a tree and keeps that list and the tree in
 * step as the user adds, edits and removes entries. Each TreeNode carries its Condition in Tag. A
 * group's NestedConditions become child nodes. Every node after the first among its siblings gets
 * an "AND " or "OR " prefix taken from its Link flag. New and edited conditions go through a modal
 * ConditionForm: new entries are withdrawn and edited fields are put back when the dialog is not
 * confirmed. Selection is driven by the click handler, which also paints the highlight.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Anim.Repertoire;
using System.Drawing;

namespace Home.RepertoireEditor
{
	public class ConditionControl : UserControl
	{
		#region Member Variables
		/// <summary>
		/// The same list object the constructor received, so every Add and Remove here changes the
		/// caller's list.
		/// </summary>
		private List<Condition> m_conditionList;
		#endregion

		#region UI Variables
		private System.ComponentModel.IContainer components;
		private TreeView treeView1;
		private ContextMenuStrip conditionContextMenu;
		private ToolStripMenuItem insertConditionToolStripMenuItem;
		private ToolStripMenuItem removeToolStripMenuItem;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem insertGroupToolStripMenuItem;
		private Button editButton;
		private Button removeButton;
		private Button addButton;
		private Button addGroupButton;
		private ToolTip toolTip1;
		#endregion

		#region Initialization
		/// <summary>
		/// The list is stored before PopulateControl runs, because PopulateControl reads it to
		/// build the tree.
		/// </summary>
		public ConditionControl(List<Condition> clist)
		{
			m_conditionList = clist;
			InitializeComponent();

			Font = new Font(Font.FontFamily, 10);

			PopulateControl();
		}

		/// <summary>
		/// A null list leaves the tree empty. The first top-level node keeps its plain text, and
		/// each later one is prefixed by its own Link, where true gives "AND " and false gives "OR
		/// ". For example, Link values false, true, false give "A", "AND B", "OR C".
		/// </summary>
		private void PopulateControl()
		{
			if (m_conditionList == null)
			{
				return;
			}

			bool first = true;
			string boolString = "";

			foreach (Condition n in m_conditionList)
			{
				if (!n.Link)
				{
					boolString = "OR ";
				}
				else
				{
					boolString = "AND ";
				}

				TreeNode tmp = GetNodeFromCondition(n);

				if (!first)
				{
					tmp.Text = boolString + tmp.Text;
				}

				treeView1.Nodes.Add(tmp);

				first = false;
			}
		}

		/// <summary>
		/// Builds the node recursively. A non-group condition returns a single leaf. A group
		/// applies the same prefix rule to its children, so each prefix reflects the node's
		/// position within its own parent, not within the whole tree.
		/// </summary>
		private TreeNode GetNodeFromCondition(Condition c)
		{
			bool first = true;
			string boolString = "";
			TreeNode n = new TreeNode(c.ToString());
			n.Tag = c;

			if (c.IsGroup)
			{
				n.Text = c.ToString();
				foreach (Condition nestedNode in c.NestedConditions)
				{
					if (!nestedNode.Link)
					{
						boolString = "OR ";
					}
					else
					{
						boolString = "AND ";
					}

					TreeNode temp = GetNodeFromCondition(nestedNode);

					if (!first)
					{
						temp.Text = boolString + temp.Text;
					}

					n.Nodes.Add(temp);

					first = false;
				}
			}

			return n;
		}
		#endregion

		#region UI callbacks
		/// <summary>
		/// Any click first clears the old node's highlight and selection. Only a left click selects
		/// the clicked node again, so a right click ends up deselecting.
		/// </summary>
		private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			//deselect old node
			if(treeView1.SelectedNode != null)
			{
				treeView1.SelectedNode.BackColor = SystemColors.Window;
				treeView1.SelectedNode = null;
			}

			if(e.Button == MouseButtons.Left)
			{
				treeView1.SelectedNode = e.Node;
				treeView1.SelectedNode.BackColor = SystemColors.Highlight;
			}
		}

		private void removeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//remove the condition
			TreeNode conditionNode = treeView1.SelectedNode;
			Condition c = conditionNode.Tag as Condition;
			m_conditionList.Remove(c);
			
			//remove from treeView
			treeView1.Nodes.Remove(conditionNode);
		}

		/// <summary>
		/// The new Condition is registered in the model before the dialog opens and taken out again
		/// if the dialog is not confirmed. On OK the node is inserted right after the selected
		/// node.
		/// </summary>
		private void insertConditionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//create new Condition
			TreeNode n = new TreeNode("new Condition");
			Condition c = new Condition();
			n.Tag = c;

			if (n.Parent == null)
			{
				m_conditionList.Add(c);
			}
			else
			{
				Condition parentCondition = n.Parent.Tag as Condition;
				parentCondition.NestedConditions.Add(c);
			}

			ConditionForm cForm = new ConditionForm(n, true);
			if (cForm.ShowDialog() == DialogResult.OK)
			{
				int index = treeView1.SelectedNode.Index + 1;
				treeView1.Nodes.Insert(index, n);
			}
			else
			{
				if (n.Parent == null)
				{
					m_conditionList.Remove(c);
				}
				else
				{
					Condition parentCondition = n.Parent.Tag as Condition;
					parentCondition.NestedConditions.Remove(c);
				}
			}
		}

		/// <summary>
		/// The group starts with an empty NestedConditions list so that later adds can append to
		/// it. It is placed right after the selected node.
		/// </summary>
		private void insertGroupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode n = new TreeNode("new Condition");
			Condition c = new Condition();
			c.NestedConditions = new List<Condition>();
			n.Tag = c;

			int index = treeView1.SelectedNode.Index + 1;
			treeView1.Nodes.Insert(index, n);
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			addCondition(false);
		}

		private void addGroupButton_Click(object sender, EventArgs e)
		{
			addCondition(true);
		}

		/// <summary>
		/// Edits the Condition in place. The copy made by the copy constructor serves only as a
		/// snapshot for rollback. The sibling flag is true when the node is not first in its
		/// collection, which tells ConditionForm that a preceding condition exists.
		/// </summary>
		private void editButton_Click(object sender, EventArgs e)
		{
			TreeNode n = treeView1.SelectedNode;
			if (n == null)
			{
				return;
			}

			Condition c = (n.Tag as Condition);
			string oldText = n.Text;
			//force backup of old Condition because reference type
			Condition oldC = new Condition(c);

			//check if we have sibling node
			TreeNode parent = n.Parent;
			TreeNodeCollection collection;
			if (parent != null)
			{
				collection = parent.Nodes;
			}
			else
			{
				collection = treeView1.Nodes;
			}

			bool sibling = false;
			if (collection.IndexOf(n) > 0)
			{
				sibling = true;
			}

			ConditionForm cForm = new ConditionForm(n, sibling);
			// On cancel the fields are copied back into the same instance rather than swapping in
			// the snapshot. The node's Tag and the model list both still point at that instance.
			if (cForm.ShowDialog() != DialogResult.OK)
			{
				//restore old Condition
				c.Type = oldC.Type;
				c.IsGroup = oldC.IsGroup;
				c.Link = oldC.Link;
				c.SourceType = oldC.SourceType;
				c.SourceValue = oldC.SourceValue;
				c.TargetType = oldC.TargetType;
				c.TargetValues = oldC.TargetValues;
				n.Text = oldText;
			}
		}

		/// <summary>
		/// Asks for confirmation, then removes the condition from its parent's NestedConditions or
		/// from the top-level list, and drops its node.
		/// </summary>
		private void removeButton_Click(object sender, EventArgs e)
		{
			//case none is selected
			TreeNode selectedNode = treeView1.SelectedNode;
			if (selectedNode == null)
			{
				return;
			}

			//confirm dialog
			if (DialogResult.No == MessageBox.Show("Are you sure you want to delete this?", "Delete Condition", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
			{
				return;
			}

			//delete functionality
			TreeNode parentNode = selectedNode.Parent;
			Condition c = selectedNode.Tag as Condition;

			//case Condition is a child of a node
			if (parentNode != null)
			{
				Condition parentCondition = parentNode.Tag as Condition;
				parentCondition.NestedConditions.Remove(c);
				parentNode.Nodes.Remove(selectedNode);

				//case there are sibling nodes, take care of indentation
				if (parentNode.Nodes.Count > 0)
				{
					// The new first child must lose its AND/OR prefix, so its text is reset to the
					// condition's plain ToString. For example, removing "A" from "A", "AND B"
					// leaves "B".
					parentNode.Nodes[0].Text = (parentNode.Nodes[0].Tag as Condition).ToString();
				}
			}
			else
			{
				m_conditionList.Remove(c);
				treeView1.Nodes.Remove(selectedNode);

				//tread leading or as leading condition
				if (treeView1.Nodes.Count > 0)
				{
					treeView1.Nodes[0].Text = (treeView1.Nodes[0].Tag as Condition).ToString();
				}
			}
		}
		#endregion
		
		#region General Methods
		/// <summary>
		/// Picks where the new condition goes. With a group selected, it goes into that group. With
		/// a plain condition selected, it goes into that condition's parent collection, or the top
		/// level if there is no parent. With nothing selected, it goes to the top level. The
		/// sibling flag is true when the target collection already holds nodes before the add.
		/// </summary>
		private void addCondition(bool group)
		{
			//Create new Condition
			Condition c = new Condition();
			c.IsGroup = group;
			TreeNode n = new TreeNode();
			n.Tag = c;

			//splicing as sibling or child
			TreeNode selectedNode = treeView1.SelectedNode;
			bool sibling = false;
			List<Condition> conditionList;
			TreeNodeCollection nodeCollection;

			//case we have a TreeNode selected
			if (selectedNode != null)
			{
				Condition cCurSelected = selectedNode.Tag as Condition;

				//case a group is selected add this condition there
				if (cCurSelected.IsGroup)
				{
					conditionList = cCurSelected.NestedConditions;
					nodeCollection = selectedNode.Nodes;

					//case this group is not the first sibling
					if (selectedNode.Nodes.Count > 0)
					{
						sibling = true;
					}
				}
				else
				{
					//case the current selected Condition has a parent, add it there
					if (selectedNode.Parent == null)
					{
						conditionList = m_conditionList;
						nodeCollection = treeView1.Nodes;

						//case this group is not the first sibling
						if (treeView1.Nodes.Count > 0)
						{
							sibling = true;
						}
					}
					else
					{
						Condition parentCondition = selectedNode.Parent.Tag as Condition;
						conditionList = parentCondition.NestedConditions;
						nodeCollection = selectedNode.Parent.Nodes;

						//case this group is not the first sibling
						if (selectedNode.Parent.Nodes.Count > 0)
						{
							sibling = true;
						}
					}
				}
			}
			else
			{
				conditionList = m_conditionList;
				nodeCollection = treeView1.Nodes;

				//case this group is not the first sibling
				if (treeView1.Nodes.Count > 0)
				{
					sibling = true;
				}
			}

			//add conditioncondition to list
			conditionList.Add(c);
			nodeCollection.Add(n);

			ConditionForm cForm = new ConditionForm(n, sibling);
			if (cForm.ShowDialog() != DialogResult.OK)
			{
				conditionList.Remove(c);
				nodeCollection.Remove(n);
			}
		}
		#endregion
		#region Designer Functions 

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip and context menus created in InitializeComponent.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionControl));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.conditionContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.insertConditionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.editButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.addGroupButton = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.conditionContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeView1.Location = new System.Drawing.Point(14, 15);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(465, 378);
			this.treeView1.TabIndex = 0;
			this.toolTip1.SetToolTip(this.treeView1, "Left click on a item to select it. Right click to deselect the currently selected" +
			        " item");
			this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
			// 
			// conditionContextMenu
			// 
			this.conditionContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			            this.insertConditionToolStripMenuItem,
			            this.insertGroupToolStripMenuItem,
			            this.removeToolStripMenuItem});
			this.conditionContextMenu.Name = "conditionContextMenu";
			this.conditionContextMenu.Size = new System.Drawing.Size(152, 70);
			// 
			// insertConditionToolStripMenuItem
			// 
			this.insertConditionToolStripMenuItem.Name = "insertConditionToolStripMenuItem";
			this.insertConditionToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
			this.insertConditionToolStripMenuItem.Text = "Insert Condition";
			this.insertConditionToolStripMenuItem.Click += new System.EventHandler(this.insertConditionToolStripMenuItem_Click);
			// 
			// insertGroupToolStripMenuItem
			// 
			this.insertGroupToolStripMenuItem.Name = "insertGroupToolStripMenuItem";
			this.insertGroupToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
			this.insertGroupToolStripMenuItem.Text = "Insert Group";
			this.insertGroupToolStripMenuItem.Click += new System.EventHandler(this.insertGroupToolStripMenuItem_Click);
			// 
			// removeToolStripMenuItem
			// 
			this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
			this.removeToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
			this.removeToolStripMenuItem.Text = "Remove";
			this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
			// 
			// editButton
			// 
			this.editButton.Location = new System.Drawing.Point(266, 408);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(213, 31);
			this.editButton.TabIndex = 2;
			this.editButton.Text = "Edit Selected";
			this.toolTip1.SetToolTip(this.editButton, "Edit the selected Condition/Condition group");
			this.editButton.UseVisualStyleBackColor = true;
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// removeButton
			// 
			this.removeButton.Location = new System.Drawing.Point(266, 447);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(214, 31);
			this.removeButton.TabIndex = 4;
			this.removeButton.Text = "Remove Selected";
			this.toolTip1.SetToolTip(this.removeButton, "Remove the selected Condition/Condition group");
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(14, 408);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(213, 31);
			this.addButton.TabIndex = 1;
			this.addButton.Text = "Add Condition";
			this.toolTip1.SetToolTip(this.addButton, resources.GetString("addButton.ToolTip"));
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// addGroupButton
			// 
			this.addGroupButton.Location = new System.Drawing.Point(14, 447);
			this.addGroupButton.Name = "addGroupButton";
			this.addGroupButton.Size = new System.Drawing.Size(213, 31);
			this.addGroupButton.TabIndex = 3;
			this.addGroupButton.Text = "Add Condition Group";
			this.toolTip1.SetToolTip(this.addGroupButton, "Create an empty condition group. Click on the group and click \"Add Condition\" to p" +
			        "opulate the group");
			this.addGroupButton.UseVisualStyleBackColor = true;
			this.addGroupButton.Click += new System.EventHandler(this.addGroupButton_Click);
			// 
			// ConditionControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.addGroupButton);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.treeView1);
			this.Name = "ConditionControl";
			this.Size = new System.Drawing.Size(495, 500);
			this.conditionContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}

}
