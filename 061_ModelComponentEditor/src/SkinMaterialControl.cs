/*
 * Shows a skin material's type as a drop-down filled from Material.SkinTypes and writes the chosen
 * entry back to the material's Name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CharacterComponent;

namespace ModelComponentEditor
{
    public partial class SkinMaterialControl : UserControl
    {
        //
        // Fields
        //
        private Material material;
        
        public SkinMaterialControl(Material mtl)
        {
            InitializeComponent();
            // The material is stored before SelectedItem is set, because that assignment can raise
            // SelectedIndexChanged, whose handler writes to it.
            this.material = mtl;
            
            this.skinTypeComboBox.Items.Clear();
            this.skinTypeComboBox.Items.AddRange(Material.SkinTypes);
            // Preselects the current name. A name not in SkinTypes leaves the list with no
            // matching selection.
            this.skinTypeComboBox.SelectedItem = this.material.Name;
        }

        //
        // Event handlers
        //
        private void skinTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each selection immediately replaces the material's Name.
            this.material.Name = (string)this.skinTypeComboBox.SelectedItem;
        }
    }
}
