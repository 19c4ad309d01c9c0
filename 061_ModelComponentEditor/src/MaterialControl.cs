using System;
using System.Drawing;
using System.Windows.Forms;

using CharacterComponent;

namespace ModelComponentEditor
{
    /// <summary>
    /// One row per map of a material that is not skin: its colour, normal and specular map files,
    /// relative to the build folder. An edited path is written back to the material when the box
    /// is left, which raises the component change that pushes the new textures.
    /// </summary>
    public class MaterialControl : UserControl
    {
        private Material material;

        public MaterialControl(Material mtl)
        {
            this.material = mtl;

            this.SuspendLayout();
            this.AddMapRow("Colour Map:", () => mtl.ColourMap, v => mtl.ColourMap = v, 0);
            this.AddMapRow("Normal Map:", () => mtl.NormalMap, v => mtl.NormalMap = v, 1);
            this.AddMapRow("Specular Map:", () => mtl.SpecularMap, v => mtl.SpecularMap = v, 2);
            this.Name = "MaterialControl";
            this.Size = new Size(603, 81);
            this.ResumeLayout(false);
        }

        private void AddMapRow(string caption, Func<string> getMap, Action<string> setMap, int row)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(0, 3 + row * 27);
            label.Text = caption;

            TextBox mapTextBox = new TextBox();
            mapTextBox.Location = new Point(80, row * 27);
            mapTextBox.Size = new Size(400, 20);
            mapTextBox.Text = getMap();
            mapTextBox.Validated += delegate
            {
                if (mapTextBox.Text != getMap())
                    setMap(mapTextBox.Text);
            };

            this.Controls.Add(mapTextBox);
            this.Controls.Add(label);
        }
    }
}
