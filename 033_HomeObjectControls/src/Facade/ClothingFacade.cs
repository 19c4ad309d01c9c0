/*
 * Edits the clothing data of one object through a group of combo boxes. Attach looks the object up
 * by uuid and needs a "clothing" component; if either is missing, the control disables and hides
 * itself. Otherwise the combo boxes are bound to the ClothingType and ClothingRig properties.
 * Those properties read and write the object's component and metadata through SafeObjectAccess,
 * and a type change goes through ClothingObjectHandler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Home.Dcc.Object.Handlers;
using Home.Editors;
using Home.Object;
using Home.Object.Controls.FacadeTable;

namespace Home.Object.Controls.Facade
{
    public partial class ClothingFacade : UserControl, IObjectFacade
    {
        public ClothingFacade()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both fields stay null until Attach succeeds. The property accessors need them set;
        /// ClothingRig reads _objectDef.Metadata directly.
        /// </summary>
        private ObjectComponent _clothingComponent;
        private Home.Object.IObjectDef _objectDef;

        public string ClothingName
        {
            get
            {
                return SafeObjectAccess.SafeGetComponentString( _clothingComponent, "name", "*Name not found*" );
            }
            set
            {
                SafeObjectAccess.SafeSetComponentString( _clothingComponent, "name", value );
            }
        }

        public string ClothingType
        {
            get
            {
                return SafeObjectAccess.SafeGetComponentString( _clothingComponent, "type", "*Type not found*" );
            }
            set
            {
                // The type is not written straight into the component; the handler applies the
                // chosen component to the whole object definition.
                new ClothingObjectHandler().SetCharacterComponent( _objectDef, value );
            }
        }

        public string ClothingRig
        {
            get
            {
                return SafeObjectAccess.SafeGetMetaDataString( _objectDef.Metadata, "rigs", "Rig not found" );
            }
            set
            {
                SafeObjectAccess.SafeSetMetaDataString( _objectDef.Metadata, "rigs", value );
            }
        }

        /// <summary>
        /// Returns false when the uuid resolves to no object or to one without a "clothing"
        /// component. In the first case _objectDef is left null.
        /// </summary>
        private bool InitializeMembers( Uuid uuid )
        {
            _objectDef = ObjectManager.Instance.GetObject( uuid );
            if( _objectDef == null )
            {
                return false;
            }

            if( !_objectDef.Components.ContainsKey( "clothing" ) )
            {
                return false;
            }

            _clothingComponent = _objectDef.Components["clothing"];

            return true;
        }

        internal void InitializeBindings()
        {
            string configFilename = Core.PathUtils.GetToolsRoot() + "/Config/Localisation.xml";
            // The localiser is initialised again, with English, on every call, using the
            // Localisation.xml file under the tools root.
            global::Localisation.Localiser.Init( configFilename, "English" );

            List<KeyValuePair<string, string>> clothingTypeValues = global::Localisation.Localiser.GetLocalisationPairs( "ObjectOptions", "Component", Home.Dcc.Object.Ids.Ids.GetComponentIds() );
            BindingHelper.BindComboBox( componentComboBox, this, "ClothingType", clothingTypeValues );
            // The rig list holds two fixed id strings, paired in order with the labels Male and
            // Female.
            BindingHelper.BindComboBox( rigComboBox, this, "ClothingRig",
                new string[] { "00000000-00000000-00000010-00000000", "00000000-00000000-00000010-00000001" },
                new string[] { "Male", "Female" } );

        }

        #region IObjectFacade Members

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// IObjectFacade reference.
        /// </summary>
        void IObjectFacade.Attach( Uuid uuid, Home.Dcc.Object.SceneInfo sceneInfo )
        {
            if( !InitializeMembers( uuid ) )
            {
                this.Enabled = false;
                this.Visible = false;
                return;
            }

            InitializeBindings();
        }

        #endregion
    }
}
