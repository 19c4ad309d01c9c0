using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;

namespace Home.ObjectEditor
    {
    /// <summary>
    /// Controls hosted within object editor
    /// </summary>
    public static class ObjectEditorControlHost
        {

        #region Variables

        /// <summary>
        /// List of controls our Control Host Client is aware of
        /// </summary>
        private static Dictionary<Type, ControlStatus> m_controls;

        /// <summary>
        /// Ref to the control host service
        /// </summary>
        private static IControlHostService m_controlService;

        /// <summary>
        /// Ref to the editor whose controls we are managing
        /// </summary>
        private static ControlHostClient m_controlClient;

        #endregion // Variables

        #region Properties

        /// <summary>
        /// Returns the ActiveControl within m_controlClient. Otherwise returns the last activecontrol
        /// </summary>
        public static Control ActiveOrLastActiveControl
            {
            // Falls back to the control that last lost focus when none is active; both can be null
            // before any activation. Every member here needs Initialize to have run first.
            get
                {
                if (m_controlClient.ActiveControl != null)
                    {
                    return m_controlClient.ActiveControl;
                    }
                else
                    {
                    return m_controlClient.LastActiveControl;
                    }
                }
            }
        /// <summary>
        /// Returns the active control within m_controlClient.
        /// </summary>
        public static Control ActiveControl
            {
            get { return m_controlClient.ActiveControl; }
            }

        /// <summary>
        /// Returns the 'LastActiveControl' as tracked by the ControlHost Client as a control
        /// </summary>
        public static Control LastActiveControl
            {
            get { return m_controlClient.LastActiveControl; }
            }

        #endregion // Properties

        #region Initialization

        /// <summary>
        /// Called once on creation of the editor
        /// </summary>
        public static void Initialize(IControlHostService controlService, DomDocumentEditor editor)
            {
            // Replaces the client and empties the registry. Controls registered before are dropped
            // from the registry but not unregistered from the service.
            m_controlService = controlService;
            m_controlClient = new ControlHostClient(editor);
            m_controls = new Dictionary<Type, ControlStatus>();
            }

        #endregion // Initialization

        #region Control Methods

        /// <summary>
        /// Register a new control.
        /// </summary>
        /// <param name="control">The control to register.</param>
        /// <param name="group">The group to add the control to.</param>
        public static void RegisterControl(Control control, StandardControlGroup group)
            {
            // Keyed by runtime type, so there is one control per type. Registering another control
            // of the same type replaces the entry, and the new entry starts hidden even if the old
            // one was shown.
            Type objType = control.GetType();

            if (m_controls.ContainsKey(objType))
                m_controls[objType] = new ControlStatus(control, m_controlClient, group);
            else
                m_controls.Add(objType, new ControlStatus(control, m_controlClient, group));
            }

        /// <summary>
        /// Retrieves a particular control from the collection of controls
        /// </summary>
        public static T GetControl<T>() where T : Control
            {
            // Looks up by exact type; asking for a base type does not find a control registered
            // under a derived type.
            Type objType = typeof(T);

            if (m_controls.ContainsKey(objType))
                return (T)m_controls[objType].Control;
            else
                return null;
            }

        /// <summary>
        /// Returns whether a controls is hidden or not
        /// </summary>
        public static bool IsHidden<T>() where T : Control
            {
            Type objType = typeof(T);

            // A type that was never registered counts as hidden.
            if (m_controls.ContainsKey(objType))
                return m_controls[objType].Hidden;
            else
                return true;
            }

        /// <summary>
        /// Show a control.
        /// </summary>
        public static void ShowControl<T>() where T : Control
            {
            ToggleControl<T>(true);
            }

        /// <summary>
        /// Hide a control.
        /// </summary>
        public static void HideControl<T>() where T : Control
            {
            ToggleControl<T>(false);
            }

        /// <summary>
        /// Toggle a control on or off in the control host service.
        /// </summary>
        /// <param name="on">Show or hide.</param>
        private static void ToggleControl<T>(bool on) where T : Control
            {
            // Unregistered types are ignored. The Hidden flag makes a repeated show or hide a
            // no-op, so a control is registered with the service at most once while shown.
            Type objType = typeof(T);

            if (m_controls.ContainsKey(objType))
                {
                ControlStatus status = m_controls[objType];

                if (on && status.Hidden)
                    {
                    m_controlService.RegisterControl(
                        status.Control, status.Group, status.ControlHostClient);
                    // undoes the Hide below and brings the control's tab to the front (without
                    // taking the focus, as m_controlService.Show would)
                    status.Control.Show();
                    TabPage page = status.Control.Parent as TabPage;
                    if (page != null)
                        ((TabControl)page.Parent).SelectedTab = page;
                    status.Hidden = false;
                    }
                else if (!on && !status.Hidden)
                    {
                    // The control is hidden before the service lets go of it.
                    status.Control.Hide();
                    m_controlService.UnregisterControl(status.Control);
                    status.Hidden = true;
                    }
                }
            }

        #endregion // Control Methods

        #region Control Host Client

        /// <summary>
        /// Control host client for Object Editor
        /// </summary>
        public class ControlHostClient : IControlHostClient
            {
            #region Variables

            private Control m_lastActiveControl;
            private DomDocumentEditor m_editor;
            private Control m_activeControl;

            #endregion // Variables

            #region Properties

            /// <summary>
            /// Returns the last active control. Used to setting up the correct commandcontext when the object 
            /// is closing to ensure that the panelcontrol doesnt complain about being passed a null focus
            /// </summary>
            public Control LastActiveControl
                {
                get { return m_lastActiveControl; }
                }

            /// <summary>
            /// Returns the active control. Used for copy and pasting to and from panelcontrols
            /// </summary>
            public Control ActiveControl
                {
                get { return m_activeControl; }
                }

            #endregion

            #region Methods

            /// <summary>
            /// Constructor
            /// </summary>
            public ControlHostClient(DomDocumentEditor editor)
                {
                m_editor = editor;
                }

            /// <summary>
            /// Called when a control has been focused and hopefully also referenced by the control host service!
            /// </summary>
            public void Activate(Control control)
                {
                // The editor is activated on every focus change so it tracks the focused control.
                m_activeControl = control;
                m_editor.Activate(control);
                }

            /// <summary>
            /// Called when a control has lost focus
            /// </summary>
            public void Deactivate(Control control)
                {
                // Whatever was active becomes the last active control, whichever control is passed
                // in. This keeps a non-null control available while the object closes.
                m_lastActiveControl = m_activeControl;
                m_activeControl = null;
                }

            /// <summary>
            /// Called when a Panelcontrol closes (household, stage browser are PanelControls so are subject to using this)
            /// and also when the object closes.
            /// </summary>
            public bool Close(Control control)
                {
                // Closing always succeeds; the editor is only told to deactivate the control.
                m_editor.Deactivate(control);
                return true;
                }

            #endregion
            }

        #endregion

        #region Control Status class

        /// <summary>
        /// A class used by the host to relate a control to a group and keep track of the hidden
        /// property.
        /// </summary>
        class ControlStatus
            {
            public Control Control;
            public StandardControlGroup Group;
            public bool Hidden;

            /// <summary>
            /// Control host client that is parent to this ControlHostClient. In this case, the Object Editor's control host client
            /// </summary>
            public IControlHostClient ControlHostClient;

            /// <summary>
            /// Constructor
            /// </summary>
            public ControlStatus(Control control, IControlHostClient controlhostClient, StandardControlGroup group)
                {
                Control = control;
                // Starts hidden, so the control reaches the host service only through ShowControl.
                Hidden = true;
                ControlHostClient = controlhostClient;
                Group = group;
                }
            }

        #endregion
        }
    }
