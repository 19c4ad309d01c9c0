/*
 * Lets the user choose a pick mode from a combo box on the Edit toolbar, and turns that choice
 * into two type lists: the types that may be picked and the types that must not be. Init collects
 * the mode keys from every IPickModePlugin, maps each key to its plugin and fills the combo box. A
 * selection change calls SetPickMode, which asks the owning plugin for both lists and raises
 * PickTypeChanged. FilterPath then uses the two lists to choose the object to pick from a hit
 * path. Setting PickMode only moves the combo box selection, so a mode change made that way also
 * runs through SetPickMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Games.Editors.Linears;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Games.Editors
{
    //---------------------------------------------------------------------
    public class PickModeService : PluginBase
    {
        // Set for tracking item list of the "Pick Mode" menu
        List<object> m_pickModes = new List<object>();

        // Name of the pick mode requested by the current tool
        object m_currentPickMode = string.Empty;

        // List of types to be picked.  Can't be an observableCollection since it's exposed publicly an
        // paramerized methods is stupid slow.
        List<Type> m_pickTypes = new List<Type>();
        /// <summary>
        /// Types that end a FilterPath walk when met; SetPickMode fills this list from the plugin's
        /// non-pickable types.
        /// </summary>
        List<Type> m_dontPickTypes = new List<Type>();

        //---------------------------------------------------------------------
        // Initializes service

        protected override bool Init(PluginDictionary plugins)
        {
            // Plugins are taken in the order GetPlugins yields them. That order sets the order of
            // the combo box items, and the first key of the first plugin with modes becomes the
            // initial mode.
            IEnumerable<IPickModePlugin> pickModePlugins = plugins.GetPlugins<IPickModePlugin>();
            foreach (IPickModePlugin pickModePlugin in pickModePlugins)
            {
                m_pickModes.AddRange(pickModePlugin.PickModes);
                foreach (object pickModeKey in pickModePlugin.PickModes)
                {
                    // A key offered by two plugins appears twice in the combo box but maps to the
                    // later plugin, because this assignment overwrites the earlier entry.
                    m_plugins[pickModeKey] = pickModePlugin;
                }
            }

            // With no pick modes, no combo box is created, m_pickModeComboBox stays null and the
            // pick lists stay empty.
            if (m_pickModes.Count > 0)
            {
                m_pickModeComboBox = new ToolStripComboBox();
                m_pickModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                m_pickModeComboBox.Name = "Pick Mode";
                // The handler is attached before the items are added. Selecting index 0 below
                // therefore raises SelectedIndexChanged and runs SetPickMode for the first mode.
                m_pickModeComboBox.SelectedIndexChanged += pickModeComboBox_SelectedIndexChanged;

                m_pickModeComboBox.Items.AddRange(m_pickModes.ToArray());
                m_pickModeComboBox.SelectedIndex = 0;

                ICommandService commandService = plugins.GetPlugin<ICommandService>();
                MenuInfo.Edit.ToolStrip.Items.Add(m_pickModeComboBox);

                // Set initial selected pick mode
                SetPickMode(m_pickModes[0]);
            }

            // Register settings for pick mode (doesn't maintain any data across sessions,
            // it will be whatever the pick mode is on closing.
            RegisterSettings(plugins);

            return base.Init(plugins);
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Gets or sets list of pickable types</summary>
        public ICollection<Type> PickTypes
        {
            get
            {
                return m_pickTypes;
            }
            set
            {
                // The event is raised only when the content differs. Example: with a current list
                // of {A, B} and a value of {B, A}, the counts match and both are found, so nothing
                // is copied and no event fires. A null value empties a non-empty list and fires
                // the event. The value is copied into the existing list, so the caller's
                // collection is not kept.
                bool raise = false;
                if (value == null)
                {
                    if (m_pickTypes.Count != 0)
                    {
                        raise = true;
                    }
                }
                else if (m_pickTypes.Count != value.Count)
                {
                    raise = true;
                }
                else
                {
                    // Same size.  Make sure all entries are the same
                    raise = false;
                    foreach (Type valueType in value)
                    {
                        if (!m_pickTypes.Contains(valueType))
                        {
                            raise = true;
                            break;
                        }
                    }
                }

                if (raise)
                {
                    m_pickTypes.Clear();
                    if (value != null)
                    {
                        foreach (Type valueType in value)
                        {
                            m_pickTypes.Add(valueType);
                        }
                    }

                    // This also recomputes RenderControlPoints before any listener runs.
                    OnPickTypeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets list of types that must not be picked</summary>
        public ICollection<Type> DontPickTypes
        {
            get
            {
                return m_dontPickTypes;
            }
            set
            {
                // Same comparison and copy as PickTypes, applied to the do-not-pick list. Both
                // setters raise the same PickTypeChanged event.
                bool raise = false;
                if (value == null)
                {
                    if (m_dontPickTypes.Count != 0)
                    {
                        raise = true;
                    }
                }
                else if (m_dontPickTypes.Count != value.Count)
                {
                    raise = true;
                }
                else
                {
                    // Same size.  Make sure all entries are the same
                    raise = false;
                    foreach (Type valueType in value)
                    {
                        if (!m_dontPickTypes.Contains(valueType))
                        {
                            raise = true;
                            break;
                        }
                    }
                }

                if (raise)
                {
                    m_dontPickTypes.Clear();
                    if (value != null)
                    {
                        foreach (Type valueType in value)
                        {
                            m_dontPickTypes.Add(valueType);
                        }
                    }

                    OnPickTypeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Static, so every PickModeService instance shares it. It records whether the pick list
        /// last reported through OnPickTypeChanged contains IControlPoint.
        /// </summary>
        static bool s_renderControlPoints = false;
        /// <summary>
        /// Gets whether to render control points</summary>
        public static bool RenderControlPoints
        {
            get { return s_renderControlPoints; }
        }

        /// <summary>
        /// Event to say that pick types have changed</summary>
        public event EventHandler PickTypeChanged;

        /// <summary>
        /// Gets and sets current pick mode.  Strings are OK to use as pick mode keys</summary>
        public string PickMode
        {
            get
            {
                // A key that isn't a string reads back as an empty string, as does a mode that has
                // never been set.
                return m_currentPickMode as string ?? string.Empty;
            }
            set
            {
                // Unknown keys are ignored. A known key is applied only by moving the combo box
                // selection, and the SelectedIndexChanged handler then calls SetPickMode; with no
                // combo box, the value has no effect.
                IPickModePlugin pickModePlugin;
                m_plugins.TryGetValue(value, out pickModePlugin);
                if (pickModePlugin != null)
                {
                    if (m_pickModeComboBox != null)
                        m_pickModeComboBox.SelectedItem = value;
                }
            }
        }

        // Find the best match in the path, given current settings.
        public object FilterPath(IEnumerable path)
        {
            // Walks the path in order and returns the first DomObject that can expose one of the
            // pickable types. Entries that are not DomObjects are skipped.
            ICollection<Type> pickTypes = PickTypes;
            ICollection<Type> dontPickTypes = DontPickTypes;

            object match = null;
            foreach (object obj in path)
            {
                DomObject domObject = obj as DomObject;
                if (domObject != null)
                {
                    // The exclusion test comes first, so an object matching both lists is never
                    // picked. Any match also stops the walk, so reaching this break means nothing
                    // has matched yet and null is returned. Example: for a path [a, b, c] where a
                    // matches neither list, b is excluded and c is pickable, the result is null.
                    if (dontPickTypes.Count > 0 && DomInterfaceRegistry.CanCreateInterface(domObject, dontPickTypes))
                    {
                        // hit an object we shouldn't pick, so break out now with whatever we have
                        break;
                    }

                    if (DomInterfaceRegistry.CanCreateInterface(domObject, pickTypes))
                    {
                        match = domObject;
                        break;
                    }
                }
            }

            // Null when the path is empty, or when no pickable object comes before an excluded
            // one.
            return match;
        }

        /// <summary>
        /// Safely raises PickTypeChanged event</summary>
        protected virtual void OnPickTypeChanged(EventArgs e)
        {
            // The flag is set before the handlers run, so they can read the new value through
            // RenderControlPoints. It depends only on the pick list.
            s_renderControlPoints = m_pickTypes.Contains(typeof(IControlPoint));
            EventHandler handler = PickTypeChanged;
            if (handler != null)
                handler(this, e);
        }

        private void RegisterSettings(PluginDictionary plugins)
        {
            ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
            // Binds the PickMode property under a fixed Guid with the settings service. A stored
            // key that no plugin offers is then ignored by PickMode's setter.
            settingsService.RegisterSettings(
                new Guid("{CDCFCB59-2A6C-4c5a-9A05-47C7FA086AD2}"),
                new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    new BoundPropertyDescriptor(this, "PickMode", "PickMode", null, null)
                })
                );

        }

        void pickModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is one of the keys from m_pickModes, so the lookup in SetPickMode finds
            // its plugin.
            SetPickMode(m_pickModeComboBox.SelectedItem);
        }

        private void SetPickMode(object value)
        {
            // The key must be in m_plugins; otherwise the dictionary indexer throws
            // KeyNotFoundException. Here it is only called with combo box items and the first
            // mode, all taken from the plugins' key lists.
            IPickModePlugin pickModePlugin = m_plugins[value];
            m_currentPickMode = value;

            ICollection<Type> pickableTypes = pickModePlugin.GetPickableTypes(value);

            // Unlike the property setters, which compare first, this replaces both lists outright
            // and raises the event once at the end. Handlers therefore see the new pick and
            // non-pick lists together.
            m_pickTypes.Clear();
            foreach (Type pType in pickableTypes)
            {
                m_pickTypes.Add(pType);
            }


            ICollection<Type> nonPickableTypes = pickModePlugin.GetNonPickableTypes(value);
            m_dontPickTypes.Clear();
            foreach (Type nonPType in nonPickableTypes)
            {
                m_dontPickTypes.Add(nonPType);
            }

            OnPickTypeChanged(EventArgs.Empty);
        }

        #region ===  private variables  ===

        /// <summary>
        /// Null when no plugin offers a pick mode; PickMode's setter checks for this.
        /// </summary>
        ToolStripComboBox m_pickModeComboBox;

        /// <summary>
        /// Maps each pick-mode key to the plugin that offered it, so SetPickMode and the PickMode
        /// setter can find the plugin for a mode.
        /// </summary>
        IDictionary<object, IPickModePlugin> m_plugins = new Dictionary<object, IPickModePlugin>();

        #endregion
    }
}
