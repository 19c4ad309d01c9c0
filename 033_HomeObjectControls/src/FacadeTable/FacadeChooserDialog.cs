/*
 * Dialog hosting a FacadeChooser for one object, with an OK button that closes it with
 * DialogResult.OK. Attach infers the object type from the object's components: "furniture" takes
 * precedence over "clothing", and anything else counts as Decoration. It then initialises the
 * chooser. An unknown uuid leaves the chooser empty.
 */
using System;
using System.Windows.Forms;
using Home.Dcc.Object;
using Home.Object;
using Home.Object.Controls;

namespace Home.Object.Controls.FacadeTable
{
    public partial class FacadeChooserDialog : Form
    {
        public FacadeChooserDialog()
        {
            InitializeComponent();
        }

        public void Attach(Uuid uuid, SceneInfo sceneInfo)
        {
            IObjectDef objectDef = ObjectManager.Instance.GetObject(uuid);

            if (objectDef == null)
            {
                return;
            }

            ObjectType objectType = ObjectType.Decoration;

            if (objectDef.Components.ContainsKey("furniture"))
            {
                objectType = ObjectType.Furniture;
            }
            else if (objectDef.Components.ContainsKey("clothing"))
            {
                objectType = ObjectType.Clothing;
            }

            if (uuid != null)
            {
                objectView1.Init(uuid, objectType, sceneInfo);
            }   
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
