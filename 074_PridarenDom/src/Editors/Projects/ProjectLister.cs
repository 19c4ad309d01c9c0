/*
 * Shows a document's object folder as an editable Windows Forms tree and lets users move DOM
 * objects into it by drag and drop. TreeAdaptor supplies the tree's children and labels from the
 * DOM, adds ObjectSlot placeholders for reference children that still have room, and turns
 * repository change events into tree insert, remove and change events. Mouse and drag handlers
 * store the item under the pointer in both m_lastHit and the adaptor's LastHit, and CanInsert and
 * Insert act on that item, either adding a logical child or filling a slot with a new reference.
 * Bind takes effect only when the root supports IObjectProject, and Load rebinds the adaptor and
 * the tree each time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Selection;
using Pridaren.Editors.Services;

#endregion // Using Directives

namespace Pridaren.Dom.Editors.Projects
{
    public class ProjectLister : DomEditor
    {
        #region Subclasses

        /// <summary>
        /// Placeholder tree item for an owner's child element that can still accept a reference;
        /// equality is by owner and element, so a freshly built slot matches one already shown in
        /// the tree.
        /// </summary>
        private class ObjectSlot
        {
            /// <summary>
            /// The real DOM object whose child list the slot would add to.
            /// </summary>
            public readonly DomObject Owner;
            /// <summary>
            /// The child element whose occurrences the slot counts against MaxOccurs.
            /// </summary>
            public readonly DomMetaElement Child;

            public ObjectSlot(DomObject owner, DomMetaElement child)
            {
                Owner = owner;
                Child = child;
            }

            /// <summary>
            /// Tests a reference target by building a throwaway owner of the same type with one new
            /// child of the slot's element, asking that child's IDomObjectReference whether it can
            /// reference the object, then detaching it, so the real owner is never touched by the
            /// probe.
            /// </summary>
            public bool CanAdd(DomObject domObject)
            {
                // Read from the real owner, these children decide the max-occurs check below: with
                // MaxOccurs 3, two existing children still leave room, three do not.
                IList<DomObject> children = Owner.GetChildren(Child);

                // check for compatible types
                DomObject owner = new DomObject(Owner.Type);
                DomObject child = new DomObject(Child);
                owner.AddChild(Child, child);
                IDomObjectReference reference = child.CreateInterface<IDomObjectReference>();
                bool compatibleTypes = reference.CanReference(domObject);
                owner.RemoveChild(child);

                // check for max occurs
                return (compatibleTypes && children.Count < Child.MaxOccurs);
            }

            /// <summary>
            /// Fills the slot by creating a child of the slot's element, pointing its
            /// IDomObjectReference at the given object, then attaching it to the owner; the given
            /// object itself is not detached from its parent.
            /// </summary>
            public void Add(DomObject domObject)
            {
                // the new child knows about its type
                DomObject newChild = new DomObject(Child);
                IDomObjectReference reference = newChild.CreateInterface<IDomObjectReference>();
                reference.InternalReference = domObject;

                // add to the owner
                Owner.AddChild(Child, newChild);
            }

            /// <summary>
            /// Two slots are equal when they share owner and element, which lets GetChildIndex and
            /// the tree find a slot through a new instance.
            /// </summary>
            public override bool Equals(object obj)
            {
                ObjectSlot other = obj as ObjectSlot;
                if (other == null) return false;
                return Owner.Equals(other.Owner) && Child.Equals(other.Child);
            }

            /// <summary>
            /// XOR of the two hashes keeps hashing consistent with Equals, which compares the same
            /// pair.
            /// </summary>
            public override int GetHashCode()
            {
                return Owner.GetHashCode() ^ Child.GetHashCode();
            }
        }

        /// <summary>
        /// Converts between the tree's object paths and the context's DomObject paths; a path
        /// ending in an ObjectSlot converts to null rather than a DOM path.
        /// </summary>
        private class SelectionAdaptor :
              MultiSelectionAdaptor<Path<DomObject>, Path<object>>
        {
            protected override Path<DomObject> Convert(Path<object> path)
            {
                DomObject domObject = path.Last as DomObject;
                if (domObject != null)
                {
                    return path.Convert<DomObject>();
                }
                return null;
            }
            protected override Path<object> Convert(Path<DomObject> path)
            {
                return path.Convert<object>();
            }
        }

        private class TreeAdaptor : ITreeAdaptor<object>, IDisposable
        {
            private static DomObject[] s_emptyDomObjectList = new DomObject[0];
            /// <summary>
            /// Shared result for items that are not DomObjects, such as slots, so they show no
            /// children.
            /// </summary>
            private static object[] s_emptyChildList = new object[0];

            #region Members

            /// <summary>
            /// Child elements whose type is assignable to this type get placeholder slots while
            /// their occurrence count is below MaxOccurs.
            /// </summary>
            private DomComplexType m_slotType;
            private DomRepository m_repository;
            private DomObject m_root;
            private ImageList m_imageList;
            /// <summary>
            /// Item under the pointer, set by the owning editor; ChildInserted uses it to choose
            /// the parent a new child is reported under.
            /// </summary>
            public object m_lastHit;

            #endregion // Members

            #region Constructors

            public TreeAdaptor(DomComplexType slotType, ImageList imageList)
            {
                m_slotType = slotType;
                m_imageList = imageList;
            }

            #endregion // Constructors

            #region IDisposable Members

            /// <summary>
            /// Unbinding unhooks the repository handlers and raises Reloaded with no root.
            /// </summary>
            public void Dispose()
            {
                Bind(null, null);
            }

            #endregion // IDisposable Members

            #region Methods

            /// <summary>
            /// Does nothing when both repository and root are unchanged; otherwise moves the four
            /// event subscriptions from the old repository to the new one and raises Reloaded so
            /// the tree rebuilds. Passing nulls only detaches.
            /// </summary>
            public void Bind(DomRepository repository, DomObject root)
            {
                if (m_repository != repository || m_root != root)
                {
                    if (m_repository != null)
                    {
                        // Unsubscribing from the old repository first stops its edits from raising
                        // tree events after a rebind.
                        m_repository.AttributeChanged -= repository_AttributeChanged;
                        m_repository.ValueChanged -= repository_ValueChanged;
                        m_repository.ChildInserted -= repository_ChildInserted;
                        m_repository.ChildRemoved -= repository_ChildRemoved;
                    }

                    m_repository = repository;
                    m_root = root;

                    if (m_repository != null)
                    {
                        m_repository.AttributeChanged += repository_AttributeChanged;
                        m_repository.ValueChanged += repository_ValueChanged;
                        m_repository.ChildInserted += repository_ChildInserted;
                        m_repository.ChildRemoved += repository_ChildRemoved;
                    }

                    OnReloaded();
                }
            }

            #endregion // Methods

            #region Properties

            public object LastHit
            {
                get { return m_lastHit; }
                set { m_lastHit = value; }
            }

            public object Root { get { return m_root; } }

            public System.Windows.Forms.ImageList Images
            {
                get { return m_imageList; }
            }

            #endregion // Properties

            #region Events

            private EventHandler<ItemInsertedEventArgs<object>> ItemInsertedHandlers;
            public event EventHandler<ItemInsertedEventArgs<object>> ItemInserted
            {
                add { ItemInsertedHandlers += value; }
                remove { ItemInsertedHandlers -= value; }
            }

            private EventHandler<ItemRemovedEventArgs<object>> ItemRemovedHandlers;
            public event EventHandler<ItemRemovedEventArgs<object>> ItemRemoved
            {
                add { ItemRemovedHandlers += value; }
                remove { ItemRemovedHandlers -= value; }
            }

            private EventHandler<ItemChangedEventArgs<object>> ItemChangedHandlers;
            public event EventHandler<ItemChangedEventArgs<object>> ItemChanged
            {
                add { ItemChangedHandlers += value; }
                remove { ItemChangedHandlers -= value; }
            }

            private EventHandler ReloadedHandlers;
            public event EventHandler Reloaded
            {
                add { ReloadedHandlers += value; }
                remove { ReloadedHandlers -= value; }
            }

            #endregion // Events

            #region ITreeAdapter Members

            /// <summary>
            /// Only DomObjects have children. The list is the ITreeListable children when the
            /// object supports that interface, else its logical children, followed by one slot for
            /// each child element of slot type that has room, then sorted by CompareByMetaData.
            /// </summary>
            public virtual IEnumerable<object> GetChildren(object parent)
            {
                DomObject domObject = parent as DomObject;
                if (domObject != null)
                {
                    List<object> list = new List<object>();

                    // get the children from ITreeListable if it is supported
                    ITreeListable treeListable = domObject.CreateInterface<ITreeListable>();
                    if (treeListable != null)
                    {
                        foreach (DomObject child in treeListable.GetListableChildren())
                        {
                            list.Add(child);
                        }
                    }
                    else
                    {
                        // or get the standard logical children
                        foreach (DomObject child in DomLogicalHierarchy.GetChildren(domObject))
                        {
                            list.Add(child);
                        }
                    }

                    // add in slots for missing children
                    foreach (DomMetaElement child in domObject.Type.Children)
                    {
                        if (m_slotType.IsAssignableFrom(child.Type))
                        {
                            // With MaxOccurs 1 and no existing child a slot is added; once that
                            // child exists the slot is left out.
                            if (domObject.GetChildren(child).Count < child.MaxOccurs)
                            {
                                list.Add(new ObjectSlot(domObject, child));
                            }
                        }
                    }

                    // sort the children
                    list.Sort(CompareByMetaData);
                    return list;
                }

                return s_emptyChildList;
            }

            /// <summary>
            /// Every IListable on the object fills the info in turn, so a later one can overwrite
            /// an earlier value; reference objects then get their element name prefixed. Any item
            /// that is not a DomObject is cast to ObjectSlot and labelled by its element name.
            /// </summary>
            public virtual void GetInfo(object item, ItemInfo info)
            {
                DomObject domObject = item as DomObject;
                if (domObject != null)
                {
                    // visual info from IListable
                    IEnumerable<IListable> listables = domObject.CreateInterfaces<IListable>();
                    foreach (IListable listable in listables)
                    {
                        listable.GetInfo(info);
                    }

                    // distinguish references
                    if (domObject.CanCreateInterface<IDomObjectReference>())
                    {
                        // For element "Link" and label "Box" the shown text becomes "[Link] Box".
                        info.Label = "[" + domObject.MetaElement.Name + "] " + info.Label;
                    }
                }
                else
                {
                    // setup an empty slot for a child
                    ObjectSlot objectSlot = (ObjectSlot)item;
                    info.Label = objectSlot.Child.Name;
                }
            }

            /// <summary>
            /// Only paths ending in a DomObject are dragged, as an array of Path&lt;DomObject&gt;
            /// with the Move effect; a selection of slots only starts no drag.
            /// </summary>
            public virtual void DoDragDrop(ICollection<Path<object>> items, System.Windows.Forms.Control control)
            {
                List<Path<DomObject>> objectItems = new List<Path<DomObject>>(items.Count);
                foreach (Path<object> item in items)
                {
                    DomObject domObject = item.Last as DomObject;
                    if (domObject != null)
                    {
                        objectItems.Add(item.Convert<DomObject>());
                    }
                }

                if (objectItems.Count > 0)
                {
                    Path<DomObject>[] paths = objectItems.ToArray();
                    control.DoDragDrop(paths, DragDropEffects.Move);
                }
            }

            #endregion // ITreeAdapter Members

            #region Protected Methods

            /// <summary>
            /// The delegate is copied to a local before the null check and call, the usual pattern
            /// for raising an event.
            /// </summary>
            public void OnItemInserted(ItemInsertedEventArgs<object> e)
            {
                EventHandler<ItemInsertedEventArgs<object>> handler = ItemInsertedHandlers;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            public void OnItemRemoved(ItemRemovedEventArgs<object> e)
            {
                EventHandler<ItemRemovedEventArgs<object>> handler = ItemRemovedHandlers;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            public void OnItemChanged(ItemChangedEventArgs<object> e)
            {
                EventHandler<ItemChangedEventArgs<object>> handler = ItemChangedHandlers;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            public void OnReloaded()
            {
                EventHandler handler = ReloadedHandlers;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            #endregion // Protected Methods

            #region Private Methods

            /// <summary>
            /// Attribute and value changes both report the object as changed, with index -1 and the
            /// same object as old and new item.
            /// </summary>
            void repository_AttributeChanged(object sender, AttributeEventArgs e)
            {
                OnItemChanged(new ItemChangedEventArgs<object>(-1, e.DomObject, e.DomObject));
            }

            void repository_ValueChanged(object sender, ValueEventArgs e)
            {
                OnItemChanged(new ItemChangedEventArgs<object>(-1, e.DomObject, e.DomObject));
            }

            /// <summary>
            /// The new child is reported under e.Parent unless it is a logical child of the
            /// last-hit object, in which case it goes under that item, matching the tree's logical
            /// view. Its index comes from recomputing the parent's sorted children; -1 means it is
            /// not listed there and no insert is raised.
            /// </summary>
            void repository_ChildInserted(object sender, ChildEventArgs e)
            {
                DomObject parent = e.Parent;
                // LastHit holds a slot or nothing as often as an object, so the cast can yield
                // null and the reported parent stays e.Parent.
                DomObject lastHit = LastHit as DomObject;
                if (lastHit != null)
                {
                    foreach (DomObject child in DomLogicalHierarchy.GetChildren(lastHit))
                    {
                        if (child == e.NewChild)
                        {
                            parent = lastHit;
                            break;
                        }
                    }
                }

                // insert the new child
                int index = GetChildIndex(e.NewChild, parent);
                if (index >= 0)
                {
                    OnItemInserted(new ItemInsertedEventArgs<object>(index, e.NewChild, parent));
                }

                // remove slot?
                IDomObjectReference reference = e.NewChild.CreateInterface<IDomObjectReference>();
                if (reference != null)
                {
                    DomMetaElement metaElement = reference.InternalObject.MetaElement;
                    IList<DomObject> children = e.Parent.GetChildren(metaElement);
                    if (children.Count >= metaElement.MaxOccurs)
                    {
                        OnItemRemoved(new ItemRemovedEventArgs<object>(-1, new ObjectSlot(e.Parent, metaElement)));
                    }
                }
            }

            /// <summary>
            /// Reports the removed child, then adds a slot back only when the count has just
            /// dropped to one below MaxOccurs, e.g. MaxOccurs 1 with zero left; a lower count
            /// already had a slot.
            /// </summary>
            void repository_ChildRemoved(object sender, ChildEventArgs e)
            {
                OnItemRemoved(new ItemRemovedEventArgs<object>(-1, e.OldChild, e.Parent));

                // create slot?
                IDomObjectReference reference = e.OldChild.CreateInterface<IDomObjectReference>();
                if (reference != null)
                {
                    DomObject parent = e.Parent;
                    DomMetaElement metaElement = reference.InternalObject.MetaElement;
                    IList<DomObject> children = parent.GetChildren(metaElement);
                    // With MaxOccurs 3, going from three children to two raises the slot insert;
                    // going from two to one does not, since the slot was already present.
                    if (children.Count == metaElement.MaxOccurs - 1)
                    {
                        ObjectSlot objectSlot = new ObjectSlot(parent, metaElement);
                        int index = GetChildIndex(objectSlot, parent);
                        if (index >= 0)
                        {
                            OnItemInserted(new ItemInsertedEventArgs<object>(index, objectSlot, parent));
                        }
                    }
                }
            }

            /// <summary>
            /// Linear search over a freshly built child list using Equals, so ObjectSlot equality
            /// lets a new slot instance be located; returns -1 when absent.
            /// </summary>
            private int GetChildIndex(object child, object parent)
            {
                IEnumerable<object> children = GetChildren(parent);
                int i = 0;
                foreach (object c in children)
                {
                    if (c.Equals(child))
                    {
                        return i;
                    }
                    ++i;
                }
                return -1;
            }

            /// <summary>
            /// Orders items by element name, appending "_" to slot names so a slot sorts after
            /// objects of exactly the same element name ("Item" before "Item_"). An item that is
            /// neither gets an empty name and sorts before named items.
            /// </summary>
            private static int CompareByMetaData(object o1, object o2)
            {
                // domain objects by meta type
                // if not, the add slots by type (with shims to insure they appear last and before referencers)

                string name1 = "";
                string name2 = "";

                DomObject domObject = o1 as DomObject;
                if (domObject != null)
                {
                    name1 = domObject.MetaElement.Name;
                }
                else
                {
                    ObjectSlot objectSlot = o1 as ObjectSlot;
                    if (objectSlot != null)
                    {
                        name1 = objectSlot.Child.Name + "_";
                    }
                }

                domObject = o2 as DomObject;
                if (domObject != null)
                {
                    name2 = domObject.MetaElement.Name;
                }
                else
                {
                    ObjectSlot objectSlot = o2 as ObjectSlot;
                    if (objectSlot != null)
                    {
                        name2 = objectSlot.Child.Name + "_";
                    }
                }

                // Comparison uses string.CompareTo, which is culture-sensitive.
                return name1.CompareTo(name2);
            }

            #endregion // Private Methods
        }
        #endregion  // Subclasses

        #region Members

        /// <summary>
        /// Passed to TreeAdaptor to decide which child elements get slots.
        /// </summary>
        DomComplexType m_slotType;
        ITreeControl<object> m_treeControl;
        TreeAdaptor m_treeAdaptor;
        SelectionAdaptor m_selectionAdaptor;
        IObjectFolder m_objectFolder;
        /// <summary>
        /// Tree item found under the pointer by the last mouse-down, drag-over or drop; CanInsert
        /// and Insert act on it.
        /// </summary>
        object m_lastHit;
        StandardControlGroup m_controlGroup;
        ICommandService m_commandService;

        #endregion // Members

        #region Constructors

        public ProjectLister()
            : this((DomComplexType)null)
        {
        }

        public ProjectLister(DomComplexType slotType)
            : this(slotType, StandardControlGroup.Bottom)
        {
        }

        /// <summary>
        /// The selection adaptor is created here but linked to a context's selection only in Bind.
        /// </summary>
        public ProjectLister(DomComplexType slotType, StandardControlGroup controlGroup)
        {
            m_slotType = slotType;
            m_controlGroup = controlGroup;

            m_selectionAdaptor = new SelectionAdaptor();
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Creates the tree adaptor with the image list from GetImageList16 and the tree control,
        /// hooks drag, mouse and label-edit events, and registers the control in the configured
        /// group; the adaptor must exist before Bind calls Load.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            m_commandService = plugins.GetPlugin<ICommandService>();

            // plugins
            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            IImageService imageService = plugins.GetPlugin<IImageService>();

            m_treeAdaptor = new TreeAdaptor(m_slotType, imageService.GetImageList16());
            m_treeControl = controlService.GetTreeControl<object>();

            // configure the tree
            m_treeControl.Control.Text = "Project";
            m_treeControl.Control.DragOver += treeControl_DragOver;
            m_treeControl.Control.DragDrop += treeControl_DragDrop;
            m_treeControl.Control.MouseDown += treeControl_MouseDown;
            m_treeControl.Control.MouseUp += treeControl_MouseUp;
            m_treeControl.LabelEdited += treeControl_LabelEdited;

            // register the tree
            controlHostService.RegisterControl(m_treeControl.Control, m_controlGroup, null, this);

            return base.Init(plugins);
        }

        #endregion // Methods

        #region Properties

        public StandardControlGroup ControlGroup
        {
            set { m_controlGroup = value; }
            get { return m_controlGroup; }
        }

        #endregion // Properties

        #region IDomEditor Members

        // designing the project<->selection binding is a bit awkward because the
        // insertion events can be thrown either by the tree, or externally - which
        // affects whether the selection takes focus

        public override void Bind(DomEditorContext context)
        {
            // A null context or a root without IObjectProject is ignored, leaving any earlier
            // binding in place; base.Bind runs before Load, which reads Context.
            if (context != null && context.MasterCollection.RootDomObject.CanCreateInterface<IObjectProject>())
            {
                // call super
                base.Bind(context);

                // bind the data...
                Load();

                // ...and the selection events
                m_selectionAdaptor.Other = Context.Selection;
            }
        }

        /// <summary>
        /// For a DomObject target, refuses an object already directly under it or the target
        /// itself, then defers to DomLogicalHierarchy.CanAddChild. For a slot target, the object
        /// must have a parent and pass the slot's type and count check. No hit means no insert.
        /// </summary>
        public override bool CanInsert(DomObject domObject)
        {
            if (m_lastHit is DomObject)
            {
                DomObject parent = (DomObject)m_lastHit;

                // item to insert not on tree or tree item which is item to insert
                if (domObject.Parent == parent || domObject == parent)
                {
                    return false;
                }

                return DomLogicalHierarchy.CanAddChild(parent, domObject);
            }
            if (m_lastHit is ObjectSlot)
            {
                ObjectSlot objectSlot = (ObjectSlot)m_lastHit;

                // check for compatible types
                return (domObject.Parent != null && objectSlot.CanAdd(domObject));
            }

            return false;
        }

        /// <summary>
        /// Acts on the same m_lastHit as CanInsert: a DomObject target detaches the object from its
        /// old parent and then adds it logically, a move; otherwise m_lastHit is cast to ObjectSlot
        /// and a reference to the object is added, leaving the object where it was.
        /// </summary>
        public override DomObject Insert(DomObject domObject)
        {
            if (m_lastHit is DomObject)
            {
                DomObject parent = (DomObject)m_lastHit;

                if (domObject.Parent != null)
                {
                    domObject.Parent.RemoveChild(domObject);
                }

                DomLogicalHierarchy.AddChild(parent, domObject);
            }
            else
            {
                ObjectSlot objectSlot = (ObjectSlot)m_lastHit;
                objectSlot.Add(domObject);
            }

            return domObject;
        }

        #endregion // IDomEditor Members

        #region Private Methods

        /// <summary>
        /// Refreshes the hit item on every drag-over so the editor and the adaptor see the current
        /// target; Move is offered whenever the data converts to DOM objects, whatever the target.
        /// </summary>
        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            Point point = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(point);
            m_treeAdaptor.LastHit = m_lastHit;

            ICollection<DomObject> domObjects = Convert(e.Data);
            if (domObjects != null)
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            // The hit item is updated before NotifyEditors and Drop run so the drop target is
            // current for them.
            Point point = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(point);
            m_treeAdaptor.LastHit = m_lastHit;

            NotifyEditors();

            Drop(Convert(e.Data));
        }

        /// <summary>
        /// Records the clicked item for CanInsert, Insert and the adaptor's choice of parent in
        /// ChildInserted.
        /// </summary>
        void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            m_lastHit = m_treeControl.GetItemAt(new Point(e.X, e.Y));
            m_treeAdaptor.LastHit = m_lastHit;
        }

        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            // mouse up is generated after a tree node selected by menu item, so we couldn't hook up a handler for that
            if (e.Button == MouseButtons.Right)
            {
                Point pointClient = new Point(e.X, e.Y);
                object item = m_treeControl.GetItemAt(pointClient);
                DomObject domObject = item as DomObject;

                // Only DomObjects get a context menu; right-clicking a slot or empty space does
                // nothing.
                if (domObject != null)
                {
                    List<object> commands = new List<object>(GetPopupCommandTags(domObject));

                    // The mouse point is in control coordinates, while the context menu needs
                    // screen coordinates.
                    Point pointScreen = m_treeControl.Control.PointToScreen(pointClient);
                    m_commandService.RunContextMenu(commands, pointScreen);
                }
            }
        }

        /// <summary>
        /// Renames through INameable, run via Context.Recorder as a logical command named "Edit
        /// Label"; items without INameable ignore the edit.
        /// </summary>
        private void treeControl_LabelEdited(object sender, LabelEditedEventArgs<object> e)
        {
            DomObject domObject = e.Item as DomObject;
            if (domObject != null)
            {
                INameable objectInterface = domObject.CreateInterface<INameable>();
                if (objectInterface != null)
                {
                    Context.Recorder.DoLogicalCommand(() => objectInterface.Name = e.Label, "Edit Label");
                }
            }
        }

        private void repository_CollectionReloaded(object sender, CollectionEventArgs e)
        {
            Load();
        }

        /// <summary>
        /// Always unloads first, then binds the adaptor to the object folder's internal object and
        /// the tree to the adaptor with global cut, global move and editing enabled; a root without
        /// IObjectProject leaves everything unbound.
        /// </summary>
        private void Load()
        {
            Unload();

            IObjectProject objectProject = Context.MasterCollection.RootDomObject.CreateInterface<IObjectProject>();
            if (objectProject != null)
            {
                m_objectFolder = objectProject.ObjectFolder;

                m_treeAdaptor.Bind(DomEditor.Repository, m_objectFolder.InternalObject);
                m_treeControl.Bind(m_treeAdaptor, m_selectionAdaptor,
                    TreeControlMode.GlobalCut | TreeControlMode.GlobalMove | TreeControlMode.Editable);
            }
        }

        /// <summary>
        /// Clears the folder and the hit item in both the editor and the adaptor, then unbinds the
        /// adaptor, which raises Reloaded if it was bound.
        /// </summary>
        private void Unload()
        {
            m_objectFolder = null;
            m_lastHit = null;
            m_treeAdaptor.LastHit = m_lastHit;
            m_treeAdaptor.Bind(null, null);
        }

        #endregion // Private Methods
    }
}
