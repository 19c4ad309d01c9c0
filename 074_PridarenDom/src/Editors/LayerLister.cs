using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls;
using Pridaren.Controls;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Editors;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Component that lets users view and edit the Dom as a tree of layers and the object references they hold.</summary>
    public class LayerLister : DomEditor, ICommandClient
    {
        /// <summary>
        /// Intializes the layer lister</summary>
        /// <param name="plugins">The plugin manager</param>
        /// <returns>True if intialization is succesful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            m_commandService = plugins.GetPlugin<ICommandService>();
            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();
            m_treeAdaptor = new LayerTreeAdaptor();

            m_treeControl = new TreeControl();
            m_treeControl.Name = Localization.Layers;
            m_treeControl.ShowRoot = false;
            m_treeControl.AllowDrop = true;
            m_treeControl.SelectionMode = SelectionMode.MultiExtended;
            m_treeControl.ImageList = ResourceUtil.GetImageList16();

            m_treeControl.DragOver += new DragEventHandler(treeControl_DragOver);
            m_treeControl.DragDrop += new DragEventHandler(treeControl_DragDrop);
            m_treeControl.MouseDown += new MouseEventHandler(treeControl_MouseDown);
            m_treeControl.MouseUp += new MouseEventHandler(treeControl_MouseUp);
            m_treeControl.NodeLabelEdited += new EventHandler<TreeControl.NodeEventArgs>(treeControl_NodeLabelEdited);
            m_treeControl.NodeCheckStateEdited += new EventHandler<TreeControl.NodeEventArgs>(treeControl_NodeCheckStateChanged);

            m_treeControlAdaptor = new TreeControlAdaptor<DomObject>(m_treeControl);
            controlHostService.RegisterControl(m_treeControl, m_controlGroup, s_layerImage, this);

            RegisterCommands(m_commandService);

            return base.Init(plugins); // checks that all services have been found
        }

        /// <summary>
        /// Gets or sets the StandardControlGroup that this editor registers is Control Host to.</summary>
        public StandardControlGroup ControlGroup
        {
            get { return m_controlGroup; }
            set { m_controlGroup = value; }
        }

        /// <summary>
        /// Gets the tree control</summary>
        public TreeControl TreeControl
        {
            get { return m_treeControlAdaptor.TreeControl; }
        }

        /// <summary>
        /// Choose which active context will work with this editor.
        /// This overridable implementation returns the first context that has a root ILayer folder</summary>
        /// <param name="openContexts">Open contexts that end in DomEditorContext</param>
        /// <returns>What context in DocumentRegistry's ActiveContext this editor will use</returns>
        protected override DomEditorContext SelectContext(System.Collections.Generic.IEnumerable<DomEditorContext> openContexts)
        {
            foreach (DomEditorContext context in openContexts)
            {
                if (GetLayerFolder(context.MasterCollection) != null)
                    return context;
            }
            return null;
        }

        /// <summary>
        /// Finishes editing anything in progress during Unbind()</summary>
        protected override void Unbind()
        {
            // The last hit belongs to the old context's tree, so it is cleared before the adaptors
            // are released.
            m_lastHit = null;

            m_treeAdaptor.Bind(null);
            m_treeControlAdaptor.Bind(null, null);
            m_rootLayer = null;
        }

        /// <summary>
        /// Binds the editor to the current context</summary>
        protected override void Bind()
        {
            // When the context has no layer folder the adaptors stay unbound and the tree remains
            // empty.
            m_rootLayer = GetLayerFolder(Context.MasterCollection);
            if (m_rootLayer != null)
            {
                m_treeAdaptor.Bind(m_rootLayer.InternalObject);
                m_treeControlAdaptor.Bind(m_treeAdaptor, Context.Selection);
            }
        }

        /// <summary>
        /// Gets selection, filtered for types that matter to this editor. Does not include root.
        /// This implementation returns the context's selection list, filtered for layers and object references.
        /// GetLogicalSelection forwards to this. Clients should call GetLogicalSelection outside this class</summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            get
            {
                if (Context == null)
                    return base.LogicalSelection;

                var selection = new List<Path<Dom.DomObject>>();
                foreach (var layer in Context.Selection)
                {
                    // Only layers and references are kept; any other selected item, such as the
                    // referenced objects themselves, is left out.
                    if (layer.Last.CanCreateInterface<ILayer>() || layer.Last.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>())
                        selection.Add(layer);
                }
                return selection;
            }
        }

        /// <summary>
        /// Returns true if the DomObject is one supported by this lister.
        /// This implementation returns true for parented IVisible objects and object references, and for layers</summary>
        protected override bool CanInsert(DomObject domObject)
        {
            // Visible objects and references are accepted only when parented, so an unparented
            // object is never wrapped or moved; layers are accepted whether or not they have a
            // parent.
            if (domObject.CanCreateInterface<IVisible>() || domObject.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>())
                return domObject.Parent != null;
            else
                return domObject.CanCreateInterface<ILayer>();
        }

        /// <summary>
        /// Adds the domObject, or a reference to it, to the layer last hit, or to the root layer</summary>
        protected override DomObject Insert(DomObject domObject)
        {
            // Can drop arbitrary types on a layer, and a layer can only have objects attached
            // So, assume that a layer is expected, but fall back on the default layer if it isn't
            ILayer layer = null;
            if (m_lastHit != null)
                layer = m_lastHit.CreateInterface<ILayer>();

            // With no hit item, or a hit item that is not a layer (such as a reference), the drop
            // falls back to the root layer; if the context has no layer folder the root is null,
            // so callers must only reach this while bound.
            layer = layer ?? m_rootLayer;

            // When adding an IVisible object, you can only add references
            // But when adding a reference, you can also add a layer
            IVisible visibleObject = domObject.CreateInterface<IVisible>();
            // IVisible objects are checked before references, so an object that is both visible
            // and a reference is wrapped in a new reference rather than moved.
            if (visibleObject != null )
            {
                var reference = layer.CreateReference();
                
                if (reference != null)
                {
                    reference.Reference = visibleObject;
                    layer.References.Add((IDomObjectReference)reference);
                    return reference.InternalObject;
                }

                // A null return means the layer could not create a reference and nothing was
                // inserted.
                return null;
            }
            else
            {
                // reference or layer, already upcasted
                IDomObjectReference<IDomObjectInterface> reference = domObject.CreateInterface<IDomObjectReference<IDomObjectInterface>>();
                if (reference != null)
                {
                    // A reference or layer is detached from its current parent before being added,
                    // so dragging one moves it instead of leaving it in two places.
                    if (domObject.Parent != null)
                        domObject.Parent.RemoveChild(domObject);
                    layer.References.Add((IDomObjectReference)reference);
                    return reference.InternalObject;
                }
                else
                {
				    // Anything that is neither visible, reference nor layer is ignored and yields
				    // null.
				    ILayer subLayer = domObject.CreateInterface<ILayer>();
                    if (subLayer != null)
				    {
					    if (layer.InternalObject.IsDescendantOf(domObject))
						    return null;
					    if (domObject.Parent != null)
			    			domObject.Parent.RemoveChild(domObject);
					    layer.Layers.Add(subLayer);
					    return domObject;
				    }
				    return null;
			    }			    
            }
        }

        /// <summary>
        ///  Called by OnDomChanged if a DomAttribute changes</summary>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            m_treeAdaptor.OnAttributeChanged(sender, e);
        }

        /// <summary>
        ///  Called by OnDomChanged if a DomValue changes</summary>
        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            m_treeAdaptor.OnValueChanged(sender, e);
        }

        /// <summary>
        ///  Called by OnDomChanged if a child has been added to the underlying DOM tree</summary>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            m_treeAdaptor.OnChildInserted(sender, e);
        }

        /// <summary>
        ///  Called by OnDomChanged if a child has been removed from the underlying DOM tree</summary>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            m_treeAdaptor.OnChildRemoved(sender, e);
        }

        /// <summary>
        ///  Called by OnDomChanged when MasterCollection has been loaded. Rebinds tree if the collection has been replaced</summary>
        /// <param name="sender">Object that sent the notification</param>
        /// <param name="e">Event argument</param>
        protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            // The root layer's object losing its collection means the master collection was
            // replaced, so the tree is rebound to the new project's layer folder; otherwise the
            // reload is left to the existing binding.
            if (m_rootLayer != null && m_rootLayer.InternalObject.Collection == null)
            {
                Unbind();
                Bind();
            }
        }

        #region ICommandClient interface
        /// <summary>
        /// Returns true if the command is valid</summary>
        /// <param name="commandTag">Command</param>
        /// <returns>True, if the calling object can process the command tag</returns>
        public bool CanDoCommand(object commandTag)
        {
            if (Context == null)
                return false;

            if (commandTag is Command)
            {
                var command = (Command)commandTag;
                switch (command)
                {
                    case Command.AddLayer:
                        // Add Layer is allowed with no hit item (it goes to the root) or on a
                        // layer, but not on a reference.
                        return (m_lastHit == null || m_lastHit.CanCreateInterface<ILayer>());
                        
                    default:
                       return false;    // not a command of this client
                }
            }
            return false;
        }


        /// <summary>
        /// Performs the command specified in the command tag</summary>
        /// <param name="commandTag">Command to perform</param>
        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                var command = (Command)commandTag;
                switch (command)
                {
                    case Command.AddLayer:
                        {
                            Context.Recorder.DoLogicalCommand(
                                delegate
                                {
                                    // Add to the layer last hit, or to the root layer
                                    ILayer layer = null;
                                    if (m_lastHit != null)
                                        layer = m_lastHit.CreateInterface<ILayer>();

                                    layer = layer ?? m_rootLayer;

                                    var newLayer = layer.CreateLayer();
                                    // New layers start visible so that they match the checked
                                    // state the tree shows for them.
                                    newLayer.Visible = true;
                                    layer.Layers.Add(newLayer);
                                },
                                Localization.Add + " " + Localization.Layer);
                        }
                        break;
                    default:
                        return;
                }
            }
        }


        /// <summary>
        /// Updates command state for the given command</summary>
        /// <param name="commandTag">Command being updated</param>
        /// <param name="state">Command state to set</param>
        public void UpdateCommand(object commandTag, CommandState state)
        {
            if (commandTag is Command)
            {
                var command = (Command)commandTag;
                switch (command)
                {
                    case Command.AddLayer:
                        break;
                    default:
                        return;
                }
            }
        }

        #endregion


        private enum Command : int
        {
            AddLayer,
        }

        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            // The effect starts as None so that data which Convert cannot turn into DomObjects is
            // refused.
            e.Effect = DragDropEffects.None;
            Point loc = m_treeControl.PointToClient(new Point(e.X, e.Y));
            // The item under the cursor is kept during the drag so that Insert, called from Drop,
            // knows which layer receives the objects.
            m_lastHit = m_treeControlAdaptor.GetItemAt(loc);
            ICollection<DomObject> domObjects = Convert(e.Data); // checks whether formats are compatible
            if (domObjects != null)
                e.Effect = DragDropEffects.Link;
        }

        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            Point loc = m_treeControl.PointToClient(new Point(e.X, e.Y));
            // The hit is taken again at drop time, since the last DragOver may not be at the final
            // cursor position.
            m_lastHit = m_treeControlAdaptor.GetItemAt(loc);
            var domObjects = Convert(e.Data);
            Drop(domObjects);
        }
        
        private void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Recording the hit on every press lets Add Layer from a menu or context menu target
            // the layer that was last clicked, or the root when empty space was clicked.
            m_lastHit = m_treeControlAdaptor.GetItemAt(new Point(e.X, e.Y));            
        }

        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point loc = new Point(e.X, e.Y);
                DomObject hit = m_treeControlAdaptor.GetItemAt(loc);
                var popupCommands = new List<Object>(base.GetPopupCommandTags(hit));
                // Add Layer is appended after the base popup commands, so it appears on every
                // right-click menu; CanDoCommand decides whether it is enabled.
                popupCommands.Add(Command.AddLayer);
                Point screenLoc = m_treeControl.PointToScreen(loc);
                m_commandService.RunContextMenu(popupCommands, screenLoc);
            }
        }

        private void treeControl_NodeLabelEdited(object sender, TreeControl.NodeEventArgs e)
        {
            var domObject = (DomObject)e.Node.Tag;
            INameable nameable = domObject.CreateInterface<INameable>();
            if (nameable != null)
            {
                // The rename runs inside a logical command so it can be undone as one step
                // labelled as a label edit.
                Context.Recorder.DoLogicalCommand(
                    delegate
                    {
                        nameable.Name = e.Node.Label;
                    },
                    Localization.EditLabel);
            }
        }

        private void treeControl_NodeCheckStateChanged(object sender, TreeControl.NodeEventArgs e)
        {
            var domObject = (DomObject)e.Node.Tag;
            ILayer layer = domObject.CreateInterface<ILayer>();
            // Only layers carry a check box, so check changes on other nodes are ignored.
            if (layer != null)
                ShowLayer(layer, e.Node.CheckState == CheckState.Checked);
        }

        /// <summary>
        /// Returns null when the collection's root is not a project or the project has no layer
        /// folder; SelectContext and Bind rely on this null to skip such contexts.
        /// </summary>
        private ILayer GetLayerFolder(DomCollection collection)
        {
            // Get default layer
            ILayer layer = null;
            IProject project = collection.RootDomObject.CreateInterface<IProject>();
            if (project != null)
            {
                layer = project.GetFolder<ILayer>();
            }

            return layer;
        }

        /// <summary>
        /// Sets the visibility of the layer, every object it references and, recursively, all
        /// nested layers to the same value; a sublayer's own earlier state is overwritten, so
        /// unticking then ticking a parent re-shows everything beneath it.
        /// </summary>
        private void ShowLayer(ILayer layer, bool show)
        {
            layer.Visible = show;

            foreach (IDomObjectReference v in layer.References)
            {
                DomObject reference = v.InternalReference;
                // References whose target is missing are skipped, as are targets that are not
                // IVisible.
                if (reference != null)
                {
                    IVisible visible = reference.CreateInterface<IVisible>();
                    if (visible != null)
                        visible.Visible = show;
                }
            }

            foreach (var l in layer.Layers)
            {
                ShowLayer(l, show);
            }
        }

        private void RegisterCommands(ICommandService commandService)
        {
            // The group value 10 is cast to StandardCommandGroup, so the command is placed in
            // whatever group that number selects.
            int groupID = 10;
            CommandServices.RegisterCommand(commandService, Command.AddLayer, StandardMenu.Edit, (StandardCommandGroup)groupID,
                Localization.Add + "/" + Localization.Layer, Localization.Add + " " + Localization.Layer,
                Keys.None, null, CommandVisibility.Menu, this);
        }

        private TreeControl m_treeControl;
        private TreeControlAdaptor<DomObject> m_treeControlAdaptor;
        private LayerTreeAdaptor m_treeAdaptor;
        private ILayer m_rootLayer;
        private DomObject m_lastHit;
        private ICommandService m_commandService;

        private StandardControlGroup m_controlGroup = StandardControlGroup.Left;

        private static List<DomObject> s_emptyChildList = new List<DomObject>();

        private static Image s_layerImage = ResourceUtil.GetImage16(Resources.LayerImage);

        /// <summary>
        /// Presents layers as checkable, renamable nodes and references as leaves that borrow the
        /// look of the object they point to.
        /// </summary>
        class LayerTreeAdaptor : DomTreeAdaptor
        {
            public override IEnumerable<DomObject> GetChildren(DomObject parent)
            {
                // References do not have children
                if (parent.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>())
                    return s_emptyChildList;

                return base.GetChildren(parent);
            }

            public override void GetInfo(DomObject item, ItemInfo info)
            {
                // Display references in place of actual IVisible objects
                var reference = item.CreateInterface<IDomObjectReference<IDomObjectInterface>>();
                if (reference != null)
                {
                    DomObject referenceObject = reference.InternalReference;
                    if (referenceObject != null)
                    {
                        // Get the same info as the referenced object
                        var interfaces = referenceObject.CreateInterfaces<IListable>();
                        foreach (var iface in interfaces)
                        {
                            iface.GetInfo(info);
                        }
                    }

                    // You cannot rename the reference, nor show its children
                    info.IsLeaf = true;
                    info.AllowLabelEdit = false;
                }
                else
                {
                    base.GetInfo(item, info);

                    ILayer layer = item.CreateInterface<ILayer>();
                    if (layer != null)
                    {
                        info.HasCheck = true;
                        // The check mark mirrors the layer's own Visible flag, not the visibility
                        // of the objects it holds.
                        info.Checked = layer.Visible;

                        // Layers can be renamed
                        info.AllowLabelEdit = true;
                    }
                }
            }
        }
    }
}
