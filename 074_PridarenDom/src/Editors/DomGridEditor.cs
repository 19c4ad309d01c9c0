/*
 * Hosts a property grid that edits the properties of the editing context's current selection,
 * registers it with the control host service, and persists its Settings property through the
 * settings service. Binding work is deferred through one UpdateGuardTimer and redraws through
 * another, so bursts of selection changes or DOM notifications collapse into a single bind or
 * refresh. While the recorder reports a command in progress, change notifications are only noted,
 * and at most one refresh is requested when the command ends or is cancelled. A right click opens
 * a context menu of reset commands through the command service. Init must run before Bind,
 * Invalidate or Dispose, because Init creates both timers and, when none was supplied, the grid
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Controls;
using Pridaren.Controls.PropertyEditing;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    public class DomGridEditor : DomEditor, ICommandClient, IDisposable
    {
        /// <summary>
        /// Uses the localized default name and docks the grid in the right-hand control group.
        /// </summary>
        public DomGridEditor()
            : this(Localization.PropertyGridEditor, StandardControlGroup.Right)
        {
        }

        /// <summary>
        /// Passes a null grid, so Init creates a new GridControl.
        /// </summary>
        public DomGridEditor(string name, StandardControlGroup controlGroup)
            : this(name, controlGroup, null)
        {
        }

        /// <summary>
        /// A null gridControl is allowed; Init replaces it with a new GridControl and, in either
        /// case, gives it this name.
        /// </summary>
        public DomGridEditor(string name, StandardControlGroup controlGroup, GridControl gridControl)
        {
            m_name = name;
            m_controlGroup = controlGroup;
            m_gridControl = gridControl;
        }

        /// <summary>
        /// Null until Init runs when the constructor was given no grid.
        /// </summary>
        public GridControl GridControl
        {
            get { return m_gridControl; }
        }

        /// <summary>
        /// Finishes initializing component by connecting to other components</summary>
        /// <param name="plugins">Plugin components</param>
        /// <returns>Whether initialization was successful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // first, call base, so that Context and other properties are set up
            bool result = base.Init(plugins);
            if (result == true)
            {
                m_controlHostService = plugins.GetPlugin<IControlHostService>();
                m_commandService = plugins.GetPlugin<ICommandService>();

                // A grid supplied by the caller is kept, and only its name and mouse handler are
                // set here.
                if (m_gridControl == null)
                {
                    m_gridControl = new GridControl();
                }
                m_gridControl.Name = m_name;
                m_gridControl.MouseUp += propertyGrid_MouseUp;

                // create a timer we can use to mitigate flicker of the grid control.
                // If we call m_gridControl.Refresh() directly too many times in a row, the UI will flicker
                // as it redraws too frequently.
                m_refreshGuard = new UpdateGuardTimer(m_gridControl, 10, true);
                // Both timers use the same 10 value and are tied to the grid control, but they
                // drive different work: this one only repaints property values.
                m_refreshGuard.Update += refreshGuard_Update;

                // create a timer we can use to mitigate flicker of the grid control.
                // If we call BindGridControl => m_gridControl.Bind directly too many times in a row, the
                // UI will flash as it refreshes the information too many times.
                m_bindGuard = new UpdateGuardTimer(m_gridControl, 10, true);
                m_bindGuard.Update += bindGuard_Update;

                // Registers this editor as the grid's client, so the control host can show it in
                // the chosen group.
                m_controlHostService.RegisterControl(m_gridControl, m_controlGroup, this);

                // Persists the grid's Settings property under a fixed Guid key, so grid
                // preferences survive between sessions.
                plugins.GetPlugin<ISettingsService>().RegisterSettings(
                    new Guid("{BA8CB6E7-11C1-43a4-A17C-15A99E915880}"),
                    new PropertyDescriptorCollection(
                    new PropertyDescriptor[] { new BoundPropertyDescriptor(GridControl, "Settings", "Settings", "", "") }
                 ));

                result = true;
            }
            else
            {
                result = base.Init(plugins);
            }

            return result;
        }

        public void Dispose()
        {
            m_gridControl.Dispose();
            m_bindGuard.Dispose();
            m_refreshGuard.Dispose();
        }

        /// <summary>
        /// Removes the same three recorder handlers that Bind adds, then binds the grid to null so
        /// it shows nothing.
        /// </summary>
        protected override void Unbind()
        {
            Context.Recorder.CommandBegan -= Recorder_CommandBegan;
            Context.Recorder.CommandCancelled -= Recorder_CommandCancelled;
            Context.Recorder.CommandEnding -= Recorder_CommandEnding;

            m_gridControl.Bind(null);
        }

        protected override void Bind()
        {
            Context.Recorder.CommandBegan += Recorder_CommandBegan;
            Context.Recorder.CommandCancelled += Recorder_CommandCancelled;
            Context.Recorder.CommandEnding += Recorder_CommandEnding;

            // Binding is requested rather than done here, so a Bind followed quickly by selection
            // changes results in one BindGridControl call.
            m_bindGuard.RequestUpdateDeferred();
        }

        protected override void OnContextSelectionChanged()
        {
            m_bindGuard.RequestUpdateDeferred();
        }

        #region IHistoryContext members

        /// <summary>
        /// 空の選択パスリスト</summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            // Always returns the same empty array, so this editor never contributes a selection of
            // its own.
            get { return s_emptySelection; }
        }

        #endregion

        /// <summary>
        /// Bind the GridControl to the object editing context</summary>
        protected virtual void BindGridControl()
        {
            // With no Context the grid is bound to null and is cleared.
            DomPropertyEditingContext context = null;

            if (Context != null)
            {
                context = Context.GetPropertyEditingContext(SelectionKeys);
            }

            GridControl.Bind(context);
            // Requests a redraw of the newly bound values, which follows the same command and
            // timer rules as any other Invalidate.
            Invalidate();
        }

        #region Notification Handling

        /// <summary>
        /// Each DOM notification handler only calls Invalidate, so changes from the model are
        /// batched rather than redrawn one by one.
        /// </summary>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            Invalidate();
        }

        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            Invalidate();
        }

        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            Invalidate();
        }

        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region ICommandClient Members

        /// <summary>
        /// Only ResetAll reports as available; ResetCurrent and any tag that is not a Command
        /// return false.
        /// </summary>
        public bool CanDoCommand(object commandTag)
        {
            bool canDo = false;
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                switch (command)
                {
                    case Command.ResetAll:
                        canDo = true;
                        break;

                    default:
                        canDo = false;
                        break;
                }
            }

            return canDo;
        }

        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                switch (command)
                {
                    case Command.ResetAll:
                        break;
                    case Command.ResetCurrent:
                        break;
                }
            }
        }

        public void UpdateCommand(object commandTag, CommandState state)
        {
        }
        #endregion
        
        private void propertyGrid_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a right-button release opens the menu.
            if (e.Button != MouseButtons.Right)
                return;

            // The menu is placed in screen coordinates, so the grid-relative click point is
            // converted first.
            Point pt = m_gridControl.PointToScreen(new Point(e.X, e.Y));
            m_commandService.RunContextMenu(
                new object[]
                        {
                            Command.ResetCurrent,
                            Command.ResetAll
                        },
                pt);
        }

        private void Recorder_CommandBegan(object sender, EventArgs e)
        {
            // Starts a fresh record of whether any change arrived during this command.
            m_inLogicalCommand = true;
            m_needToInvalidate = false;
        }

        private void Recorder_CommandCancelled(object sender, EventArgs e)
        {
            m_inLogicalCommand = false;
            m_needToInvalidate = false;
            // After a cancel the grid is refreshed whether or not any change was noted.
            Invalidate();
        }

        private void Recorder_CommandEnding(object sender, EventArgs e)
        {
            m_inLogicalCommand = false;
            // For example, three attribute changes inside one command set the flag three times but
            // lead to one Invalidate here.
            if (m_needToInvalidate)
            {
                m_needToInvalidate = false;
                Invalidate();
            }
        }

        private void refreshGuard_Update(object sender, EventArgs e)
        {
            m_gridControl.RefreshProperties();
        }

        private void bindGuard_Update(object sender, EventArgs e)
        {
            BindGridControl();
        }

        /// <summary>
        /// Chooses one of three outcomes: inside a command it only records the request; with no
        /// bind pending it schedules a refresh; with a bind pending it does nothing, because
        /// BindGridControl calls Invalidate after it binds.
        /// </summary>
        private void Invalidate()
        {
            if (m_inLogicalCommand)
            {
                m_needToInvalidate = true;
            }
            else if (!m_bindGuard.Enabled)
            {
                // Timer isn't enabled, so data binding isn't in progress.
                m_refreshGuard.RequestUpdateDeferred();
            }
        }

        /// <summary>
        /// The values serve as command tags both in the context menu and in the ICommandClient
        /// methods.
        /// </summary>
        private enum Command
        {
            ResetCurrent,
            ResetAll,
        }

        // 選択パスのコレクション
        private static readonly ICollection<Path<DomObject>> s_emptySelection = new Path<DomObject>[0];

        /// <summary>
        /// Applied as the grid's Name during Init.
        /// </summary>
        private string m_name;
        private StandardControlGroup m_controlGroup;
        private IControlHostService m_controlHostService;
        private ICommandService m_commandService;
        private GridControl m_gridControl;
        private UpdateGuardTimer m_refreshGuard;
        private UpdateGuardTimer m_bindGuard;
        private bool m_inLogicalCommand; // is true when we're actually in a recorded set of commands.
        private bool m_needToInvalidate; // is set when an invalidate was requested during a recorded command.
    }
}
