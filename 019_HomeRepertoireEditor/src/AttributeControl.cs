/*
 * Shows a list of attributes in a three-column list view and lets the user add, edit or delete
 * them. Every change goes straight into the list passed to the constructor, so the caller sees it.
 * Each row's Tag holds its Attribute, which is how the button handlers map a selected row back to
 * the list entry. Add and Edit both open AttributeForm with the names already in use, and they
 * apply the result only when the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Home.Plugin;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{  
    public partial class AttributeControl : UserControl
    {
        /// <summary>
        /// Held by reference, not copied, so adding or removing here changes the caller's list.
        /// </summary>
        private List<Home.Anim.Repertoire.Attribute> m_attributeList;

        // Constructor
        public AttributeControl(List<Home.Anim.Repertoire.Attribute> alist)
        {
            m_attributeList = alist;
            // Increase the control's font size for stupid people like me
            Font = new System.Drawing.Font(Font.FontFamily, 10.0F);

            // The font is set before InitializeComponent, and the child controls pick up the
            // 10-point size from this control.
            InitializeComponent();

            PopulateControl();
        }

        private void PopulateControl()
        {
            // A null list leaves the view empty rather than throwing.
            if (m_attributeList == null) return;

            
            foreach (Home.Anim.Repertoire.Attribute attrib in m_attributeList)
            {
                string[] fields = { attrib.Name, attrib.Type.ToString().ToLower(), attrib.Value };
                ListViewItem item = new ListViewItem(fields);
                // The Tag links the row back to its Attribute, so delete and edit can find the
                // list entry.
                item.Tag = attrib;

                AttributeListView.Items.Add(item);
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            if (AttributeListView.SelectedItems.Count == 0)
                return;

            if (MessageBox.Show("Do you want to delete the selected items?", "Delete Items",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                foreach (ListViewItem item in AttributeListView.SelectedItems)
                {
                    // The row's Tag is removed from the backing list and the row from the view,
                    // which keeps the two in step.
                    m_attributeList.Remove(item.Tag as Home.Anim.Repertoire.Attribute);
                    AttributeListView.Items.Remove(item);
                }
            }
        }

        private void EditButton_Click(object sender, System.EventArgs e)
        {
            // Editing needs exactly one selected row, so zero or several rows do nothing.
            if (AttributeListView.SelectedItems.Count != 1)
                return;
                        
            Home.Anim.Repertoire.Attribute attrib = AttributeListView.SelectedItems[0].Tag as Home.Anim.Repertoire.Attribute;
            // The dialog edits a copy, so Cancel leaves the original untouched. Only on OK are
            // name, value and type copied back.
            Home.Anim.Repertoire.Attribute attribClone = new Home.Anim.Repertoire.Attribute( attrib );

            // Make a list of existing attributes so I can prevent duplicates (only an issue for some types)
            List<string> names = new List<string>();
            foreach (Home.Anim.Repertoire.Attribute a in m_attributeList)
            {
                // The list includes the edited attribute's own name, and AttributeForm keeps that
                // name selectable in edit mode.
                names.Add(a.Name);
            }

            AttributeForm af = new AttributeForm(attribClone, true, names);
            if (af.ShowDialog() == DialogResult.OK)
            {            
                attrib.Name = attribClone.Name;
                attrib.Value = attribClone.Value;
                attrib.Type = attribClone.Type;

                AttributeListView.SelectedItems[0].SubItems[0].Text = attrib.Name;
                AttributeListView.SelectedItems[0].SubItems[1].Text = attrib.Type.ToString();
                AttributeListView.SelectedItems[0].SubItems[2].Text = attrib.Value;
            }
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // Make a list of existing attributes so I can prevent duplicates (only an issue for some types)
            List<string> exists = new List<string>();
            foreach (Home.Anim.Repertoire.Attribute a in m_attributeList)
            {
                exists.Add(a.Name);
            }

            // Each attribute added through the form takes an unused preset name, so equal counts
            // mean none remain. With 5 presets and 5 attributes, the form would have nothing to
            // offer.
            if (m_attributeList.Count == RepertoireManager.Instance.GetAttributePresetNameList().Count)
            {
                MessageBox.Show("No other attributes are available.");
                return;
            }

            Home.Anim.Repertoire.Attribute attrib = new Home.Anim.Repertoire.Attribute();
            AttributeForm af = new AttributeForm(attrib, false, exists );
            if (af.ShowDialog() == DialogResult.OK)
            {
                m_attributeList.Add(attrib);
                
                string[] fields = { attrib.Name, attrib.Type.ToString(), attrib.Value };
                ListViewItem item = new ListViewItem(fields);
                item.Tag = attrib;

                AttributeListView.Items.Add(item);
            }
        }       
    }
}
