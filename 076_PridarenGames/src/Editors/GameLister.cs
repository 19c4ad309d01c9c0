using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Collections;
using Pridaren.Editors;
using Pridaren.Editors.Services;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Models;
using Pridaren.Editors.Selection;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Games.Editors.Internal;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// The implementation of the game object lister plugin
    /// </summary>
	public class GameLister : DomEditor
    {
        #region Methods
        protected override bool Init(PluginDictionary plugins)
        {
            m_commandService = plugins.GetPlugin<ICommandService>();
            IControlHostService controlHost = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            IImageService imageService = plugins.GetPlugin<IImageService>();

            // Store the 16x16 icons we'll use in the tree control.
            m_imageList = imageService.GetImageList16();

            #region Source control support
            // Get the source control plugin (if it exists)
            m_sourceControlService = plugins.TryGetPlugin<ISourceControlService>();
            if (m_sourceControlService != null)
            {
                // Hook onto the status changed event on the source control service
                // so that we can force the items in the tree to re-evaluate their indicators
                m_sourceControlService.CollectionStatusChanged +=
                    this.sourceControl_StatusChanged;
            }

            IPluginManagerService manager = plugins.TryGetPlugin<IPluginManagerService>();
            // TryGetPlugin can return null, but the result is used without a check, so a missing
            // plugin manager throws here.
            manager.PluginLoaded += this.pluginManager_PluginLoaded;
            #endregion

            // Create both the tree adaptor and selection adaptor that will be used to
            // hook the dom up with the tree control.
            m_treeAdaptor = new TreeAdaptor(this);
            m_selectionAdaptor = new SelectionAdaptor();

            // Get the tree control from the control service plugin and store some things 
            // on it.
            m_treeControl = controlService.GetTreeControl<object>();
            // The field's current value is pushed here because the setter only forwards to the
            // tree control once it exists.
            m_treeControl.VerticalScrollSpeed = m_verticalScrollSpeed;
            m_treeControl.Control.Text = Localization.GameObjects;

            // Hook onto the events on the tree control
            m_treeControl.Control.DragOver += this.treeControl_DragOver;
            m_treeControl.Control.DragDrop += this.treeControl_DragDrop;
            m_treeControl.Control.MouseDown += this.treeControl_MouseDown;
            m_treeControl.Control.MouseUp += this.treeControl_MouseUp;
            m_treeControl.LabelEdited += this.treeControl_LabelEdited;

            // Register the tree control with the control host and set controlGroup.
            controlHost.RegisterControl(m_treeControl.Control, m_controlGroup, 
                imageService.GetImage(
                    "Pridaren.Games.Editors.Resources.package.png"), this);

            // Register the settings for this lister.
            ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
            // The same descriptors are registered both as application settings under a fixed GUID
            // and as user settings, so both stores read and write these two properties.
            PropertyDescriptorCollection props = new PropertyDescriptorCollection(
                new PropertyDescriptor[] {
                    new BoundPropertyDescriptor(this, "VerticalScrollSpeed",
                        Localization.VerticalScrollSpeed,
                        Localization.Misc,
                        Localization.ScrollingInPixels),
					new BoundPropertyDescriptor(this, "Indent",
						"Indent",
						Localization.Misc,
						"Indentation for each level in tree")
                });

            settingsService.RegisterSettings(
                new Guid("{8D2EDCA0-0D8A-4bf3-A8EF-5F215BC1DDEC}"), props);
            settingsService.RegisterUserSettings(
                Localization.GameObjectsView, props);

            // Subscribe to be notified when the dom hierarchy changes
            DomLogicalHierarchy.HierarchyChanged +=
                this.logicalHierarchyChanged;

            // Base initialisation runs last, after all handlers and the control are registered.
            return base.Init(plugins);
        }
        #endregion

        #region Properties
        /// <summary>
        /// A <see cref="StandardControlGroup"/> to store the tree control in.
        /// </summary>
		public StandardControlGroup ControlGroup
        {
            get { return m_controlGroup; }
            set { m_controlGroup = value; }
        }

        /// <summary>
        /// The amount to scroll down by when the mouse is at the bottom.
        /// </summary>
        public int VerticalScrollSpeed
        {
            get { return m_verticalScrollSpeed; }
            set {
                m_verticalScrollSpeed = value;
                // Settings may be applied before Init creates the tree control; the stored value
                // is passed on in Init.
                if (m_treeControl != null)
                {
                    m_treeControl.VerticalScrollSpeed = value;
                }
            }
        }
		
		/// <summary>
        /// Indentation for each level in tree
        /// </summary>
		public int Indent
		{
			get { return m_indent; }
			// The indent value is only stored and is not passed to the tree control.
			set { m_indent = value; }
		}
        #endregion

        #region Virtual
        /// <summary>
        /// Overridden to fill in extra info on a DomObject item.
        /// </summary>
        /// <param name="domObject">The dom object to fill in the info for</param>
        /// <param name="info">Where to store the info for the dom object</param>
        protected virtual void GetInfo(DomObject domObject, ItemInfo info)
        {
        }
        #endregion

        #region Loading
        /// <summary>
        /// Binds the lister to a particular <see cref="DomEditorContext"/>.  This
        /// sets up the tree control to show all the game objects in that context.
        /// </summary>
        /// <param name="context">The context to bind to</param>
        protected override void Bind()
        {
            DomEditorContext context = Context;
            // The context must be a GameDocument
            GameDocument doc = context as GameDocument;
            if (doc != null)
            {
                // Nuke the old binding if there was one.
                if (m_gameDocument == null)
                {
                    // Hook onto the dom so we know when it changes
                    DomEditor.Repository.CollectionReloaded += this.repository_CollectionReloaded;
                }
                else
                {
                    this.Unload();
                }

                base.Bind();

                // Store game document and selection
                m_gameDocument = doc;
                // The selection adaptor is pointed at the new document's selection before Load
                // binds the tree control to it.
                m_selectionAdaptor.Other = doc.Selection;

                // Load items into the tree
                this.Load();
            }
        }
        #endregion

        #region Inserting
        /// <summary>
        /// Determines whether the <paramref name="domObject"/> can be inserted into the tree
        /// at the current insertion point.
        /// </summary>
        /// <param name="domObject">The object to insert</param>
        /// <returns><c>true</c> if it can be inserted or <c>false</c> it it can't</returns>
        protected override bool CanInsert(DomObject domObject)
        {
            // If the last hit was on a dom object
            DomObject last = m_lastHit as DomObject;
			if (last != null)
			{
                // Cannot replace parent or itself.
                if (domObject.Parent == last || domObject == last)
                {
                    return false;
                }

                IDomObjectReference refInterface = 
                    last.CreateInterface<IDomObjectReference>();
                // When the hit object is a reference, dropping onto it means replacing what it
                // refers to. The parent's ISlotHandler decides this if there is one; otherwise the
                // reference does. A reference with no DomObject parent falls through to the
                // hierarchy check.
                if (refInterface != null)
                {
                    // m_clientPoint and m_lastHit come from the latest DragOver or DragDrop, so
                    // CanInsert and Insert must run after those handlers have updated them.
                    DomObject parent = m_treeControl.GetParentItemAt(m_clientPoint) as DomObject;
                    if (parent != null)
                    {
                        ISlotHandler slotHandler = parent.CreateInterface<ISlotHandler>();
                        if (slotHandler != null)
                        {
                            return slotHandler.CanReplace(refInterface, domObject);
                        }
                        else
                        {
                            return refInterface.CanReference(domObject);
                        }
                    }
                }

                // Can uproot an object and plant it under another one.
                return DomLogicalHierarchy.CanAddChild(last, domObject);
            }
            else
            {
                // Or if the last hit was on a slot and the object has a parent, then
                // check if the slot can handle it.
                ObjectSlot slot = m_lastHit as ObjectSlot;
                // Dropping onto a slot is allowed only for an object that already has a parent.
                if (slot != null && domObject.Parent != null)
                {
                    DomObject parent = m_treeControl.GetParentItemAt(m_clientPoint) as DomObject;
                    if (parent != null)
                    {
                        ISlotHandler slotHandler = parent.CreateInterface<ISlotHandler>();
                        if (slotHandler != null)
                        {
                            return slotHandler.CanAddSlot(slot, domObject);
                        }
                    }
                    return slot.CanAdd(domObject);
                }
            }

			return false;
		}

		protected override DomObject Insert(DomObject domObject)
		{
            DomObject last = m_lastHit as DomObject;
			if (last != null)
			{
                IDomObjectReference refInterface = 
                    last.CreateInterface<IDomObjectReference>();
                if (refInterface != null)
                {
                    DomObject parent = m_treeControl.GetParentItemAt(m_clientPoint) as DomObject;
                    if (parent != null)
                    {
                        ISlotHandler slotHandler = parent.CreateInterface<ISlotHandler>();
                        if (slotHandler != null)
                        {
                            slotHandler.Replace(refInterface, domObject);
                        }
                        else
                        {
                            // Remove old child and assign new one in its place.
                            DomMetaElement element = last.MetaElement;
                            // The old reference is removed and a new one of the same element is
                            // created and added in its place. The new reference points at the
                            // dropped object, and the dropped object itself is not moved.
                            parent.RemoveChild(last);
                            DomObject child = parent.CreateChild(element);
                            IDomObjectReference childRef = child.CreateInterface<IDomObjectReference>();
                            childRef.InternalReference = domObject;
                            parent.AddChild(element, child);
                        }
                    }
                }
                else
                {
                    // Remove from any old parents.
                    if (domObject.Parent != null)
                    {
                        domObject.Parent.RemoveChild(domObject);
                    }

                    // Move the object under the new parent.
                    DomLogicalHierarchy.AddChild(last, domObject);
                }
			}
			else
			{
                // slot can be null here when the hit is neither a DomObject nor a slot. In that
                // case slot.Add would throw, so this path depends on CanInsert having returned
                // true first.
                ObjectSlot slot = m_lastHit as ObjectSlot;
                DomObject parent = m_treeControl.GetParentItemAt(m_clientPoint) as DomObject;
                if (parent != null)
                {
                    ISlotHandler slotHandler = parent.CreateInterface<ISlotHandler>();
                    if (slotHandler != null)
                    {
                        slotHandler.AddSlot(slot, domObject);
                    }
                    else
                    {
                        slot.Add(domObject);
                    }
                }
			}
			return domObject;
		}

        #endregion

        #region Tree control callback functions

        // As dragging goes, keep track of where we're getting to and what we're over.
        void treeControl_DragOver(object sender, DragEventArgs e)
        {
            // The effect is reset on every move so the drop is refused unless Convert recognises
            // the dragged data.
            e.Effect = DragDropEffects.None;
            m_clientPoint = m_treeControl.Control.PointToClient(new System.Drawing.Point(e.X, e.Y));
			m_lastHit = m_treeControl.GetItemAt(m_clientPoint);
            m_treeAdaptor.LastHit = m_lastHit;

			if (Convert(e.Data) != null)
			{
				e.Effect = DragDropEffects.Move;
			}
        }

        // As dropping goes, keep track of where we're getting to and what we're over.
        void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            // The hit point is taken again at the drop, because the last DragOver position may no
            // longer match the drop position.
            m_clientPoint = m_treeControl.Control.PointToClient(new System.Drawing.Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(m_clientPoint);
            m_treeAdaptor.LastHit = m_lastHit;

            Drop(Convert(e.Data));
        }

        // When the mouse button goes down, remember the item under the cursor.
        void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            // MouseDown already gives client coordinates, so no PointToClient conversion is needed
            // here, unlike the drag events.
            m_lastHit = m_treeControl.GetItemAt(new Point(e.X, e.Y));
            m_treeAdaptor.LastHit = m_lastHit;
        }

        /// <summary>
        /// Displays the context menu if it's right-clicked.
        /// </summary>
        /// <param name="sender">Reserved for future use.</param>
        /// <param name="e">Reserved for future use.</param>
        void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Find out what item we're right-clicking on.
                Point clientClick = new Point(e.X, e.Y);
                object item = m_treeControl.GetItemAt(clientClick);
                DomObject domItem = item as DomObject;

                if (domItem != null)
                {
                    // Get all the commands that the current DomObject has as a list of tags.
                    List<object> tags = new List<object>(GetPopupCommandTags(domItem));

                    // Run the context menu.
                    Point clientxy = m_treeControl.Control.PointToScreen(clientClick);
                    m_commandService.RunContextMenu(tags, clientxy);
                }
            }
        }

        /// <summary>
        /// Perform changing the label when user commits the label in the tree.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A LabelEditedEventArgs that thecontains the event data.</param>
        void treeControl_LabelEdited(object sender, LabelEditedEventArgs<object> e)
        {
            DomObject obj = e.Item as DomObject;
            if (obj != null)
            {
                INameable nameable = obj.CreateInterface<INameable>();
                if (nameable != null)
                {
                    // The rename goes through the recorder as a logical command, so it can be
                    // undone.
                    Context.Recorder.DoLogicalCommand(() => nameable.Name = e.Label, 
                        Localization.Label);
                }
            }
        }
        #endregion

        #region Callback functions

        /// <summary>
        /// Re-does the load when another document is loaded.  The code is designed
        /// like this because there's no sequencing of the events between what's handled
        /// in this class and the tabbed document container for this particular editor.
        /// </summary>
        /// <param name="sender">Reserved for future use.</param>
        /// <param name="e">Reserved for future use.</param>
        void repository_CollectionReloaded(object sender, CollectionEventArgs e)
        {
            this.Load();
        }

        /// <summary>
        /// Invalidates all the items in the tree when the source control status updates.
        /// </summary>
        /// <param name="sender">Reserved for future use.</param>
        /// <param name="e">Reserved for future use.</param>
        void sourceControl_StatusChanged(object sender, SourceControlEventArgs e)
        {
            m_treeControl.UpdateItems();
        }

        /// <summary>
        /// When the plugin manager loaded we check to see if the source control plugin was
        /// loaded.
        /// </summary>
        /// <param name="sender">Reserved for future use.</param>
        /// <param name="e">Reserved for future use.</param>
        void pluginManager_PluginLoaded(object sender, PluginEventArgs e)
        {
            // Only the first source control plugin is taken. Once one is known, from Init or from
            // an earlier load, later plugins are ignored.
            if (m_sourceControlService == null)
            {
                m_sourceControlService = e.Plugin as ISourceControlService;
                if (m_sourceControlService != null)
                {
                    m_sourceControlService.CollectionStatusChanged +=
                        this.sourceControl_StatusChanged;

                    // Reload, because it wasn't initialized when we started.
                    if (m_gameDocument != null)
                    {
                        this.Load();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the tree when the hierarchy changes.
        /// </summary>
        /// <param name="sender">Reserved for future use.</param>
        /// <param name="e">Reserved for future use.</param>
        void logicalHierarchyChanged(object sender, 
            DomLogicalHierarchyEventArgs e)
        {
            m_treeControl.Refresh(sender);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Unloads from the tree control (resets it).
        /// </summary>
        private void Unload()
        {
            // Clear last-hit memory.
            m_lastHit = null;
            m_treeAdaptor.LastHit = null;

            // Bind the tree control to nothing to unload.
            m_treeAdaptor.Bind(null, null);
        }

        /// <summary>
        /// Loads the entire dom into the tree.
        /// </summary>
        private void Load()
        {
            // Wipe the contents of the TreeControl before loading.
            this.Unload();

            // Find RootDomObject which holds Sequences inside its Children collection
            IGameObjectFolder folder = null;
            // Assumes a document is bound. If CollectionReloaded fires before
            // Bind, m_gameDocument is null and this throws.
            IGame gameObject = m_gameDocument.MasterCollection.RootDomObject.CreateInterface<IGame>();
            if (gameObject != null)
            {
                folder = gameObject.GetFolder<IGameObjectFolder>();
            }

            // See if there are any game objects at all.  If there are, then proceed with
            // the load, otherwise the tree control isn't given any data.
            if (folder != null)
            {
                // Bind the tree adaptor to the root game object folder so that the tree 
                // control gets the ball rolling.
                m_treeAdaptor.Bind(DomEditor.Repository, gameObject.InternalObject);

                // Find out what extra commands we need to show on the tree control.
                TreeControlMode mode = m_sourceControlService != null ?
                    TreeControlMode.Label | TreeControlMode.Image | TreeControlMode.Indicator :
                    TreeControlMode.Label | TreeControlMode.Image;

                m_treeControl.Bind(m_treeAdaptor, m_selectionAdaptor, mode);
            }
        }
        #endregion

        #region Fields
        private ImageList m_imageList;
        private ITreeControl<object> m_treeControl;
        private TreeAdaptor m_treeAdaptor;
        private SelectionAdaptor m_selectionAdaptor;
        private GameDocument m_gameDocument;
        private object m_lastHit;
        private Point m_clientPoint;
        private StandardControlGroup m_controlGroup;
        private ICommandService m_commandService;
        private ISourceControlService m_sourceControlService;
        private int m_verticalScrollSpeed = 100;
        private int m_indent = 12;
        #endregion

        #region Internal classes
        /// <summary>
        /// Hooks the tree control up to the dom.
        /// Implements <see cref="ITreeAdaptor<object>"/>
        /// </summary>
        class TreeAdaptor : ITreeAdaptor<object>, IDisposable
        {
            #region Dom Callback functions
            public event EventHandler<ItemInsertedEventArgs<object>> ItemInserted;
            public event EventHandler<ItemRemovedEventArgs<object>> ItemRemoved;
            public event EventHandler<ItemChangedEventArgs<object>> ItemChanged;
            public event EventHandler Reloaded;
            #endregion

            /// <summary>
            /// The constructor hooks the tree adaptor up to a particular 
            /// <see cref="GameLister"/> so we know what <see cref="ImageList"/>
            /// to use, etc.
            /// </summary>
            /// <param name="gameLister">The game lister to hook up to</param>
            public TreeAdaptor(GameLister gameLister)
            {
                m_gameLister = gameLister;
            }

            /// <summary>
            /// Dispose binds to null, which unhooks all repository events and raises one last
            /// Reloaded.
            /// </summary>
            public void Dispose()
            {
                // Make absolutely sure that the dom callbacks are unregistered when the adaptor
                // dies so we don't leave any pointers lying around while .Net is trashing undead
                // references that our code might be using.
                this.Bind(null, null);
            }

            #region Binding
            /// <summary>
            /// Binds the tree adaptor to a repository and where to start.
            /// </summary>
            /// <param name="repository">The repository to use for loading</param>
            /// <param name="root">
            /// Where to start.  The first visible item will be the parent
            /// of this item.
            /// </param>
            public void Bind(DomRepository repository, DomObject root)
            {
                // Rebinding to the same repository and root is a no-op and raises no Reloaded. A
                // different pair unhooks the old repository before hooking the new one, so
                // handlers are never registered twice.
                if (m_repository != repository || m_root != root)
                {
                    if (m_repository != null)
                    {
                        // Remove registrations from old dom.
                        m_repository.AttributeChanged -= this.repository_AttributeChanged;
                        m_repository.ValueChanged -= this.repository_ValueChanged;
                        m_repository.ChildInserted -= this.repository_ChildInserted;
                        m_repository.ChildRemoved -= this.repository_ChildRemoved;
                    }

                    // Remember the new settings
                    m_repository = repository;
                    m_root = root;

                    if (m_repository != null)
                    {
                        // Hook onto the dom callbacks
                        m_repository.AttributeChanged += this.repository_AttributeChanged;
                        m_repository.ValueChanged += this.repository_ValueChanged;
                        m_repository.ChildInserted += this.repository_ChildInserted;
                        m_repository.ChildRemoved += this.repository_ChildRemoved;
                    }

                    // The thing is reloaded because it's been bound to a different
                    // thing.
                    this.OnReloaded();
                }
            }
            #endregion

            #region Interface implementation

            /// <summary>
            /// The last item hit by a drag.  This was put in because the target
            /// location for a drag drop is not the same as the mouse cursor position.
            /// If you want to know which item is at the top, you need the last hit.
            /// </summary>
            public object LastHit
            {
                get { return m_lastHit; }
                set { m_lastHit = value; }
            }

            /// <summary>
            /// The root item - the parent of the top-most visible item.
            /// </summary>
            public object Root
            {
                get { return m_root; }
            }

            /// <summary>
            /// The image list used for the items in the tree.
            /// </summary>
            public ImageList Images
            {
                get { return m_gameLister.m_imageList; }
            }

            /// <summary>
            /// Reports a list of <see cref="DomObject"/>s that are children of the 
            /// <paramref name="parent"/>.
            /// </summary>
            /// <param name="parent">
            /// The parent item to get children for.  This is guaranteed to be the same
            /// as one of the items returned by an expansion or the root for the first
            /// request.
            /// </param>
            /// <returns>
            /// An enumerator over the children.
            /// </returns>
            public IEnumerable<object> GetChildren(object parent)
            {
                DomObject domObject = parent as DomObject;
                if (domObject != null)
                {
                    List<object> children = new List<object>();

                    ITreeListable treeListable =
                        domObject.CreateInterface<ITreeListable>();
                    if (treeListable != null)
                    {
                        foreach (DomObject child in treeListable.GetListableChildren())
                        {
                            children.Add(child);
                        }
                    }
                    else
                    {
                        foreach (DomObject child in DomLogicalHierarchy.GetChildren(domObject))
                        {
                            children.Add(child);
                        }
                    }

                    // If there are DomMetaElements that are ObjectRef's, then dummy up a ObjectSlot
                    // so that the tree can be expanded.
                    ISlotHandler slotHandler = domObject.CreateInterface<ISlotHandler>();
                    if (slotHandler != null)
                    {
                        foreach(ObjectSlot slot in slotHandler.GetSlots())
                        {
					        children.Add(slot);
                        }

                        // Sort by AssetType/AssetName
                        children.Sort(CompareByMetaData);
                    }
                    else
                    {
                        bool sortDone = false;

                        // Add dummy slots for objects that aren't there.
                        foreach (DomMetaElement metaElement in domObject.Type.Children)
                        {
                            if (ObjectRef.Type.IsAssignableFrom(metaElement.Type))
                            {
                                // A placeholder slot is added only while the element has room for
                                // more children. For example, with MaxOccurs 2 and one child
                                // present, one slot is shown; with two children present, none is
                                // shown.
                                if (domObject.GetChildren(metaElement).Count < metaElement.MaxOccurs)
                                {
                                    children.Add(new ObjectSlot(domObject, metaElement));
                                    sortDone = true;
                                }
                            }
                        }

                        // If there's at least one slot there, then have sort once the rest of the
                        // group contents have been inserted.
                        if (sortDone)
                        {
                            // Sort by AssetType/AssetName
                            children.Sort(CompareByMetaData);
                        }
                    }
                    return children;
                }
                // A shared empty array is returned for items that are not DomObjects, such as
                // slots, so slots never expand.
                return s_emptyChildList;
            }

            /// <summary>
            /// Gets the tree info representing a particular <paramref name="item"/>.
            /// The metadata includes the label, icon and indicator.
            /// </summary>
            /// <param name="item">The item to get data for</param>
            /// <param name="info">Where to store the item info.</param>
            public void GetInfo(object item, ItemInfo info)
            {
                DomObject domObject = item as DomObject;
                if (domObject != null)
                {
                    // Show label and stuff from Listable
				    IEnumerable<IListable> datas = domObject.CreateInterfaces<IListable>();
				    foreach (IListable data in datas)
				    {
					    data.GetInfo(info);
				    }

                    // If its a dom object ref, then wrap brackets around the text so that
                    // it appears to be read only (like the System.Transforms.Library)
                    if (domObject.CanCreateInterface<IDomObjectReference>())
                    {
                        // Reference objects get their element name in brackets in front of the
                        // label, which was filled in by the IListable loop above.
                        info.Label = "[" + domObject.MetaElement.Name + "] " + info.Label;
                    }

                    // Donate source control information
                    if (m_gameLister.m_sourceControlService != null)
                    {
                        ISourceControlled sourceControlled =
                            domObject.CreateInterface<ISourceControlled>();
                        if (sourceControlled != null)
                        {
                            SourceControlStatus status = sourceControlled.GetStatus(
                                m_gameLister.m_sourceControlService);
                            // Statuses not listed here leave the indicator as it was.
                            switch (status)
                            {
                                case SourceControlStatus.CheckedIn:
                                    info.Indicator = Indicator.SourceCheckedIn;
                                    break;
                                case SourceControlStatus.CheckedOutOther:
                                    info.Indicator = Indicator.SourceCheckedOutOther;
                                    break;
                                case SourceControlStatus.CheckedOut:
                                    info.Indicator = Indicator.SourceCheckedOut;
                                    break;
                            }
                        }
                    }

                    // Do the virtual call to allow a derived class to donate info.
                    m_gameLister.GetInfo(domObject, info);
                }
                else
                {
                    // Any item that is not a DomObject is assumed to be an ObjectSlot. Another
                    // item type would throw a NullReferenceException here.
                    ObjectSlot slot = item as ObjectSlot;
				    info.Label = slot.Child.Name;
				    info.ImageIndex = info.ImageList.Images.IndexOfKey(
                        "Pridaren.Games.Editors.Resources.assetRef_virtual.png");
                }
            }

            /// <summary>
            /// Performs a drag drop with a particular list of items to be dragged.
            /// </summary>
            /// <remarks>
            /// Turns the path to each DomObject into the type that other parts of this
            /// editor know how to get to.
            /// </remarks>
            /// <param name="items">The items to be dragged</param>
            /// <param name="control">The tree control that is the source of the drag drop</param>
            public void DoDragDrop(ICollection<Path<object>> items, Control control)
            {
                List<Path<DomObject>> domObjects = new List<Path<DomObject>>(items.Count);
                foreach (Path<object> item in items)
                {
                    // Only paths ending in a DomObject are dragged. Slots are filtered out, and if
                    // nothing remains, no drag starts.
                    DomObject domObject = item.Last as DomObject;
                    if (domObject != null)
                    {
                        domObjects.Add(item.Convert<DomObject>());
                    }
                }
                if (domObjects.Count > 0)
                {
                    Path<DomObject>[] dragItems = domObjects.ToArray();
                    control.DoDragDrop(dragItems,
                        DragDropEffects.Move | DragDropEffects.Copy |
                        DragDropEffects.Link | DragDropEffects.Scroll);
                }
            }
            #endregion

            #region Callback redirectors
            private void OnItemInserted(ItemInsertedEventArgs<object> e)
            {
                EventHandler<ItemInsertedEventArgs<object>> handler =
                    ItemInserted;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            private void OnItemRemoved(ItemRemovedEventArgs<object> e)
            {
                EventHandler<ItemRemovedEventArgs<object>> handler =
                    ItemRemoved;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            private void OnItemChanged(ItemChangedEventArgs<object> e)
            {
                EventHandler<ItemChangedEventArgs<object>> handler =
                    ItemChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            private void OnReloaded()
            {
                EventHandler handler = Reloaded;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            #endregion

            #region Dom callback functions
            /// <summary>
            /// Redirect the dom event to the tree control as a more generic event.
            /// </summary>
            /// <param name="sender">Reserved for future use.</param>
            /// <param name="e">Has information for which dom object attribute has changed</param>
            void repository_AttributeChanged(object sender, AttributeEventArgs e)
            {
                // An index of -1 is passed because the changed item's position is not computed
                // here. The same object is given as both the old and the new item.
                this.OnItemChanged(
                    new ItemChangedEventArgs<object>(-1, e.DomObject, e.DomObject));
            }

            /// <summary>
            /// Redirect the dom event to the tree control as a more generic event.
            /// </summary>
            /// <param name="sender">Reserved for future use.</param>
            /// <param name="e">Has information for which dom object value has changed</param>
            void repository_ValueChanged(object sender, ValueEventArgs e)
            {
                this.OnItemChanged(
                    new ItemChangedEventArgs<object>(-1, e.DomObject, e.DomObject));
            }

            /// <summary>
            /// Redirect the dom event to the tree control as a more generic event.
            /// </summary>
            /// <param name="sender">Reserved for future use.</param>
            /// <param name="e">Has information for which dom object was inserted and where it went</param>
            void repository_ChildInserted(object sender, ChildEventArgs e)
            {
                DomObject parent = e.Parent;

                // Check whether to re-parent it to the last-hit item.
                DomObject hit = this.LastHit as DomObject;
                if (hit != null)
                {
                    foreach (DomObject child in DomLogicalHierarchy.GetChildren(hit))
                    {
                        if (child == e.NewChild)
                        {
                            parent = hit;
                            break;
                        }
                    }
                }

                // Have to tell the tree control about the added item.
                int childIndex = this.GetChildIndex(e.NewChild, parent);
                if (childIndex >= 0)
                {
                    this.OnItemInserted(
                        new ItemInsertedEventArgs<object>(childIndex, e.NewChild, parent));
                }

                // See if this insertion just filled in a slot.
                IDomObjectReference refInterface = e.NewChild.CreateInterface<IDomObjectReference>();
                if (refInterface != null)
                {
                    DomObject target = ((IDomObjectInterface)refInterface).InternalObject;
                    DomMetaElement metaElement = target.MetaElement;

                    IList<DomObject> metaChildren = e.Parent.GetChildren(metaElement);
                    // When the new reference brings the element's child count up to MaxOccurs, the
                    // placeholder slot shown for that element is no longer valid, so a removal is
                    // raised for it. The slot is built fresh here, so the tree control must match
                    // it by equality rather than by identity for the removal to take effect.
                    if (metaChildren.Count >= metaElement.MaxOccurs)
                    {
                        // Create a phantom slot and remove it.
                        ObjectSlot slot = new ObjectSlot(e.Parent, metaElement);
                        this.OnItemRemoved(
                            new ItemRemovedEventArgs<object>(-1, slot));
                    }
                }
            }

            /// <summary>
            /// Redirect the dom event to the tree control as a more generic event.
            /// </summary>
            /// <param name="sender">Reserved for future use.</param>
            /// <param name="e">Has information for which dom object was removed and what its parent was</param>
            void repository_ChildRemoved(object sender, ChildEventArgs e)
            {
                // The removal is raised before the slot check so the tree drops the old child
                // before a placeholder can take its place.
                this.OnItemRemoved(
                    new ItemRemovedEventArgs<object>(-1, e.OldChild, e.Parent));

                // See if this removal has opened a slot.
                IDomObjectReference refInterface = e.OldChild.CreateInterface<IDomObjectReference>();
                if (refInterface != null)
                {
                    DomObject parent = e.Parent;
                    DomObject target = ((IDomObjectInterface)refInterface).InternalObject;
                    DomMetaElement metaElement = target.MetaElement;

                    IList<DomObject> metaChildren = parent.GetChildren(metaElement);
                    // Only the transition from full to one-below-full opens a slot. For example,
                    // with MaxOccurs 3, going from 3 children to 2 adds the slot, while going from
                    // 2 to 1 adds nothing because the slot is already shown.
                    if (metaChildren.Count == metaElement.MaxOccurs - 1)
                    {
                        // Create a phantom slot and insert it.
                        ObjectSlot slot = new ObjectSlot(parent, metaElement);
                        // The index is found by recomputing the sorted child list, so it lines up
                        // with what GetChildren reports. A result of -1 means the slot is not
                        // listed, and no insertion is raised.
                        int index = this.GetChildIndex(slot, parent);
                        if (index >= 0)
                        {
                            this.OnItemInserted(
                                new ItemInsertedEventArgs<object>(index, slot, parent));
                        }
                    }
                }
            }
            #endregion

            #region Private helper methods and types
            private int GetChildIndex(object child, object parent)
            {
                int childIndex = 0;
                IEnumerable<object> children = this.GetChildren(parent);
                foreach (object o in children)
                {
                    if (o.Equals(child))
                    {
                        return childIndex;
                    }
                    ++childIndex;
                }
                return -1;
            }

            /// <summary>
            /// Compares two objects for order using DomMetaElement
            /// Implements AssetType Type followed by AssetName 
            /// Method ensures that non asset (real) references appear at top alphabetically 
            /// event in lists with reference and asset names with mixed capitalization. 
            /// Sort order example: (REAL)Foo, (ASSET)AssetType, (ASSET)AssetNAme, (REF)Zoom
            /// 
            /// Test uses bogus Character Z appended to front of string. This prevents bitwise 
            /// comparison failing because real prefix portion of names matches asset name portion of string. 
            /// Example when comparing references to asset names in graph:
            ///   { m_assetName, dude, m_assetType }
            /// 
            ///     Before fix:      Sort ==  { dude, m_assetName, m_assetType }
            ///     After fix:       Sort ==  { m_assetName, m_assetType, dude }
            /// 
            /// </summary>
            /// <param name="o1">The left-hand object represented by an item in the list</param>
            /// <param name="o2">The right-hand object being compared</param>
            /// <returns>0 for equality, negative if left hand sorts first, else positive.</returns>
            private static int CompareByMetaData(object o1, object o2)
            {
                // Items that are neither DomObject nor ObjectSlot keep the empty string and
                // therefore sort before everything else.
                string t1 = "";
                string t2 = "";

                DomObject dom1 = o1 as DomObject;
                // Slots and object references get a "ZZZ" prefix so that, in an ordinal compare,
                // they sort after plain local children whose names start with letters before
                // "ZZZ". A local name such as "Zoo" still sorts ahead of a reference named "Aaa",
                // because "Zo" compares before "ZZ" only when case rules allow it; the rule is
                // weak for names starting with Z.
                if (dom1 != null)
                {
                    t1 = dom1.MetaElement.Name;

                    // This if statement is a hack to perform minimal sorting between Asset Names and 
                    // others if local names (real ones) start with words they rarely start with.
                    // Any members on the list that are real local property values will appear above 
                    // the the asset reference names... unless they are written like "A North".
                    if (ObjectRef.Type.IsAssignableFrom(dom1.MetaElement.Type))
                    {
                        t1 = "ZZZ" + t1;    
                    }
                }
                else
                {
                    ObjectSlot slot1 = o1 as ObjectSlot;
                    if (slot1 != null) // METADATA HACK: Should work entirely thru interfaces
                    {
                        // The trailing "_" on slot names keeps a slot after a real reference with
                        // the same element name, since "ZZZname" is a prefix of "ZZZname_" and so
                        // compares first.
                        t1 = "ZZZ" + slot1.Child.Name + "_"; // "_" keeps normal alphabetical order for multiple slots
                    }
                }

                DomObject dom2 = o2 as DomObject;
                if (dom2 != null)
                {
                    t2 = dom2.MetaElement.Name;
                    if (ObjectRef.Type.IsAssignableFrom(dom2.MetaElement.Type))
                    {
                        t2 = "ZZZ" + t2;
                    }
                }
                else
                {
                    ObjectSlot slot2 = o2 as ObjectSlot;
                    if (slot2 != null) // METADATA HACK
                    {
                        t2 = "ZZZ" + slot2.Child.Name + "_";
                    }
                }

                // String.CompareTo uses the current culture, so the order can differ between
                // machines with different culture settings.
                return t1.CompareTo(t2);
            }
            #endregion

            #region Fields
            /// <summary>
            /// The repository to bind to.
            /// </summary>
            DomRepository m_repository;
            
            /// <summary>
            /// The root dom object to start creating the bindings from.
            /// </summary>
            DomObject m_root;

            /// <summary>
            /// The game lister
            /// </summary>
            GameLister m_gameLister;

            /// <summary>
            /// The last item hit when dragging.
            /// </summary>
            public object m_lastHit;

            /// <summary>
            /// Optimization - use final placeholder arrays instead of recreating
            /// them everytime.
            /// </summary>
            private static DomObject[] s_emptyDomObjectList = new DomObject[0];
            private static object[] s_emptyChildList = new object[0];
            #endregion
        }

        /// <summary>
        /// Converts the selection between multi-selection of <see cref="DomObject"/>
        /// and <see cref="object"/>
        /// </summary>
        private class SelectionAdaptor :
            MultiSelectionAdaptor<Path<DomObject>, Path<object>>
        {
            #region Interface implementation
            /// <summary>
            /// Convert a path type to another.
            /// </summary>
            /// <param name="path">The path to convert</param>
            /// <returns>The converted path</returns>
            protected override Path<DomObject> Convert(Path<object> path)
            {
                // Paths ending in a slot or another non-DomObject item convert to null, leaving
                // them out of the DOM selection.
                if (path.Last is DomObject)
                {
                    return path.Convert<DomObject>();
                }
                return null;
            }

            /// <summary>
            /// Convert a path type from one to another
            /// </summary>
            /// <param name="path">The path to convert</param>
            /// <returns>The converted path</returns>
            protected override Path<object> Convert(Path<DomObject> path)
            {
                return path.Convert<object>();
            }
            #endregion
        }
        #endregion
    }
}
