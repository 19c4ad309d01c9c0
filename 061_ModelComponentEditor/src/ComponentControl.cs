/*
 * Shows one character component as an editable row. The name text box is bound to the component
 * and the three LOD check boxes to the component's LodEnabled object, each through a BindingSource
 * whose designer DataSource is only a type. A panel below holds one control per material: a
 * SkinMaterialControl for materials of type "skin" and a MaterialControl for every other type.
 * Entering the control switches it to highlight colours and leaving restores the normal ones, so
 * the focused component stands out in the form's list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CharacterComponent;
using Component = CharacterComponent.Component;

namespace ModelComponentEditor
{
    public partial class ComponentControl : UserControl
    {
        //
        // Fields
        //
        private readonly Component component;
        
        public ComponentControl(Component cmp)
            : base()
        {
            // The binding sources are created here, so InitializeComponent must run before
            // anything is added to them.
            InitializeComponent();
            this.component = cmp;
            
            this.SuspendLayout();

            // The designer gave only a type as DataSource; adding the instance makes it the
            // current item that the bound text box reads and writes.
            this.componentBindingSource.Add(this.component);
            this.lodIndexBindingSource.Add(this.component.LodEnabled);
            
            Material[] materials = this.component.Materials;
            // Top-docked siblings are laid out from the end of the Controls collection backwards.
            // Adding materials in reverse puts materials[0] last in the collection and so at the
            // top of the panel.
            for (int mi = materials.Length-1; mi >= 0; mi--)
            {
                Material mtl = materials[mi];
                
                Control mtlControl = null;
                switch (mtl.Type)
                {
                    case "skin":
                        mtlControl = new SkinMaterialControl(mtl);
                        break;
                        
                    default:
                        mtlControl = new MaterialControl(mtl);
                        break;
                }
                
                mtlControl.Dock = DockStyle.Top;
                // TabIndex follows the array index, so tabbing runs in array order even though the
                // controls were added in reverse.
                mtlControl.TabIndex = mi;
                
                materialsPanel.Controls.Add(mtlControl);
            }
            
            this.ResumeLayout();
        }

        //
        // Properties
        //
        public Component Component
        {
            // Lets the owning form reach the model object behind a focused control.
            get
            {
                return this.component;
            }
        }
        
        //
        // Overrides
        //
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            
            this.BackColor = SystemColors.Highlight;
            this.ForeColor = SystemColors.HighlightText;
        }
        
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            
            this.BackColor = SystemColors.Control;
            this.ForeColor = SystemColors.ControlText;
        }
    }
}
