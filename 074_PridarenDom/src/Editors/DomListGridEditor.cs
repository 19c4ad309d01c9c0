using System;
using System.Collections.Generic;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Sce.Atf.Input;

using Pridaren.Controls.PropertyEditing;
using Pridaren.Editors.Host.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Editor that shows a document's list items in a dockable grid, keeps grid and document
    /// selection in sync, and records grid cell edits as one undoable command per edit session.
    /// </summary>
    public class DomListGridEditor : DomEditor
    {
        /// <summary>
        /// Constructs a DomListGridEditor with empty settings key
        /// </summary>
        public DomListGridEditor()
            : this(string.Empty, StandardControlGroup.Right)
        {
        }

        /// <summary>
        /// Constructs a DomListGridEditor
        /// </summary>
        /// <param name="name">Unique name used as settings key</param>
        /// <param name="controlGroup">Indicates which region to dock the control</param>
        public DomListGridEditor(string name, StandardControlGroup controlGroup)
        {
            // The name doubles as the settings key and as the grid title; the settings key is
            // derived from it once in Init, so later renames change only the title.
            m_name = name;
            m_controlGroup = controlGroup;
        }

        /// <summary>
        /// Gets or sets the editor's name text, which appears in the title bar of the client when docked</summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                // Before Init the grid control does not exist yet, so only the field is updated;
                // Init copies the name onto the control.
                m_name = value;

                if (m_gridControl != null)
                    m_gridControl.Control.Text = m_name;
            }
        }

        /// <summary>
        /// Gets or sets the control group region to dock</summary>
        public StandardControlGroup ControlGroup
        {
            get { return m_controlGroup; }
            set { m_controlGroup = value; }
        }

        /// <summary>
        /// Gets the editor's GridView</summary>
        public GridView GridView
        {
            get { return m_gridView; }
        }

        /// <summary>
        /// Gets the internal GridControl</summary>
        public GridModelControl<DomObject> GridControl
        {
            get { return m_gridControl as GridModelControl<DomObject>; }
        }

        /// <summary>
        /// Gets the internal SelectionAdaptor</summary>
        protected DomSelectionAdaptor SelectionAdaptor
        {
            get { return m_selectionAdaptor; }
        }

        /// <summary>
        /// Gets the current GridMode</summary>
        protected GridControlMode GridMode
        {
            get { return m_mode; }
        }

        /// <summary>
        /// Gets the current list adaptor</summary>
        protected DomListAdaptor ListAdaptor
        {
            get { return m_listAdaptor; }
        }

        /// <summary>
        /// Unbinds the GridView from the current DOM data and selection</summary>
        protected override void Unbind()
        {
            // Detaching the selection first stops the grid from pushing its selection into the old
            // context while it is rebound to nothing.
            m_selectionAdaptor.Other = null;
            if (Context != null)
                m_gridControl.Bind(null, m_selectionAdaptor, GridControlMode.FixedList);
        }

        /// <summary>
        /// Binds the GridView to the current DOM data and selection</summary>
        protected override void Bind()
        {
            // Only the first selection key is mirrored into the grid.
            SelectionAdaptor.Other = Context.GetSelection(SelectionKeys[0]);
            Bind(ListAdaptor, GridMode);
        }

        /// <summary>
        /// Binds the GridView to a list adaptor, which represents the data and columns to display,
        /// as well as the allowable grid operations. Typically, this method is called within an
        /// override of DomEditor.Bind, whenever the editor's context changes.</summary>
        /// <param name="listAdaptor">List adaptor</param>
        /// <param name="mode">Allowable grid operations</param>
        public void Bind(DomListAdaptor listAdaptor, GridControlMode mode)
        {
            m_listAdaptor = listAdaptor;
            m_mode = mode;
            // The adaptor and mode are always stored so a later Bind from the context change can
            // apply them; the grid is only bound while a context exists.
            if (Context != null)
                m_gridControl.Bind(m_listAdaptor, m_selectionAdaptor, m_mode);
        }

        /// <summary>
        /// Initializes this command client with the specified plugins.
        /// </summary>
        /// <param name="plugins">Plugins to use to provide needed behavior by the client class</param>
        /// <returns>true iff initialization was successful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            var catalog = plugins.GetPlugin<IControlService>();

            // The event wiring below records each cell edit between PropertiesEditing and
            // PropertiesEdited, then replays the batch as a single command.
            m_gridControl = catalog.GetGridControl<DomObject>();
            m_gridControl.PropertiesEditing += gridControl_PropertiesEditing;
            m_gridControl.PropertyEdited += gridControl_PropertyEdited;
            // PropertiesEdited resolves to the EventArgs overload that commits the batch, while
            // PropertyEdited resolves to the overload that collects one edit.
            m_gridControl.PropertiesEdited += gridControl_PropertyEdited;

            m_gridControl.Control.Text = m_name;
            m_gridControl.Control.DragOver += gridControl_DragOver;
            m_gridControl.Control.DragDrop += gridControl_DragDrop;
            m_gridControl.Control.MouseUp += gridControl_MouseUp;

            m_gridView = new GridView();

            // Column sort is restored only when the grid is a DataGridView, because only that type
            // raises DataBindingComplete.
            var dataGridView = m_gridControl as System.Windows.Forms.DataGridView;
            if (dataGridView != null)
                dataGridView.DataBindingComplete += dataGridView_DataBindingComplete;

            var controlHostService = plugins.GetPlugin<IControlHostService>();
            controlHostService.RegisterControl(m_gridControl.Control, m_controlGroup, this);

            var settingsService = plugins.GetPlugin<ISettingsService>();
            // The settings entry is keyed by a GUID derived from the name, so two editors with the
            // same name share settings, and the parameterless constructor's empty name gives every
            // such editor one shared key.
            settingsService.RegisterSettings(m_name.StringToGuid(),
                new System.ComponentModel.PropertyDescriptorCollection(
                    new System.ComponentModel.PropertyDescriptor[] {
                        new BoundPropertyDescriptor(m_gridControl, "Settings", "Settings", "", ""),
                    }));

            // Created after registration, so Bind or LogicalSelection must not run before Init
            // returns.
            m_selectionAdaptor = new DomSelectionAdaptor();

            return base.Init(plugins);
        }

        /// <summary>
        /// Gets the current control's logical selection, as well as last focused logical selection. Typically
        /// during GetInfo, clients add their ILogicalSelectable selections to the 'selection' argument. 
        /// Using the logical selection, other clients (e.g., a property editor) can respond accordingly and 
        /// enable themselves.</summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            get
            {
                var paths = new List<Path<DomObject>>();

                if (m_listAdaptor != null)
                {
                    // Only paths whose last object is an item of the current list are reported;
                    // selected children of other kinds are left out.
                    foreach (var path in m_selectionAdaptor.Other)
                    {
                        if (m_listAdaptor.IsItem(path.Last))
                            paths.Add(path);
                    }
                }

                return paths;
            }
        }

        /// <summary>
        /// Determines whether the specified sub-DOM can be inserted in the current context's
        /// learning model. For example, a clip can be inserted in a clip collection.
        /// </summary>
        /// <param name="domObject">Sub DOM</param>
        /// <returns>true iff the specified sub-DOM can be inserted in the current context's
        /// learning model and insertion is enabled</returns>
        protected override bool CanInsert(DomObject domObject)
        {
            return m_listAdaptor != null &&
                m_listAdaptor.CanInsert(domObject);
        }

        /// <summary>
        /// Inserts the specified sub-DOM into the current context at the current insertion point
        /// </summary>
        /// <param name="domObject">Sub-DOM to be inserted</param>
        /// <returns>Inserted DOM object</returns>
        protected override DomObject Insert(DomObject domObject)
        {
            // The insertion point is the row last hovered during a drag, and it may be null when
            // the pointer was never over a row.
            return m_listAdaptor.Insert(domObject, m_insertionPoint);
        }

        /// <summary>
        /// Performs additional logic for the DomListGridEditor after a DOM property, i.e. attribute,
        /// has been changed.</summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (m_listAdaptor == null)
                return;

            bool handleChangedAttribute = false;

            // Attribute changes for columns this grid does not show are ignored, which avoids
            // needless reselection and repainting.
            foreach (System.ComponentModel.PropertyDescriptor pd in m_listAdaptor.GetItemProperties(null))
            {
                var aPd = pd as AttributePropertyDescriptor;
                if (aPd != null && aPd.MetaAttribute == e.MetaAttribute)
                {
                    handleChangedAttribute = true;
                    break;
                }
            }

            if (!handleChangedAttribute)
                return;

            var gridControl = m_gridControl as GridModelControl<DomObject>;

            var selection = new List<object>();

            // Row selection is captured by bound item rather than by index, because the adaptor
            // may reorder or re-sort rows when it handles the change.
            foreach (System.Windows.Forms.DataGridViewRow row in gridControl.SelectedRows)
            {
                if (row.DataBoundItem != null)
                    selection.Add(row.DataBoundItem);
            }
            m_listAdaptor.OnAttributeChanged(sender, e);

            // Restore the gridView selection by first setting the CurrentCell to the index of the current item.
            if (m_listAdaptor.IsItem(e.DomObject))
            {
                var currentIndex = m_listAdaptor.IndexOf(e.DomObject);
                if (currentIndex >= 0 && currentIndex < gridControl.Rows.Count)
                {
                    try
                    {
                        // Suppresses selection feedback while rows are reselected by code, so the
                        // document selection does not churn; the finally block always turns it
                        // back on.
                        gridControl.IgnoreRowSelectionChanges= true;

                        var firstHeight = gridControl.Rows[0].Height;
                        // The current cell is only moved when a row fits in the grid's height,
                        // since scrolling to an item is meaningless when even one row is taller
                        // than the view.
                        if (firstHeight < gridControl.Height)
                        {
                            var visibleRows = gridControl.DisplayedRowCount(false);
                            // Make sure the item is visible.
                            if (currentIndex - gridControl.FirstDisplayedScrollingRowIndex > visibleRows)
                                gridControl.FirstDisplayedScrollingRowIndex = currentIndex;

                            gridControl.CurrentCell = gridControl.Rows[currentIndex].Cells[0];
                        }

                        foreach (System.Windows.Forms.DataGridViewRow row in gridControl.Rows)
                        {
                            if (selection.Contains(row.DataBoundItem))
                                row.Selected = true;
                            else
                                row.Selected = false;
                        }
                        gridControl.Refresh();
                    }
                    finally
                    {
                        gridControl.IgnoreRowSelectionChanges = false;
                    }
                }
            }
        }

        /// <summary>
        /// Performs additional logic for the DomListGridEditor after a DOM value has been changed, i.e. a
        /// DomNode's child value or attribute value.</summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            if (m_listAdaptor != null)
                m_listAdaptor.OnValueChanged(sender, e);
        }

        /// <summary>
        /// Performs additional logic for the DomListGridEditor whenever a child has been inserted.
        /// This includes synchronizing the DOM's child insertions with the GridView's underlying list
        /// and selection.</summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            // non-item children such as annotations and text may be inserted to the parent node
            if (m_listAdaptor != null &&
                (m_listAdaptor.IsItem(e.NewChild) &&
                m_listAdaptor.SyncListEditing(GridControl.RowCount + 1)))
            {
                m_listAdaptor.OnChildInserted(sender, e);
            }
        }

        /// <summary>
        /// Performs additional logic for the DomListGridEditor whenever a child has been removed.
        /// This includes synchronizing the DOM's child removals with the GridView's underlying list
        /// and selection.</summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            if (m_listAdaptor != null)
            {
                // non-item children such as annotations and text may be removed from the parent node
                bool removedChildIsItem = m_listAdaptor.IsItem(e.OldChild);

                // The expected count is one fewer row than is shown now; the selection guard keeps
                // the row removal from being echoed back as a selection change.
                if (removedChildIsItem && m_listAdaptor.SyncListEditing(GridControl.RowCount - 1))
                {
                    try
                    {
                        GridControl.IgnoreRowSelectionChanges = true;
                        m_listAdaptor.OnChildRemoved(sender, e);
                    }
                    finally
                    {
                        GridControl.IgnoreRowSelectionChanges = false;
                    }
                }
            }
        }

        private void gridControl_PropertiesEditing(object sender, EventArgs e)
        {
            // Starts a new batch, so edits from an earlier session never leak into the next
            // command.
            m_propertyEdits = new List<PropertyEditedEventArgs>();
        }

        private void gridControl_PropertyEdited(object sender, PropertyEditedEventArgs e)
        {
            m_propertyEdits.Add(e);
        }

        /// <summary>
        /// Puts the old values back and then reapplies the new ones inside the recorder, so the
        /// change is captured as one undoable command named by how many properties changed.
        /// </summary>
        private void gridControl_PropertyEdited(object sender, EventArgs args)
        {
            // Undo
            foreach (var propertyEdit in m_propertyEdits)
                propertyEdit.Descriptor.SetValue(propertyEdit.Owner, propertyEdit.OldValue);

            // Redo
            string resourceString = m_propertyEdits.Count > 1 ? "Edit Properties" : "Edit Property";
            Context.Recorder.DoLogicalCommand(
                () => { foreach (var propertyEdit in m_propertyEdits) propertyEdit.Descriptor.SetValue(propertyEdit.Owner, propertyEdit.NewValue); },
                resourceString);
        }

        private void gridControl_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The drop is refused unless the data converts to objects.
            e.Effect = System.Windows.Forms.DragDropEffects.None;

            var droppedObjects = Convert(e.Data);

            if (droppedObjects != null)
                e.Effect = System.Windows.Forms.DragDropEffects.Move;

            var gridControl = (IGridControl<DomObject>)sender;
            // Drag coordinates arrive in screen space and must be converted before hit testing.
            var clientPoint = gridControl.Control.PointToClient(new System.Drawing.Point(e.X, e.Y));
            var hitInfo = gridControl.HitTest(clientPoint);
            if (hitInfo != null)
                m_insertionPoint = hitInfo.Item;
        }

        private void gridControl_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            var droppedObjects = Convert(e.Data);
            Drop(droppedObjects);
        }

        private void gridControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                var gridControl = (IGridControl<DomObject>)sender;
                // Mouse coordinates are already client-relative, so they are converted to screen
                // space only for placing the menu.
                var clientPoint = new System.Drawing.Point(e.X, e.Y);
                DomObject matchedItem = null;
                var hitInfo = gridControl.HitTest(clientPoint);
                if (hitInfo != null)
                    matchedItem = hitInfo.Item;

                // A click outside any row passes null, so the menu tags come from the editor
                // context alone.
                var tags = new List<object>(GetPopupCommandTags(matchedItem));

                var screenPoint = gridControl.Control.PointToScreen(clientPoint);
                var commandService = Plugins.GetPlugin<ICommandService>();
                commandService.RunContextMenu(tags, screenPoint);
            }
        }

        private void dataGridView_DataBindingComplete(object sender, System.Windows.Forms.DataGridViewBindingCompleteEventArgs e)
        {
            var gridView = sender as System.Windows.Forms.DataGridView;
            if (gridView != null && m_listAdaptor != null)
            {
                // restore sorting of columns on databinding
                if (m_listAdaptor.SupportsSorting && gridView.Columns.Count > 0 && m_listAdaptor.Count > 0)
                {
                    var pds = m_listAdaptor.GetItemProperties(null);
                    if (pds.Count > 0)
                    {
                        // Falls back to the first column ascending when no sort property is stored
                        // and no column names are given.
                        var sortProperty = pds[0];
                        var direction = System.ComponentModel.ListSortDirection.Ascending;

                        if (m_listAdaptor.SortProperty != null)
                        {
                            foreach (System.ComponentModel.PropertyDescriptor pd in pds)
                            {
                                // A stored sort property that no longer matches any column leaves
                                // the fallback property with ascending order.
                                if (pd.Equals(m_listAdaptor.SortProperty))
                                {
                                    sortProperty = pd;
                                    direction = m_listAdaptor.SortDirection;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            var names = m_listAdaptor.ColumnNames;
                            if (names != null && names.Length > 0)
                            {
                                // Looked up by name; an unknown name keeps the first property.
                                var pd = pds[names[0]];
                                if (pd != null)
                                    sortProperty = pd;
                            }
                        }

                        // Initial sort
                        m_listAdaptor.ApplySort(sortProperty, direction);
                    }
                }
            }
        }

        private string m_name;
        private StandardControlGroup m_controlGroup;
        private GridView m_gridView;
        private IGridControl<DomObject> m_gridControl;
        private DomListAdaptor m_listAdaptor;
        private GridControlMode m_mode;
        private DomSelectionAdaptor m_selectionAdaptor;
        private List<PropertyEditedEventArgs> m_propertyEdits;
        private DomObject m_insertionPoint;
    }
}
