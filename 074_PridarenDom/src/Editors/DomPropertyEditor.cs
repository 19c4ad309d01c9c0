using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Pridaren.Controls;
using Pridaren.Controls.PropertyEditing;
using Pridaren.Dom.Editors.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Selection;
using Pridaren.Editors.Services;

using Pridaren.Collections;
using Pridaren.Editors.Models;

using PropertyGrid = Pridaren.Controls.PropertyEditing.PropertyGrid;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// DOM property editor, used for setting properties on the currently selected DomNode(s).
    /// A PropertyGrid object may be passed to the constructor; otherwise one is created in Init().</summary>
    public class DomPropertyEditor : DomEditor, Pridaren.Editors.Services.ICommandPlugin, ICommandClient, IDisposable
    {
        /// <summary>
        /// Constructor with default host name and StandardControlGroup</summary>
        public DomPropertyEditor()
            : this(Localization.Properties, StandardControlGroup.Left)
        {
        }

        /// <summary>
        /// Constructor with host name and StandardControlGroup</summary>
        /// <param name="name">Name of property grid</param>
        /// <param name="controlGroup">Control group for property grid</param>
        public DomPropertyEditor(string name, StandardControlGroup controlGroup)
            : this(name, controlGroup, null)
        {
        }

        /// <summary>
        /// Property grid constructor with host name, StandardControlGroup, and property grid</summary>
        /// <param name="name">Name of property grid</param>
        /// <param name="controlGroup">Control group for property grid</param>
        /// <param name="propertyGrid">Property grid to use, or null to create one in Init()</param>
        public DomPropertyEditor(string name, StandardControlGroup controlGroup, PropertyGrid propertyGrid)
        {
            // The grid is stored as given. Init creates a default grid only when this is still
            // null, so a supplied grid keeps its own mode.
            m_name = name;
            m_controlGroup = controlGroup;
            m_propertyGrid = propertyGrid;
        }

        /// <summary>
        /// Property grid constructor with host name, StandardControlGroup, and PropertyGridMode</summary>
        /// <param name="name">Name of property grid</param>
        /// <param name="controlGroup">Control group for property grid</param>
        /// <param name="propertyGridMode">Mode for property grid</param>
        public DomPropertyEditor(string name, StandardControlGroup controlGroup, PropertyGridMode propertyGridMode)
        {
            m_name = name;
            m_controlGroup = controlGroup;
            // The grid already exists, so Init will not replace it and only assigns its name and
            // handlers.
            m_propertyGrid = new PropertyGrid(propertyGridMode);
        }

        /// <summary>
        /// Gets property grid used to view properties</summary>
        public PropertyGrid PropertyGrid
        {
            get { return m_propertyGrid; }
        }

        /// <summary>
        /// Custom context menu event, which is raised before the context menu is displayed</summary>
        [Obsolete("use GetPopupCommandTags to customize  context menu")]
        public event EventHandler<CustomContextMenuEventArgs> ContextMenuDisplaying;

        /// <summary>
        /// Initializes the property editor, given the plugins</summary>
        /// <param name="plugins">Plugin dictionary</param>
        /// <returns>True iff the initialization succeeded</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // When base initialization fails, nothing is registered and no grid or timers are
            // created.
            if (base.Init(plugins))
            {
                m_controlHostService = plugins.GetPlugin<IControlHostService>();

                m_commandService = plugins.GetPlugin<ICommandService>();

                // The grid is null here only when a constructor received null for it.
                if (m_propertyGrid == null)
                {
                    m_propertyGrid = new PropertyGrid();
                }

                // The name is applied in Init, so it overwrites any name a supplied grid already
                // had.
                m_propertyGrid.Name = m_name;

                // context menu is shown on mouse up
                m_propertyGrid.MouseUp += propertyGrid_MouseUp;

                // The refresh timer only updates values on the current binding. Invalidate checks
                // whether the bind timer is enabled to skip a refresh while a rebind is pending.
                m_refreshGuard = new UpdateGuardTimer(m_propertyGrid, 10, true);
                m_refreshGuard.Update += refreshGuard_Update;

                m_bindGuard = new UpdateGuardTimer(m_propertyGrid, 10, true);
                m_bindGuard.Update += bindGuard_Update;


                // register the control and its settings
                m_controlHostService.RegisterControl(m_propertyGrid, m_controlGroup, this);

                // Saved grid settings are registered under this fixed Guid. Keep it unchanged so
                // settings stored earlier are found again.
                ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
                settingsService.RegisterSettings(
                    new Guid("{FD6D47E0-CE3C-11DD-AD8B-0800200C9A66}"),
                    new System.ComponentModel.PropertyDescriptorCollection(
                        new System.ComponentModel.PropertyDescriptor[] { new Pridaren.Editors.PropertyEditing.BoundPropertyDescriptor(m_propertyGrid, "Settings", "Settings", "", "") }
                    )
                );


                // register reset commands
                CommandServices.RegisterCommand(m_commandService,
                    Command.ResetCurrent, null, null, Localization.ResetCurrent, Localization.ResetCurrentProperty, this);

                // All four commands are registered with this editor as the client, so CanDoCommand
                // and DoCommand receive their tags.
                CommandServices.RegisterCommand(m_commandService,
                    Command.ResetAll, null, null, Localization.ResetAll, Localization.ResetAllProperties, this);

                //register copy/paste
                CommandServices.RegisterCommand(m_commandService,
                    Command.Copy, null, null, Localization.CopyProperty, Localization.CopyProperty, this);
                CommandServices.RegisterCommand(m_commandService,
                    Command.Paste, null, null, Localization.PasteProperty, Localization.PasteProperty, this);

                return true;
            }
            return false;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes of object resources</summary>
        public void Dispose()
        {
            // This assumes Init has run, because both timers are created only there.
            m_propertyGrid.Dispose();
            m_bindGuard.Dispose();
            m_refreshGuard.Dispose();
        }

        #endregion

        /// <summary>
        /// Unbinds property editor from the context</summary>
        protected override void Unbind()
        {
            // These must mirror the handlers added in Bind. Otherwise each rebind would add
            // another set of recorder handlers.
            Context.Recorder.CommandBegan -= Recorder_CommandBegan;
            Context.Recorder.CommandCancelled -= Recorder_CommandCancelled;                    
            Context.Recorder.CommandEnding -= Recorder_CommandEnding;

            // Binding to null empties the grid while no context is bound.
            m_propertyGrid.Bind(null);
        }
        
        /// <summary>
        /// Binds property editor to the context</summary>
        protected override void Bind()
        {
            // The recorder events let Invalidate hold back refreshes until a logical command ends.
            Context.Recorder.CommandBegan += Recorder_CommandBegan;
            Context.Recorder.CommandCancelled += Recorder_CommandCancelled;            
            Context.Recorder.CommandEnding += Recorder_CommandEnding;

            // if UpdateDeferred is false, the itemselected event usually gets raised before the Bind()
            // but prior to OnContextSelectionChanged.
            // Therefore if Bind() happens after OnContextSelectionChanged, the property grid will 
            // be bound to the wrong selection until one more OnContextSelectionChanged event occurs.            
            m_bindGuard.RequestUpdateDeferred();
        }


        /// <summary>
        /// Handles "ContextSelectionChanged" events</summary>
        protected override void OnContextSelectionChanged()
        {
            // UpdateDeferred only chooses which kind of request is made. The rebind itself always
            // runs later, in bindGuard_Update.
            if (this.UpdateDeferred)
                m_bindGuard.RequestUpdateDeferred();
            else
                m_bindGuard.RequestUpdate();
        }

        #region IInstancingEditingContext Members

        /// <summary>
        /// Get list of selected objects that are supposed to be properties i.e. needing '.' paths
        /// This returns an empty array because this editor is not designed to take instanced properties.</summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            // This is one shared zero-length array. As an ICollection it is read-only, so adding
            // to it throws.
            get { return s_emptySelection; }
        }

        /// <summary>
        /// Gets or sets whether the property grid is rebound with a deferred update when the
        /// context selection changes, instead of immediately. Default value is true.</summary>
        public bool UpdateDeferred
        {
            get { return m_updateDeferred; }
            set { m_updateDeferred = value; }
        }

        /// <summary>
        /// By default, selection changes request a deferred rebind.
        /// </summary>
        private bool m_updateDeferred = true;

        #endregion

        /// <summary>
        /// Binds the property grid to the current selection in the selection context</summary>
        protected virtual void BindPropertyGrid()
        {
            // Without a context the grid is bound to null, which clears it.
            DomPropertyEditingContext bindingContext = null;
            if (Context != null)
                bindingContext = Context.GetPropertyEditingContext(SelectionKeys);                

            PropertyGrid.Bind(bindingContext);
        }

        #region AttributeEventArgs

        /// <summary>
        /// Handles DOM AttributeEvent</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">AttributeEventArgs object containing the event data</param>
        /// <remarks>Not calling the base class one</remarks>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            // Attribute changes go through Invalidate, so changes made inside a logical command
            // cause only one refresh at its end.
            Invalidate();
        }

        #endregion

        #region ChildEventArgs

        /// <summary>
        /// Handles DOM ChildInserted event</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">ChildEventArgs object containing the event data</param>
        /// <remarks>Not calling the base class one</remarks>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Handles DOM ChildRemoved event</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">ChildEventArgs object containing the event data</param>
        /// <remarks>Not calling the base class one</remarks>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region ValueEventArgs

        /// <summary>
        /// Handles DOM ValueEvent</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">ValueEventArgs object containing the event data</param>
        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region ICommandClient Members

        /// <summary>
        /// Returns whether this editor control can handle the given command</summary>
        /// <param name="commandTag">Command to test</param>
        public virtual bool CanDoCommand(object commandTag)
        {
            // Without a bound context every command is reported as unavailable.
            bool result = false;

            if (commandTag is Command)
            {
                if (Context != null)
                {
                    switch ((Command)commandTag)
                    {
                        case Command.ResetCurrent:
                            result = m_propertyGrid.CanResetCurrent;
                            break;
                        case Command.ResetAll:
                            result = true;
                            break;
                        case Command.Copy:
                            // Child collections can't be copied. Read-only properties can still be
                            // copied, because only Paste checks IsReadOnly.
                            result = m_propertyGrid.SelectedPropertyDescriptor != null &&
                                     !(m_propertyGrid.SelectedPropertyDescriptor is ChildCollectionPropertyDescriptor);
                            break;
                        case Command.Paste:
                            {
                                result = false;
                                // Paste needs a copied value, a selected writable property and at
                                // least one selected object. A null value that was copied is
                                // therefore never pastable.
                                if (m_propertyCopiedValue != null &&
                                    m_propertyGrid.SelectedPropertyDescriptor != null &&
                                    !m_propertyGrid.SelectedPropertyDescriptor.IsReadOnly)
                                {
                                    var hasSelection = Context.GetPropertyEditingContext(SelectionKeys);

                                    if (hasSelection.Selection.Length > 0)
                                    {
                                        var val = TryGetPastableValue(m_propertyCopiedObject, m_copiedPropertyDescriptor,
                                                                      m_propertyCopiedValue,
                                                                      hasSelection.LastSelected,
                                                                      m_propertyGrid.SelectedPropertyDescriptor);

                                        // A null result from TryGetPastableValue means the copied
                                        // value does not fit the selected property.
                                        result = (val != null ? true : false);
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the given command</summary>
        /// <param name="commandTag">Command to execute</param>
        public virtual void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                if (Context != null)
                {
                    switch ((Command)commandTag)
                    {
                        case Command.ResetCurrent:
                            // Resetting inside a logical command makes it one recorder step. The
                            // grid refresh waits for CommandEnding.
                            Context.Recorder.DoLogicalCommand(() => m_propertyGrid.ResetCurrent(), Localization.ResetProperty);
                            break;
                        case Command.ResetAll:
                            Context.Recorder.DoLogicalCommand(() => m_propertyGrid.ResetAll(), Localization.ResetAllProperties);
                            break;
                        case Command.Copy:
                            {
                                // Only the last selected object is read. Its value is taken at
                                // copy time, and the owner and descriptor are kept alongside it
                                // for the paste checks.
                                var ctx = Context.GetPropertyEditingContext(SelectionKeys);

                                m_propertyCopiedObject =
                                    ctx.LastSelected;
                                m_propertyCopiedValue =
                                    m_propertyGrid.SelectedPropertyDescriptor.GetValue(ctx.LastSelected);
                                m_copiedPropertyDescriptor = m_propertyGrid.SelectedPropertyDescriptor;
                            }
                            break;
                        case Command.Paste:
                            {
                                var currentProps = Context.GetPropertyEditingContext(SelectionKeys);

                                // The value is checked against the last selected object only, but
                                // it is written to every selected object within one logical
                                // command.
                                var val =
                                    TryGetPastableValue(m_propertyCopiedObject, m_copiedPropertyDescriptor,
                                                        m_propertyCopiedValue, currentProps.LastSelected,
                                                        m_propertyGrid.SelectedPropertyDescriptor);
                                // When the value does not fit, nothing is written and no command
                                // is recorded.
                                if (val != null)
                                    currentProps.DoLogicalCommand(() =>
                                                                 {
                                                                     foreach (var o in currentProps.Selection)
                                                                     {
                                                                         m_propertyGrid.SelectedPropertyDescriptor.
                                                                             SetValue(                                                                                 
                                                                                 o, val);
                                                                     }
                                                                 }
                                                            , Localization.PasteProperty);
                            }

                        break;
                        
                    }                    
                }
            }
        }

        /// <summary>
        /// Updates command, which allows an editor to override properties such as Text, Enabled, and Checked</summary>
        /// <param name="commandTag">Command tag</param>
        /// <param name="state">Command state to update</param>
        public void UpdateCommand(object commandTag, CommandState state)
        {
        }

        #endregion

        #region ICommandPlugin Members

        /// <summary>
        /// Activates the target.
        /// This function does nothing for DomPropertyEditor because 
        /// there is only one target property grid for each DomPropertyEditor object.</summary>
        /// <param name="target">Target</param>
        public void ActivateTarget(CommandContext target)
        {
        }

        /// <summary>
        /// Gets the command tags for the context menu of the given target</summary>
        /// <param name="target">Target of the context menu</param>
        /// <param name="clicked">Clicked object</param>
        /// <returns>Popup context menu command tags</returns>
        public virtual IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            // Only a DomPropertyEditor target gets menu tags. Any other target gets the shared
            // empty list.
            return target is DomPropertyEditor ? new object[]
            {   Command.Copy,
                Command.Paste,
                Command.ResetCurrent,
                Command.ResetAll,
                CommandContext.PopupControlTags.PopupSeparator
            }
                : s_emptyCommandList;
        }

        #endregion

        #region Overridable Methods

        /// <summary>
        /// Raises ContextMenuDisplaying event.</summary>
        /// <param name="e">CustomContextMenuEventArgs object containing the event data</param>
        protected virtual void OnContextMenuDisplaying(CustomContextMenuEventArgs e)
        {
            if (ContextMenuDisplaying != null)
                ContextMenuDisplaying(this, e);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handle MouseUp event, display context menu</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">MouseEventArgs object containing the event data</param>
        void propertyGrid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            // The click point is converted to screen coordinates, because that is the point passed
            // to RunContextMenu.
            Point point = new Point(e.X, e.Y);
            Point screenPoint = m_propertyGrid.PointToScreen(point);

            // The base tags are copied into a new list, and ContextMenuDisplaying handlers receive
            // that same list through the event arguments.
            List<object> cmdTags = new List<object>(base.GetPopupCommandTags(PropertyGrid.SelectedPropertyDescriptor));

            CustomContextMenuEventArgs args = new CustomContextMenuEventArgs(this, cmdTags);
            OnContextMenuDisplaying(args);
            // Setting Cancel in a handler suppresses the menu entirely.
            if(!args.Cancel)
                m_commandService.RunContextMenu(cmdTags, screenPoint);
        }

        /// <summary>
        /// Do not do anything within a logical command</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        void Recorder_CommandBegan(object sender, EventArgs e)
        {
            // Starting a command drops any pending flag. Changes made during the command set it
            // again through Invalidate.
            m_inLogicalCommand = true; ;
            m_needToInvalidate = false;
        }

        /// <summary>
        /// On command cancel, clear the pending invalidation and invalidate the property grid</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        void Recorder_CommandCancelled(object sender, EventArgs e)
        {
            // A cancelled command always invalidates once, whether or not anything was flagged
            // during it.
            m_inLogicalCommand = false;
            m_needToInvalidate = false;
            Invalidate();
        }

        /// <summary>
        /// On command ending, invalidate the property grid if invalidated
        /// during the logical command</summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        void Recorder_CommandEnding(object sender, EventArgs e)
        {
            // However many changes a command made, it causes at most one Invalidate here.
            m_inLogicalCommand = false;
            if (m_needToInvalidate)
            {
                m_needToInvalidate = false;
                Invalidate();
            }
        }

        private void refreshGuard_Update(object sender, EventArgs e)
        {
            m_propertyGrid.RefreshProperties();
        }

        private void bindGuard_Update(object sender, EventArgs e)
        {
            // Rebinding happens only when the bind timer fires, so several selection changes
            // before it fires cause one bind.
            this.BindPropertyGrid();
        }

        #endregion

        /// <summary>
        /// Performs updates to the property grid</summary>
        private void Invalidate()
        {
            // if in a logical command, flag need to invalidate so done at the end of the command
            if (m_inLogicalCommand)
            {
                m_needToInvalidate = true;
                return;
            }

            // if a rebind is not pending, just request a refresh which should be cheaper
            if (!m_bindGuard.Enabled)
            {
                m_refreshGuard.RequestUpdateDeferred();
            }
        }

        /// <summary>
        /// Command tags are matched against this private enum, so only commands registered by this
        /// editor reach the switch statements.
        /// </summary>
        private enum Command
        {
            Copy,
            Paste,
            ResetCurrent,
            ResetAll
        }

        // Can return NULL if not a valid paste
        protected virtual object TryGetPastableValue(object sourceOwner, System.ComponentModel.PropertyDescriptor pdSource, object sourceVal, object destOwner,System.ComponentModel.PropertyDescriptor pdDest)
        {
            // Returns null when the value cannot be pasted. sourceVal must be non-null, because
            // its GetType is used. The value must be assignable to the destination property's
            // type.
            object val = null;

            var context = Context.GetPropertyEditingContext(SelectionKeys);

            // An empty selection in the current context refuses the paste.
            if (context.Selection.Length > 0 && pdDest.PropertyType.IsAssignableFrom(sourceVal.GetType()))
            {
                // array and element types are match for copy
                if (sourceVal.GetType().IsArray)
                {
                    var srcArray = (sourceVal as Array);
                    // When the destination property currently holds no array, the paste is
                    // refused.
                    var destArray = (pdDest.GetValue(destOwner) as Array);

                    if (destArray != null)
                    {
                        // things better match to get to here
                        bool ok_to_set = false;

                        // The same array type still allows different lengths. Each dimension's
                        // bounds must therefore match too: float[3] onto float[3] passes, but onto
                        // float[4] fails.
                        if (srcArray.Rank == destArray.Rank && srcArray.GetType() == destArray.GetType())
                        {
                            ok_to_set = true;

                            for (int r = 0; r < srcArray.Rank; r++)
                            {
                                if (srcArray.GetLowerBound(r) != destArray.GetLowerBound(r) ||
                                    srcArray.GetUpperBound(r) != destArray.GetUpperBound(r))
                                {
                                    ok_to_set = false;
                                    break;
                                }
                            }
                        }
                        if (ok_to_set)
                        {
                            // The source array is returned as is, without copying it here.
                            val = sourceVal;
                        }
                    }
                }
                else
                {
                    val = sourceVal;
                }
            }

            return val;
        }

        #region Fields

        private static object[] s_emptyCommandList = new object[] {};
        private static ICollection<Path<DomObject>> s_emptySelection = new Path<DomObject>[0];

        private string m_name;
        
        private StandardControlGroup m_controlGroup;

        private IControlHostService m_controlHostService;
        private ICommandService m_commandService;

        private Pridaren.Controls.PropertyEditing.PropertyGrid m_propertyGrid;

        private UpdateGuardTimer m_refreshGuard;
        private UpdateGuardTimer m_bindGuard;

        /// <summary>
        /// This is true between CommandBegan and CommandEnding or CommandCancelled. While it is
        /// set, Invalidate only records m_needToInvalidate.
        /// </summary>
        private bool m_inLogicalCommand;
        private bool m_needToInvalidate;

        /// <summary>
        /// The copy buffer is set only by Copy and never cleared, so a copied value stays pastable
        /// across selection changes.
        /// </summary>
        private object m_propertyCopiedValue;
        private object m_propertyCopiedObject;
        private System.ComponentModel.PropertyDescriptor m_copiedPropertyDescriptor;

        #endregion

        /// <summary>
        /// CustomContextMenuEventArgs that holds data for directed context menu updating</summary>
        public class CustomContextMenuEventArgs : System.ComponentModel.CancelEventArgs
        {
            ///<summary>
            /// Constructor to CustomContextMenuEventArgs object</summary>
            /// <param name="domPropertyEditor">Dom property editor that raised the event</param>
            /// <param name="commandTags">List of command tags about to be displayed on the context menu</param>
            public CustomContextMenuEventArgs(DomPropertyEditor domPropertyEditor, List<object> commandTags)
            {
                m_domPropertyEditor = domPropertyEditor;
                m_commandTags = commandTags;
            }

            /// <summary>
            /// Gets the DomPropertyEditor that raised the event</summary>
            public DomPropertyEditor DomPropertyEditor
            {
                get { return m_domPropertyEditor; }
            }

            /// <summary>
            /// Gets a list of command tags about to be displayed.  It can be updated to include or
            /// exclude menu items</summary>
            public List<object> CommandTags
            {
                get { return m_commandTags; }
                set { m_commandTags = value; }
            }

            private DomPropertyEditor m_domPropertyEditor;
            private List<object> m_commandTags;
        }
    }
}
