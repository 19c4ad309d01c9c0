/*
 * Exposes scene editor settings and registers two of them with the settings service. DeveloperSelf
 * keeps a file name in a field, and RenderSoundVolumes keeps a flag in a field. Mode holds no
 * state of its own: it reads and changes the current mode through the mode plugin. Init runs with
 * the plugin dictionary and registers DeveloperSelf and Mode as user settings. It also registers
 * them under a fixed GUID.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Pridaren.Dom.Editors;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Editors;
using SceneEditor.Internal;
using Pridaren.Controls;
using SceneEditor.Modes;

namespace SceneEditor
{
    public class SceneEditorSettingsPlugin : PluginBase
    {
        [DefaultValue( "HomeDeveloper.self" )]
        public string DeveloperSelf
        {
            get { return m_developerSelf; }
            set { m_developerSelf = value; }
        }
        
        [DefaultValue( true )]
        public bool RenderSoundVolumes
        {
            get { return m_renderSoundVolumes; }
            set { m_renderSoundVolumes = value; }
        }

        [DefaultValue( AvailableModes.Design )]
        public AvailableModes Mode
        {
            get
            {
                // Reads the live mode on each call, so the value shown always follows the mode
                // plugin's current mode.
                return LevelEditorApplication.Plugins.GetPlugin<SceneEditorModePlugin>().CurrentMode.Enum;
            }
            set
            {
                // Only Design and Audio map to a mode change; any other value is ignored and the
                // mode stays as it was.
                if ( value == AvailableModes.Design )
                {
                    LevelEditorApplication.Plugins.GetPlugin<SceneEditorModePlugin>().ChangeMode( "Design Mode" );
                }
                if ( value == AvailableModes.Audio )
                {
                    LevelEditorApplication.Plugins.GetPlugin<SceneEditorModePlugin>().ChangeMode( "Audio Mode" );
                }
            }
        }

        protected override bool Init( PluginDictionary plugins )
        {
            ISettingsService settings = plugins.GetPlugin<ISettingsService>();

            // The bound descriptors name the properties by string, so renaming DeveloperSelf or
            // Mode needs the same change here; RenderSoundVolumes is not in this list.
            PropertyDescriptor[] properties =
            {
                new BoundPropertyDescriptor(this, "DeveloperSelf", "Developer .self file", "Settings", "The executable file to launch when Launch button is pressed."),
               new BoundPropertyDescriptor(this, "Mode", "Default Mode", "Settings", null)
            };

            PropertyDescriptorCollection descriptorCollection = new PropertyDescriptorCollection( properties );
            settings.RegisterUserSettings( "Scene Editor Settings", descriptorCollection );
            // The same descriptor collection is registered a second time under this fixed GUID,
            // apart from the user settings registration.
            settings.RegisterSettings( new Guid( "{EDD4D864-E71A-4d76-BAF4-7903FAB09F7E}" ), descriptorCollection );

            return true;
        }

        /// <summary>
        /// Starts at the same file name that DefaultValue declares for DeveloperSelf.
        /// </summary>
        string m_developerSelf = "HomeDeveloper.self";
        private bool m_renderSoundVolumes;
    }
}
