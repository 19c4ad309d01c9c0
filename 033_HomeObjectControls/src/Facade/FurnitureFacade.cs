/*
 * Gives the furniture panel its behaviour. The Category and Appliance properties read and write
 * the object's "furniture" metadata and the "appliance" value of its furniture component. Two
 * check boxes add or remove the "active" component and the "safe_volume" collision resource it
 * refers to. Attach looks up the object by id, binds both combo boxes to those properties by name,
 * syncs the check boxes and then hooks their handlers. Each handler writes its change and re-reads
 * the object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Home.Editors;
using Home.Dcc.Object;
using Home.Object.Controls.FacadeTable;

namespace Home.Object.Controls.Facade
{
    public partial class FurnitureFacade : UserControl, IObjectFacade
    {
        public FurnitureFacade()
        {
            InitializeComponent();
        }

        private ObjectComponent _furnitureComponent;
        private Home.Object.IObjectDef _objectDef;
        private SceneInfo _sceneInfo;

        public string Appliance
        {
            get
            {
                // Reads and writes go through SafeObjectAccess; the combo box binding finds this
                // property by its name, so renaming it breaks the binding.
                return SafeObjectAccess.SafeGetComponentString( _furnitureComponent, "appliance", "*appliance not found*" );
            }
            set
            {
                SafeObjectAccess.SafeSetComponentString( _furnitureComponent, "appliance", value );
            }
        }

        public string Category
        {
            get
            {
                // Category comes from the object's metadata under the "furniture" key rather than
                // from _furnitureComponent.
                return SafeObjectAccess.SafeGetMetaDataString( _objectDef.Metadata, "furniture", "Category not found" );
            }
            set
            {
                SafeObjectAccess.SafeSetMetaDataString( _objectDef.Metadata, "furniture", value );
            }
        }

        /// <summary>
        /// True only when the object has an "active" component whose safe_volume data is a
        /// non-empty string. A null object, a missing component or non-string data all give false.
        /// </summary>
        private static bool IsSafeVolumeSet( Home.Object.IObjectDef objectDef )
        {
            if( objectDef == null )
            {
                return false;
            }

            ObjectComponent active = objectDef.GetComponent( "active" );
            if( active == null )
            {
                return false;
            }

            String safeVolume = active.GetData( "safe_volume" ) as String;
            if( safeVolume == null || safeVolume == "" )
            {
                return false;
            }

            return true;
        }

        private static void SetSafeVolume( Home.Object.IObjectDef objectDef, SceneInfo sceneInfo, bool value )
        {
            string relPath;
            ObjectComponent active;

            // Enabling points a "collision" resource named safe_volume at active.hkx relative to
            // the scene. It then forces the active component and makes its safe_volume value name
            // that resource.
            if( value == true )
            {
                relPath = sceneInfo.GetRelativeFilename( "active.hkx" );

                SafeObjectAccess.ForceSetResource( objectDef, "safe_volume", "collision", relPath );

                active = SafeObjectAccess.ForceGetComponent( objectDef, "active" );
                active.SetValue( "safe_volume", "safe_volume" );
            }
            else
            {
                // The regex is anchored at both ends, so a resource called safe_volume_2 is left
                // alone.
                SafeObjectAccess.RemoveResources( objectDef, "collision", @"^safe_volume$" );

                active = objectDef.GetComponent( "active" );
                if( active != null )
                {
                    // The value is set to null instead of removing the component, so the object
                    // stays active while IsSafeVolumeSet returns false.
                    active.SetValue( "safe_volume", null );
                }
            }
        }

        private static void SetActive( Home.Object.IObjectDef objectDef, bool value )
        {
            if( value == true )
            {
                SafeObjectAccess.ForceGetComponent( objectDef, "active" );
            }
            else
            {
                ObjectComponent active = objectDef.GetComponent( "active" );
                if( active != null )
                {
                    objectDef.RemoveComponent( active );
                }
            }
        }

        /// <summary>
        /// Writing Checked raises CheckedChanged only when the value differs. After Active is
        /// unchecked and the component removed, the collision box falls to unchecked and its
        /// handler runs SetSafeVolume(false), which clears the resource as well.
        /// </summary>
        private void UpdateActiveCheckboxes()
        {
            activeCheckBox.Checked = ( _objectDef.GetComponent( "active" ) != null );
            activeCollisionCheckBox.Checked = IsSafeVolumeSet( _objectDef );
        }

        private void activeCheckBox_CheckedChanged( object sender, EventArgs e )
        {
            SetActive( _objectDef, activeCheckBox.Checked );

            UpdateActiveCheckboxes();
        }

        private void activeCollisionCheckBox_CheckedChanged( object sender, EventArgs e )
        {
            SetSafeVolume( _objectDef, _sceneInfo, activeCollisionCheckBox.Checked );

            UpdateActiveCheckboxes();
        }

        /// <summary>
        /// _objectDef is assigned even when the furniture component is missing; only the return
        /// value tells the caller that the lookup succeeded.
        /// </summary>
        private bool InitializeMembers( Uuid uuid )
        {
            _objectDef = ObjectManager.Instance.GetObject( uuid );
            if( _objectDef == null )
            {
                return false;
            }

            if( !_objectDef.Components.ContainsKey( "furniture" ) )
            {
                return false;
            }

            _furnitureComponent = _objectDef.Components["furniture"];

            return true;
        }


        internal void InitializeBindings()
        {
            string configFilename = Core.PathUtils.GetToolsRoot() + "/Config/Localisation.xml";
            global::Localisation.Localiser.Init( configFilename, "English" );

            List<KeyValuePair<string, string>> categoryValues = global::Localisation.Localiser.GetLocalisationPairs(
                                                                        "ObjectOptions",
                                                                        "Category",
                                                                        Home.Dcc.Object.Ids.Ids.GetFurnitureCategoryIds() );

            BindingHelper.BindComboBox( categoryComboBox,
                    this,
                    "Category",
                    categoryValues );

            List<KeyValuePair<string, string>> applianceValues = global::Localisation.Localiser.GetLocalisationPairs(
                                                                        "ObjectOptions",
                                                                        "Appliance",
                                                                        Home.Dcc.Object.Ids.Ids.GetFurnitureApplianceIds() );
                        

            //Disable lamp as appliance value if 3Ds
            if( ( _sceneInfo != null ) && ( string.Equals( _sceneInfo.SceneExt, "max", StringComparison.InvariantCultureIgnoreCase ) ) )
            {
                // Only the first pair keyed "lamp" (case ignored) is removed. Breaking straight
                // after Remove avoids continuing an enumeration over a changed list, which would
                // throw.
                foreach( KeyValuePair<string, string> kvp in applianceValues )
                {
                    if( string.Equals( kvp.Key, "lamp", StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        applianceValues.Remove( kvp );
                        break;
                    }
                }
            }

            BindingHelper.BindComboBox( applianceComboBox,
                    this,
                    "Appliance",
                    applianceValues );            
        }

        #region IObjectFacade Members

        void IObjectFacade.Attach( Uuid uuid, SceneInfo sceneInfo )
        {
            _sceneInfo = sceneInfo;
            // On failure the panel is hidden and disabled, and no bindings or handlers are set up.
            if( !InitializeMembers( uuid ) )
            {
                this.Enabled = false;
                this.Visible = false;
                return;
            }

            InitializeBindings();
            // Syncing before the handlers are attached keeps the initial Checked values from being
            // written back to the object.
            UpdateActiveCheckboxes();

            activeCheckBox.CheckedChanged += new EventHandler( activeCheckBox_CheckedChanged );
            activeCollisionCheckBox.CheckedChanged += new EventHandler( activeCollisionCheckBox_CheckedChanged );

            // Pre-validation checks.
            if( activeCollisionCheckBox.Checked == false )
            {
                // Without scene info there is no path to test, so the box is disabled.
                if( sceneInfo == null )
                {
                    activeCollisionCheckBox.Enabled = false;
                    return;
                }

                string collisionFilename = sceneInfo.GetRelativeFilename( "active.hkx" );
                // An unchecked box is enabled only if active.hkx exists under the project root's
                // Build folder. A box that is already checked skips this test, so the volume can
                // still be cleared.
                collisionFilename = Path.Combine( Core.PathUtils.GetProjectRoot() + "Build/", collisionFilename );

                FileInfo fileInfo = new FileInfo( collisionFilename );
                activeCollisionCheckBox.Enabled = fileInfo.Exists;
            }
        }
        #endregion
    }
}
