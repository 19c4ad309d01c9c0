using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

using Pridaren.Games.Editors.Internal;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Editor for layers.
    /// </summary>
    public class LayerLister : DomEditor, ICommandClient
    {
        private enum Command
        {
            AddLayer
        }

        private StandardControlGroup m_controlGroup = StandardControlGroup.Center;
        /// <summary>
        /// A simple property for the control group that will host this editor.
        /// </summary>
        public StandardControlGroup ControlGroup
        {
            get { return m_controlGroup; }
            set { m_controlGroup = value; }
        }

        private GameDocument m_gameDocument;
        private ITreeControl<DomObject> m_treeControl;
        private LayerTreeAdaptor m_treeAdaptor;
        private ILayer m_rootLayer;
        private DomObject m_lastHit;
        private StandardEditCommands m_editCommands;
        private ICommandService m_commandService;

        /// <summary>
        /// Gets the services from the services collection, can be used to get 
        /// references to other plugins.
        /// </summary>
        /// <param name="plugins">A collection of another plugins.</param>
        /// <returns>True if successful, false otherwise.</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            m_commandService = plugins.GetPlugin<ICommandService>();
            IControlHostService controlHost = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            IImageService imageList = plugins.GetPlugin<IImageService>();
            m_editCommands = plugins.GetPlugin<StandardEditCommands>();
            //Create and initialize a data adaptor
            m_treeAdaptor = new LayerTreeAdaptor(imageList.GetImageList16());
            //Create and initialize a control
            m_treeControl = controlService.GetTreeControl<DomObject>();
            m_treeControl.Control.Name = Localization.Layers;
            m_treeControl.Control.Dock = DockStyle.Fill;
            //Add some events for drag and drop
            m_treeControl.Control.DragOver += new DragEventHandler(treeControl_DragOver);
            m_treeControl.Control.DragDrop += new DragEventHandler(treeControl_DragDrop);
            m_treeControl.Control.MouseDown += new MouseEventHandler(treeControl_MouseDown);
            m_treeControl.Control.MouseUp += new MouseEventHandler(treeControl_MouseUp);
            //Editing and check boxes
            m_treeControl.LabelEdited += new EventHandler<LabelEditedEventArgs<DomObject>>(treeControl_LabelEdited);
            m_treeControl.TreeNodeChecked += new EventHandler<ItemCheckedEventArgs<DomObject>>(treeControl_ItemChecked);
            //Register the control with the control service
            controlHost.RegisterControl(m_treeControl.Control, m_controlGroup, imageList.GetImage("Pridaren.Games.Editors.Resources.layer.png"), this);
            //Build and register commands
            RegisterCommands(m_commandService);
            //Call the base class
            return base.Init(plugins);
        }
        /// <summary>
        /// Binds the editor to the document.
        /// </summary>
        /// <param name="context">The document.</param>
        protected override void Bind()
        {
            DomEditorContext context = Context;
            if (context is GameDocument)
            {
                // Repository events are subscribed only on the first bind, so rebinding to another
                // document never subscribes them a second time and each reload calls Load once.
                if (m_gameDocument == null)
                {
                    DomRepository sd = Repository;
                    sd.ChildInserted += Repository_ChildInserted;
                    sd.ChildRemoved += Repository_ChildRemoved;
                    sd.CollectionReloaded += Repository_Reloaded;
                }
                else
                {
                    // Detach from the previous document's selection before switching, or its
                    // selection changes would still reach this editor after the rebind.
                    m_gameDocument.Selection.SelectionChanged -= Selection_SelectionChanged;
                    Unload();
                }
                // The base bind must run before Load, because Load reads Context.Selection through
                // the base class.
                base.Bind();
                m_gameDocument = context as GameDocument;
                // Subscribe only after m_gameDocument points at the new document, so the handler
                // is tied to the selection being shown.
                m_gameDocument.Selection.SelectionChanged += Selection_SelectionChanged;
                Load();
            }
        }
        /// <summary>
        /// Gets the list of selected layers and references in the control.
        /// </summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            // Only layers and layer member references count as this editor's selection; any other
            // path in the shared selection is left out.
            get
            {
                List<Path<DomObject>> results = new List<Path<DomObject>>();
                foreach (Path<DomObject> item in Context.Selection)
                {
                    if (item.Last.CanCreateInterface<ILayer>() ||
                        item.Last.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>()
                        )
                    {
                        results.Add(item);
                    }
                }
                return results;
            }
        }
        /// <summary>
        /// Tells whether an object can be inserted into context.
        /// </summary>
        /// <param name="domObject">The object.</param>
        /// <returns>True if it can be inserted, false otherwise.</returns>
        protected override bool CanInsert(DomObject domObject)
        {
            // Insertion needs a drop target, and that target must be a layer. m_lastHit is set by
            // the drag, drop and mouse handlers just before an insert is asked for.
            if (m_lastHit == null) return false;
            if (!m_lastHit.CanCreateInterface<ILayer>()) return false;
            var type = domObject.Type;
            // An object without a parent cannot be dropped here.
            if (domObject.Parent == null) return false;
            return domObject.CanCreateInterface<ILayer>() ||
                   domObject.CanCreateInterface<IBoundable>() ||
                   domObject.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>()
                   ;
        }
        /// <summary>
        /// Inserts the concrete model into the context.
        /// </summary>
        /// <param name="domObject">The object.</param>
        /// <returns>The object added.</returns>
        protected override DomObject Insert(DomObject domObject)
        {
            // m_lastHit is the layer under the pointer when the drop happened, as checked in
            // CanInsert.
            ILayer layer = m_lastHit.CreateInterface<ILayer>();
            IDomObjectReference<IDomObjectInterface> reference;
            IBoundable boundable = domObject.CreateInterface<IBoundable>();
            // A scene object is not moved. The layer gets a new "ref" child that points at it, so
            // the object stays where it is in the scene and only becomes a member of the layer.
            if (boundable != null)
            {
                reference = layer.CreateChild<IDomObjectReference<IDomObjectInterface>>("ref");
                if(reference != null)
                {
                    reference.Reference = boundable;
                    layer.Members.Add(reference);
                    return reference.InternalObject;
                }
            }
            else
            {
                // An object that is already a reference, such as a member dragged from another
                // layer, is detached from its old parent before it is added here. A DOM object has
                // one parent, so this is a move and not a copy.
                reference = domObject.CreateInterface<IDomObjectReference<IDomObjectInterface>>();
                if (reference != null)
                {
                    reference.InternalObject.Parent.RemoveChild(reference.InternalObject);
                    layer.Members.Add(reference);
                    return reference.InternalObject;
                }
            }
            // Null is returned when the object is neither boundable nor a reference, or when no
            // reference child could be created.
            return null;
        }
        /// <summary>
        /// Returns true if a command can be executed at this time.
        /// </summary>
        /// <param name="commandTag">A command tag.</param>
        /// <returns>True if command can be executed, false otherwise.</returns>
        public bool CanDoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                // AddLayer is enabled only while the last clicked item is a layer. An empty click
                // falls back to the root layer in MouseDown, so the command stays available there.
                return command == Command.AddLayer && m_lastHit != null && m_lastHit.CanCreateInterface<ILayer>();
            }
            return false;
        }
        /// <summary>
        /// Executes a command handled by this class.
        /// </summary>
        /// <param name="commandTag">A command tag.</param>
        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                switch (command)
                {
                    case Command.AddLayer:
                        // Running the change as a logical command records creating, naming and
                        // attaching the layer as one undoable step.
                        Context.Recorder.DoLogicalCommand(() =>
                        {
                            ILayer lastHit = m_lastHit.CreateInterface<ILayer>();
                            // CreateChild makes the object but does not attach it. It only joins
                            // the tree once it is added to SubLayers below.
                            ILayer layer = lastHit.CreateChild<ILayer>("layer");
                            layer.Name = "Layer";
                            // New layers start visible so they match the checked state the tree
                            // shows for them.
                            layer.Visibility = true;
                            lastHit.SubLayers.Add(layer);
                        }, Localization.Layer);
                        break;
                }
            }
        }
        /// <summary>
        /// Updates the command state for a command handled by this class.
        /// </summary>
        /// <param name="commandTag">A command tag.</param>
        /// <param name="state">The current state of the command.</param>
        public void UpdateCommand(object commandTag, CommandState state)
        {
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                switch (command)
                {
                }
            }
        }
        /// <summary>
        /// Handles drag over events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            // Start with no effect, so any data that Convert cannot turn into DOM objects is
            // refused.
            e.Effect = DragDropEffects.None;
            Point point = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            // Record the item under the pointer during the drag. CanInsert and Insert later read
            // it as the drop target.
            m_lastHit = m_treeControl.GetItemAt(point);
            // A null result means the dragged data holds no DOM objects. A non-null result, even
            // an empty one, is shown as a link.
            ICollection<DomObject> draggers = Convert(e.Data);
            if (draggers != null)
            {
                e.Effect = DragDropEffects.Link;
            }
        }
        /// <summary>
        /// Handles drag drop events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            // The drop point is converted to control coordinates again because the target can
            // differ from the last DragOver position.
            Point point = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(point);
            ICollection<DomObject> draggers = Convert(e.Data);
            Drop(draggers);
        }
        /// <summary>
        /// Handles mouse down events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Mouse coordinates are already in client space here, so no PointToClient is needed.
            m_lastHit = m_treeControl.GetItemAt(new Point(e.X, e.Y));
            // A click on empty space targets the root layer, so Add Layer from the context menu
            // then adds a top-level layer.
            if (m_lastHit == null && m_rootLayer != null) m_lastHit = m_rootLayer.InternalObject;
        }
        /// <summary>
        /// Handles mouse up events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point location = new Point(e.X, e.Y);
                // The item under a right-click is looked up again instead of using m_lastHit,
                // which may have fallen back to the root layer.
                DomObject hit = m_treeControl.GetItemAt(location);
                List<object> items = new List<object>();
                // Add Layer always comes first in the context menu. Its enabled state is decided
                // by CanDoCommand.
                items.Add(Command.AddLayer);
                items.AddRange(m_editCommands.GetPopupCommandTags(this, hit));
                // RunContextMenu takes screen coordinates, so the point is converted from client
                // space.
                location = m_treeControl.Control.PointToScreen(location);
                m_commandService.RunContextMenu(items, location);
            }
        }
        /// <summary>
        /// Handles editing labels for nameable objects.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void treeControl_LabelEdited(object sender, LabelEditedEventArgs<DomObject> e)
        {
            // Only items that expose INameable are renamed. Any other edited label does not change
            // the document.
            INameable nameable = e.Item.CreateInterface<INameable>();
            if (nameable != null)
            {
                Context.Recorder.DoLogicalCommand(() =>
                {
                    // The rename runs inside a logical command so that it can be undone.
                    nameable.Name = e.Label;
                }, Localization.Label);
            }
        }
        /// <summary>
        /// Handles item checked events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void treeControl_ItemChecked(object sender, ItemCheckedEventArgs<DomObject> e)
        {
            // The tree only shows check boxes for layers (see GetInfo), so the checked item is
            // expected to be a layer.
            ILayer item = e.Item.CreateInterface<ILayer>();
            ShowLayer(item, e.Checked);
        }
        /// <summary>
        /// Handles child inserted events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void Repository_ChildInserted(object sender, ChildEventArgs e)
        {

        }
        /// <summary>
        /// Handles child removed events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void Repository_ChildRemoved(object sender, ChildEventArgs e)
        {

        }
        /// <summary>
        /// Handles repository reloaded events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void Repository_Reloaded(object sender, EventArgs e)
        {
            // After a reload the old root layer object is no longer valid, so the tree is rebuilt
            // from the reloaded collection.
            Load();
        }
        /// <summary>
        /// Handles selection changed events.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event's arguments.</param>
        private void Selection_SelectionChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Unloads the given document in the data adaptor.
        /// </summary>
        private void Unload()
        {
            // Clear the cached root and target so that no stale DOM object from the old document
            // is used as an insert target.
            m_rootLayer = null;
            m_lastHit = null;
            m_treeAdaptor.Bind(null);
        }
        /// <summary>
        /// Loads the given document in the data adaptor.
        /// </summary>
        private void Load()
        {
            // Load always unloads first, so calling it again, for example after a reload, does not
            // keep old state.
            Unload();
            IGame gameInterface = m_gameDocument.MasterCollection.RootDomObject.CreateInterface<IGame>();
            if (gameInterface != null)
            {
                // The root layer is the game's layer folder. If the game has none, the tree stays
                // unbound and empty.
                m_rootLayer = gameInterface.GetFolder<ILayer>();
            }
            if (m_rootLayer != null)
            {
                m_treeAdaptor.Bind(m_rootLayer.InternalObject);
                m_treeControl.Bind(m_treeAdaptor, Context.Selection,
                    TreeControlMode.HandlesDrag |
                    TreeControlMode.HandlesFocus |
                    TreeControlMode.HandlesHotTrack |
                    TreeControlMode.HandlesLabelEdit |
                    TreeControlMode.HandlesMouseSelection |
                    TreeControlMode.HandlesMouseToggle |
                    TreeControlMode.HandlesMultiSelect |
                    TreeControlMode.HandlesSelection);
            }
        }
        /// <summary>
        /// Toggles the visibility of a layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="show">The new visibility setting.</param>
        private void ShowLayer(ILayer layer, bool show)
        {
            // Hiding or showing a layer is applied recursively. The flag is set on the layer, on
            // every member's referenced boundable object, and on every sub-layer, so children
            // follow the parent even if they were toggled on their own before.
            layer.Visibility = show;
            IBoundable item;
            foreach (IDomObjectReference member in layer.Members)
            {
                if (member.InternalReference == null)
                    continue;
                item = member.InternalReference.CreateInterface<IBoundable>();
                // Members whose target is not boundable keep their visibility unchanged.
                if (item != null) item.Visible = show;
            }
            foreach (ILayer subLayer in layer.SubLayers)
            {
                ShowLayer(subLayer, show);
            }
        }
        /// <summary>
        /// Registers this editor's plugin commands.
        /// </summary>
        /// <param name="commandService">The editor's command service.</param>
        private void RegisterCommands(ICommandService commandService)
        {
            // The command is registered for the context menu only, with no shortcut key.
            commandService.RegisterCommand(Command.AddLayer, StandardMenu.Edit, StandardCommandGroup.EditInsert, Localization.AddLayer, Localization.Layer, Keys.None, null, CommandVisibility.ContextMenu, this);
        }

        private class LayerTreeAdaptor : DomTreeAdaptor
        {
            /// <summary>
            /// One shared, never modified empty list is handed out for every reference node, so no
            /// list is allocated per call.
            /// </summary>
            private static List<DomObject> s_emptyChildList = new List<DomObject>();
            /// <summary>
            /// Initializes instance of class.
            /// </summary>
            /// <param name="imageList">The image list of the control.</param>
            public LayerTreeAdaptor(ImageList imageList) : base(imageList) { }
            /// <summary>
            /// Gets the children of an item.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <returns>The children.</returns>
            public override IEnumerable<DomObject> GetChildren(DomObject parent)
            {
                // Reference nodes are leaves in this tree. The referenced object's own children
                // are never shown under a layer.
                if (parent.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>())
                {
                    return s_emptyChildList;
                }
                return base.GetChildren(parent);
            }
            /// <summary>
            /// Gets information about an item.
            /// </summary>
            /// <param name="item">The item.</param>
            /// <param name="info">The information.</param>
            public override void GetInfo(DomObject item, ItemInfo info)
            {
                IDomObjectReference<IDomObjectInterface> reference = item.CreateInterface<IDomObjectReference<IDomObjectInterface>>();
                if (reference != null)
                {
                    // A reference node is displayed as the object it points to. Each IListable on
                    // the target fills in the label and icon.
                    DomObject referenceInternalObject = reference.InternalReference;
                    // A reference whose target is null is left without any display info.
                    if (referenceInternalObject != null)
                    {
                        IEnumerable<IListable> listables = referenceInternalObject.CreateInterfaces<IListable>();
                        foreach (IListable item2 in listables)
                        {
                            item2.GetInfo(info);
                        }
                    }
                }
                else
                {
                    base.GetInfo(item, info);
                    ILayer layerInterface = item.CreateInterface<ILayer>();
                    if (layerInterface != null)
                    {
                        info.HasCheck = true;
                        info.Checked = layerInterface.Visibility;
                        // A layer counts as a leaf only when it has neither a sub-layer nor a
                        // member reference child. This lets empty layers show without an expand
                        // button.
                        info.IsLeaf = item.GetChild(Layer.SubLayerElement) == null &&
                                      item.GetChild(Layer.RefElement) == null;
                    }
                }
            }
        }
    }
}
