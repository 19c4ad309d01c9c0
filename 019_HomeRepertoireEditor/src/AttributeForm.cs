/*
 * A modal dialog lets the user pick an attribute name and value from the repertoire presets, then
 * writes the choice into the Attribute it was given. The name list is filled first and drives the
 * value list, and changing the name reloads the values. OK copies name, preset type and value into
 * the attribute. It closes with DialogResult.OK only when all three are found, and otherwise the
 * dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    public partial class AttributeForm : Form
    {
        Home.Anim.Repertoire.Attribute m_attribute;
        /// <summary>
        /// Names already used by attributes, which are left out of the name list.
        /// </summary>
        List<string> m_existingAttr;
        bool m_edit;

        // Constructor
        public AttributeForm(Home.Anim.Repertoire.Attribute attrib, bool edit, List<string> existingAttr )
        {
            m_edit = edit;
            m_attribute = attrib;
            m_existingAttr = existingAttr;

            InitializeComponent();
            
            if (m_edit)
                Text = "Edit Attribute";
            else
                Text = "Create Attribute";

            PopulatePresetNameComboBox();                                    
            // The handler is subscribed after the first fill, so the initial selection does not
            // fire it. PopulatePresetNameComboBox loads the first value list itself.
            PresetNameComboBox.SelectedIndexChanged += new EventHandler(PresetNameComboBox_SelectedIndexChanged);
        }

        private void PresetNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {           
            string name = PresetNameComboBox.SelectedItem as string;

            // Load New Preset Value Array
            PopulatePresetValueComboBox(name);            
        }

        // Populates PresetNameComboBox with entries from the repertoire
        void PopulatePresetNameComboBox()
        {
            PresetNameComboBox.Items.Clear();

            // Populate List with Values
            List<string> values = RepertoireManager.Instance.GetAttributePresetNameList();
            if (values.Count == 0) return;

            int selected = 0;
            // Transfer to UI Control and initialise to default value
            foreach (string s in values)
            {
                // In edit mode the attribute's own name stays listed and selected even though it
                // is in the existing list. Example: with presets A, B, C and existing A, B,
                // editing B gives items B, C with B selected, while adding gives only C.
                if (m_edit)
                {
                    // Only add attrib name if it doesn't already exist
                    if (s == m_attribute.Name)
                    {
                        PresetNameComboBox.Items.Add(s);
                        selected = PresetNameComboBox.Items.Count - 1;
                    }
                    else if (!m_existingAttr.Contains(s))
                    {
                        PresetNameComboBox.Items.Add(s);
                    }                   
                }
                else if (!m_existingAttr.Contains(s))
                {
                    PresetNameComboBox.Items.Add(s);
                }
            }
            // If every name is taken, nothing is selected and OK will not close the dialog.
            if (PresetNameComboBox.Items.Count == 0) return;

            PresetNameComboBox.SelectedIndex = selected;
            PopulatePresetValueComboBox(PresetNameComboBox.SelectedItem as string);
        }

        // populates PresetValueComboBox with entries from the repertoire
        void PopulatePresetValueComboBox(string attrName)
        {
            PresetValueComboBox.Items.Clear();

            // Populate List with Values
            List<string> values = new List<string>();
            if (!RepertoireManager.Instance.GetAttributePresetValues(attrName, values)) return;
            if (values.Count == 0) return;

            // Transfer to UI Control and initialise to default value            
            foreach( string s in values)
            {
                PresetValueComboBox.Items.Add(s);
            }
            
            // Edit mode keeps the current value when it is still a preset, and otherwise the first
            // value is chosen.
            if (m_edit && values.Contains(m_attribute.Value))
            {
                PresetValueComboBox.SelectedIndex = values.IndexOf(m_attribute.Value);
            }
            else
            {
                PresetValueComboBox.SelectedIndex = 0;                
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Fields are written before each check, so an early return leaves the attribute partly
            // changed while the dialog stays open.
            m_attribute.Name = PresetNameComboBox.SelectedItem as string;
            if (m_attribute.Name == null)
                return;

            if (!RepertoireManager.Instance.GetAttributePresetType(m_attribute.Name, out m_attribute.Type))
                return;

            m_attribute.Value = PresetValueComboBox.SelectedItem as string;
            if (m_attribute.Value == null)
                return;
                    
            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        private void AbortButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
