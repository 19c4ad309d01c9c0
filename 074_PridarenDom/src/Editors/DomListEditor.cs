using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Utilities;
using IControlHostService = Pridaren.Editors.Services.IControlHostService;
using ISettingsService = Pridaren.Editors.Services.ISettingsService;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Views and edits a list of DomObjects with a ListView</summary>
    public class DomListEditor : DomEditor
    {
        /// <summary>
        /// Constructor</summary>
        public DomListEditor()
            : this(string.Empty, StandardControlGroup.Bottom)
        {
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="name">List editor ListView name</param>
        /// <param name="controlGroup">The <see cref="StandardControlGroup"/> of the control</param>
        public DomListEditor(string name, StandardControlGroup controlGroup)
        {
            m_name = name;
            m_controlGroup = controlGroup;
        }

        /// <summary>
        /// Gets and sets the name of the DomListEditor</summary>
        /// <!--Used to key off of for the settings for this list editor-->
        public string Name
        {
            // The settings key is read from this name only once, in Init, so renaming afterwards
            // does not move the saved settings.
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Gets the ListView</summary>
        public System.Windows.Forms.ListView ListView
        {
            // Valid only after Init has created the adaptor; reading it earlier throws
            // NullReferenceException.
            get { return m_listViewAdaptor.ListView; }
        }

        /// <summary>
        /// Gets or sets the<see cref="StandardControlGroup"/> of the control</summary>
        public StandardControlGroup ControlGroup
        {
            get { return m_controlGroup; }
            set { m_controlGroup = value; }
        }

        /// <summary>
        /// <see cref="DomEditor.Unbind"/></summary>
        protected override void Unbind()
        {
            // Detach the selection link first, then clear the view so it no longer reads from the
            // list adaptor.
            m_selectionAdaptor.Other = null;
            m_listViewAdaptor.Bind(null, null);
        }

        /// <summary>
        /// <see cref="DomEditor.Bind"/></summary>
        protected override void Bind()
        {
            // Only the first selection key is linked. The list adaptor reused is whichever one was
            // last passed to Bind(DomListAdaptor).
            m_selectionAdaptor.Other = Context.GetSelection(SelectionKeys[0]);
            Bind(m_listAdaptor);
        }

        /// <summary>
        /// Binds the editor to the given DomListAdaptor</summary>
        /// <param name="listAdaptor">ListAdaptor to bind editor to</param>
        public void Bind(DomListAdaptor listAdaptor)
        {
            m_listAdaptor = listAdaptor;

            // ListViewAdaptor to HierarchicalListAdaptor
            m_listViewAdaptor.Bind(m_listAdaptor, m_selectionAdaptor);
        }

        /// <summary>
        /// Creates the list view to be used in the UI.</summary>
        /// <param name="plugins">PluginDictionary for editor's plugins</param>
        /// <returns>True if editor initialized successfully, false otherwise</returns>
        protected override bool Init(Pridaren.Editors.Plugins.PluginDictionary plugins)
        {
            // create ListView
            ListView listView = new ListView { Text = m_name };
            listView.DragOver += new DragEventHandler(listView_DragOver);
            listView.DragDrop += new DragEventHandler(listView_DragDrop);
            listView.MouseUp += new MouseEventHandler(listView_MouseUp);

            // create ListViewAdaptor for ListView to adapt IList<DomObject> to ITreeListView
            m_listViewAdaptor = new ListViewAdaptor<DomObject>(listView);
            m_listViewAdaptor.LabelEdited += listViewAdaptor_LabelEdited;

            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();

            controlHostService.RegisterControl(listView, m_controlGroup, this);

            // register per-instance settings
            ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
            // The settings are keyed by a Guid derived from m_name at this moment, so each editor
            // name keeps its own saved settings.
            settingsService.RegisterSettings(
                GuidUtil.StringToGuid(m_name),
                new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    new BoundPropertyDescriptor(
                        m_listViewAdaptor,
                        "Settings", "Settings",
                        string.Empty, string.Empty)
                }
                ));


            // Bind and Unbind both dereference this adaptor, so it has to exist before either of
            // them can run.
            m_selectionAdaptor = new DomSelectionAdaptor();
            return base.Init(plugins);
        }

        #region View-related functions

        /// <summary>
        /// Gets the logical selection of the viewing control</summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            get
            {
                List<Path<DomObject>> paths = new List<Path<DomObject>>();
                foreach (Path<DomObject> path in Context.Selection)
                {
                    // Keeps only the paths that end at an item of this list and ignores other
                    // selected objects. Requires a bound list adaptor.
                    if (m_listAdaptor.IsItem(path.Last))
                        paths.Add(path);
                }
                return paths;
            }
        }

        /// <summary>
        /// <see cref="DomEditor.CanInsert"/></summary>
        protected override bool CanInsert(DomObject domObject)
        {
            // Returns false until a list adaptor is bound, which keeps Insert from dereferencing
            // null.
            return m_listAdaptor != null && m_listAdaptor.CanInsert(domObject);
        }

        /// <summary>
        /// <see cref="DomEditor.Insert"/></summary>
        protected override DomObject Insert(DomObject domObject)
        {
            // Inserts at the item found by the last drag-over or right-click. That item may be
            // null or left over from an earlier gesture.
            return m_listAdaptor.Insert(domObject, m_insertionPoint);
        }

        #endregion

        #region DomObject event handling functions

        /// <summary>
        /// <see cref="DomEditor.OnAttributeChanged"/></summary>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            // Events that arrive before a list adaptor is bound are dropped.
            if (m_listAdaptor != null)
                m_listAdaptor.OnAttributeChanged(sender, e);
        }

        /// <summary>
        /// <see cref="DomEditor.OnValueChanged"/></summary>
        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            if (m_listAdaptor != null)
                m_listAdaptor.OnValueChanged(sender, e);
        }

        /// <summary>
        /// <see cref="DomEditor.OnChildInserted"/></summary>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            if (m_listAdaptor != null)
                m_listAdaptor.OnChildInserted(sender, e);
        }

        /// <summary>
        /// <see cref="DomEditor.OnChildRemoved"/></summary>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            if (m_listAdaptor != null)
                m_listAdaptor.OnChildRemoved(sender, e);
        }

        #endregion

        #region event handling callbacks

        private void listViewAdaptor_LabelEdited(object sender, LabelEditedEventArgs<DomObject> e)
        {
            DomObject domObject = e.Item;
            // Objects without INameable keep their old name, and the edited label is discarded
            // here.
            INameable nameable = domObject.CreateInterface<INameable>();
            if (nameable != null)
            {
                // Recorded as a logical command so the rename can be undone as one step.
                Context.Recorder.DoLogicalCommand(
                    () => nameable.Name = e.Label,
                    Localization.EditLabel);
            }
        }

        private void listView_DragOver(object sender, DragEventArgs e)
        {
            // by default, ListViewItem drag & drop is disabled...here we enable Move effect
            e.Effect = DragDropEffects.None;
            ICollection<DomObject> domObjects = Convert(e.Data);
            if (domObjects != null)
                e.Effect = DragDropEffects.Move;

            // find which item we are dragging over
            ListView listView = (ListView)sender;
            // Drag coordinates arrive in screen space, so they are mapped to client space before
            // hit-testing.
            Point clientPoint = listView.PointToClient(new Point(e.X, e.Y));
            ListViewItem listViewItem = listView.GetItemAt(clientPoint.X, clientPoint.Y);
            // Over empty space the previous insertion point is kept.
            if (listViewItem != null)
                m_insertionPoint = (DomObject)listViewItem.Tag;
        }

        /// <summary>
        /// Resolves drag and drop event where the ListView is the target</summary>
        /// <param name="sender">Object initiating the event</param>
        /// <param name="e">Event arguments</param>
        private void listView_DragDrop(object sender, DragEventArgs e)
        {
            ICollection<DomObject> domObjects = Convert(e.Data);
            Drop(domObjects);
        }

        // build the context menu for this list editor, based on the item under the cursor
        private void listView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ListView listView = (ListView)sender;
                // Mouse coordinates are already client-relative here. They are converted to screen
                // space only to place the menu.
                Point clientPoint = new Point(e.X, e.Y);
                // Cleared first so a click on empty space builds the menu for no item rather than
                // a stale one.
                m_insertionPoint = null;
                ListViewItem item = listView.GetItemAt(clientPoint.X, clientPoint.Y);
                if (item != null)
                    m_insertionPoint = (DomObject)item.Tag;
                List<object> commandTags = new List<object>(GetPopupCommandTags(m_insertionPoint));
                Point screenPoint = listView.PointToScreen(clientPoint);
                ICommandService cs = Plugins.GetPlugin<ICommandService>();
                cs.RunContextMenu(commandTags, screenPoint);
            }
        }
        #endregion

        private string m_name;
        private StandardControlGroup m_controlGroup;

        private ListViewAdaptor<DomObject> m_listViewAdaptor;
        private DomSelectionAdaptor m_selectionAdaptor;
        private DomListAdaptor m_listAdaptor;
        /// <summary>
        /// Shared by drag-over and right-click. Whichever happened last decides where Insert puts
        /// objects.
        /// </summary>
        private DomObject m_insertionPoint;

    }
}
