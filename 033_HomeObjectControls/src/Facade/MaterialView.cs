/*
 * Shows one material as a group box titled with its type and shading group, both read from the
 * material's ObjectBag; map controls can be placed inside the box exposed by MapContainer.
 * Initialise must be called before the title binding can read the bag.
 */
namespace Home.Object.Controls.Facade
{
    using System;
    using System.Windows.Forms;

    public partial class MaterialView : UserControl
    {
        private ObjectBag _materialBag;
        private IObjectDef _objectDef;

        public String MaterialID
        {
            // Example: type "cloth" and shading group "outer" give "cloth(outer)".
            get { return MaterialType + "(" + MaterialShadingGroup + ")";}
        }

        public String MaterialType
        {
            get { return SafeObjectAccess.SafeGetBagString(_materialBag, "type", ""); }
            set { SafeObjectAccess.SafeSetBagString(_materialBag, "type", value); }
        }

        public String MaterialShadingGroup
        {
            get { return SafeObjectAccess.SafeGetBagString(_materialBag, "shadingGroup", ""); }
            set { SafeObjectAccess.SafeSetBagString(_materialBag, "shadingGroup", value); }
        }

        public String MaterialPath
        {
            get { return SafeObjectAccess.SafeGetBagString(_materialBag, "path", ""); }
            set { SafeObjectAccess.SafeSetBagString(_materialBag, "path", value); }
        }

        public GroupBox MapContainer
        {
            get { return this.groupBox1; }
        }

        public MaterialView()
        {
            InitializeComponent();
        }

        internal void Initialise(ObjectBag materialBag, IObjectDef objectDef)
        {
            // Both fields are set before binding groupBox1's Text to MaterialID, which reads
            // through _materialBag.
            _materialBag = materialBag;
            _objectDef = objectDef;

            this.groupBox1.DataBindings.Add(new Binding("Text", this, "MaterialID"));

        }
    }
}
