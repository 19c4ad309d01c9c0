using System;
using System.ComponentModel;
using Pridaren.Editors.Services;
using Pridaren.Editors.Plugins;

namespace Home.ObjectEditor
    {
    /// <summary>
    /// Settings user can change in the UI.
    /// </summary>
    class ObjectEditorSettings : PluginBase
        {
        #region Initialization


        /// <summary>
        /// Initializes the plugin by registering all the important parts.
        /// </summary>
        /// <param name="plugins">Dictionary containing plugins.</param>
        protected override bool Init(PluginDictionary plugins)
            {
            // The settings service must be present; this plugin registers with it unconditionally.
            ISettingsService settingsClient = plugins.GetPlugin<ISettingsService>();

            // Nothing to register
            PropertyDescriptor[] propertyDescriptors = new PropertyDescriptor[0];
            // An empty collection is registered under both the name and the fixed page Guid;
            // changing the Guid registers a different page.
            PropertyDescriptorCollection descriptorCollection = new PropertyDescriptorCollection(propertyDescriptors);

            // Register it in the UI
            settingsClient.RegisterUserSettings("ObjectEditorSettings", descriptorCollection);

            //Register the Page Guid with the static editor defaults
            settingsClient.RegisterSettings(new Guid("{4EBC9DA4-8AC4-4971-AD1C-DB1E2A8BE807}"), descriptorCollection);

            return base.Init(plugins);;
            }

        #endregion
        }
    }
