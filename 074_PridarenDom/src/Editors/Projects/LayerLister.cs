/*
 * Shows the layer folder under the document root as a tree with checkboxes, registered as a hosted
 * control and as a command client. The tree lists layers under the folder and references under
 * each layer. Mouse and drag handlers store the tree item under the pointer in m_lastHit. Insert
 * and the Add Layer command both use that item as their target layer, so they depend on a
 * mouse-down, drag-over or drop having run first. Checking a layer spreads its visibility to its
 * referenced objects and its nested layers. Nothing is shown until Bind accepts a context and Load
 * binds the adaptor and tree to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

using Pridaren.Collections;
using Pridaren.Editors;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors.Projects
{
    public class LayerLister : DomEditor, ICommandClient
    {
        private enum Command
        {
            AddLayer,
        }

        /// <summary>
        /// Read only by Init when the tree control is registered, so setting it after Init does not
        /// move the control.
        /// </summary>
        private StandardControlGroup m_controlGroup = StandardControlGroup.Right;
        public StandardControlGroup ControlGroup
        {
            get { return m_controlGroup; }
            set { m_controlGroup = value; }
        }

        private ILayerFolder m_layerFolder;
        private ITreeControl<DomObject> m_treeControl;
        private LayerTreeAdaptor m_treeAdaptor;
        /// <summary>
        /// Holds the item under the pointer from the last mouse-down, drag-over or drop, or the
        /// folder's own object after a mouse-down on blank space; Unload clears it. CanDoCommand,
        /// DoCommand, Insert and the context menu all read it.
        /// </summary>
        private DomObject m_lastHit;
        private StandardEditCommands m_editCommands;
        private ICommandService m_commandService;

        /// <summary>
        /// Wires the tree control's mouse, drag, label and checkbox events and registers the
        /// control and the Add Layer command before the base Init runs. The tree gets no data here;
        /// it is bound later, when Bind calls Load.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            this.m_commandService = plugins.GetPlugin<ICommandService>();
            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            IImageService imageService = plugins.GetPlugin<IImageService>();
            this.m_editCommands = plugins.GetPlugin<StandardEditCommands>();

            this.m_treeAdaptor = new LayerTreeAdaptor(imageService.GetImageList16());

            this.m_treeControl = controlService.GetTreeControl<DomObject>();
            this.m_treeControl.Control.Name = "Layers";
            this.m_treeControl.Control.Dock = DockStyle.Fill;
            this.m_treeControl.Control.DragOver += new DragEventHandler(treeControl_DragOver);
            this.m_treeControl.Control.DragDrop += new DragEventHandler(treeControl_DragDrop);
            this.m_treeControl.Control.MouseDown += new MouseEventHandler(treeControl_MouseDown);
            this.m_treeControl.Control.MouseUp += new MouseEventHandler(treeControl_MouseUp);
            this.m_treeControl.LabelEdited += new EventHandler<LabelEditedEventArgs<DomObject>>(treeControl_LabelEdited);
            this.m_treeControl.TreeNodeChecked += new EventHandler<ItemCheckedEventArgs<DomObject>>(treeControl_ItemChecked);

            // Passes this editor as the owner when the control is registered with the host.
            controlHostService.RegisterControl(this.m_treeControl.Control, this.m_controlGroup, null, this);

            RegisterCommands(this.m_commandService);

            Repository.ChildInserted += new EventHandler<ChildEventArgs>(Repository_ChildInserted);
            Repository.ChildRemoved += new EventHandler<ChildEventArgs>(Repository_ChildRemoved);

            return base.Init(plugins);
        }

        /// <summary>
        /// A context whose root has no layer folder is ignored, and any previous binding and tree
        /// contents stay in place.
        /// </summary>
        public override void Bind(DomEditorContext context)
        {
            if (context != null
                && context.MasterCollection.RootDomObject.CreateInterface<ILayerFolder>() != null)
            {

                // Removes the handler from the old selection before base.Bind replaces Context, so
                // rebinding does not leave the handler attached twice.
                if (this.Context != null)
                {
                    this.Context.Selection.SelectionChanged -= new EventHandler(Selection_SelectionChanged);
                }
                base.Bind(context);
                this.Context.Selection.SelectionChanged += new EventHandler(Selection_SelectionChanged);
                Load();

            }
        }

        /// <summary>
        /// Keeps only selected paths that end in a layer or a reference. For example, a selection
        /// of the folder, one layer and one reference yields two paths.
        /// </summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            get
            {
                List<Path<DomObject>> result = new List<Path<DomObject>>();
                foreach (Path<DomObject> path in this.Context.Selection)
                {
                    if (path.Last.CanCreateInterface<ILayer>() 
                        || path.Last.CanCreateInterface<IDomObjectReference<IDomObjectInterface>>())
                    {
                        result.Add(path);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Accepts any object; Insert makes the real decision and may return null.
        /// </summary>
        public override bool CanInsert(DomObject domObject)
        {
            DomType type = domObject.Type;
            return  true;
        }

        /// <summary>
        /// The target layer is m_lastHit. A visible object is not moved: a new "ref" child of the
        /// layer points at it and is added to the layer's References. A reference object is moved
        /// from its current parent into the layer. In every other case, including a hit item that
        /// is not a layer, nothing is inserted and null is returned.
        /// </summary>
        public override DomObject Insert(DomObject domObject)
        {
            ILayer layer = m_lastHit != null ? m_lastHit.CreateInterface<ILayer>() : null;
            if (layer == null)
                return null;
            IDomObjectReference<IDomObjectInterface> reference;
            IVisible visible = domObject.CreateInterface<IVisible>();
            if (visible != null)
            {
                reference = layer.CreateChild<IDomObjectReference<IDomObjectInterface>>("ref");
                if (reference != null)
                {
                    reference.Reference = visible;
                    layer.References.Add(reference);
                    return reference.InternalObject;
                }
            }
            else
                if ((reference = domObject.CreateInterface<IDomObjectReference<IDomObjectInterface>>()) != null)
                {
                    // Detaches the reference from its old parent first, so dragging a reference
                    // from layer A onto layer B moves it rather than leaving it under both.
                    reference.InternalObject.Parent.RemoveChild(reference.InternalObject);
                    layer.References.Add(reference);
                    return reference.InternalObject;
                }
            return null;
        }

        #region ICommandClient Members

        /// <summary>
        /// Add Layer is enabled only when the item from the last mouse-down or drag can act as a
        /// layer. Other command tags are always refused.
        /// </summary>
        public bool CanDoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.AddLayer: return (this.m_lastHit != null && m_lastHit.CanCreateInterface<ILayer>());
                }
            }
            return false;
        }

        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.AddLayer:
                        // The creation, naming, visibility and attachment of the new layer run
                        // inside one logical command named "Add Layer" on the context's recorder.
                        DomRecorder recorder = Context.Recorder;
                        recorder.DoLogicalCommand(delegate()
                        {
                            // Relies on CanDoCommand having confirmed that m_lastHit is a layer;
                            // the new child is nested under that layer.
                            ILayer layer = m_lastHit.CreateInterface<ILayer>();
                            ILayer child = layer.CreateChild<ILayer>("layer");
                            child.Name = "Layer";
                            child.Visible = true;
                            layer.Layers.Add(child);
                        }, "Add Layer");
                        break;
                }
            }
        }

        public void UpdateCommand(object commandTag, CommandState state)
        {
        }

        #endregion

        #region Drag Drop


        /// <summary>
        /// Converts the screen coordinates of the drag event to client coordinates to find the
        /// hovered item. The effect stays None unless Convert recognises the dragged data.
        /// </summary>
        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            Point dragPoint = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            this.m_lastHit = this.m_treeControl.GetItemAt(dragPoint);

            ICollection<DomObject> dragList = Convert(e.Data);
            if (dragList != null)
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Refreshes m_lastHit at the drop point before Drop runs, because Insert reads it to
        /// choose the target layer.
        /// </summary>
        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            Point dragPoint = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            this.m_lastHit = this.m_treeControl.GetItemAt(dragPoint);

            NotifyEditors();
            Drop(Convert(e.Data));
        }

        #endregion

        #region Tree Control Event Handling

        /// <summary>
        /// Mouse coordinates are already client-relative. A click on blank space falls back to the
        /// folder's object, so the context menu still has a target.
        /// </summary>
        private void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            this.m_lastHit = this.m_treeControl.GetItemAt(new Point(e.X, e.Y));
            if(this.m_lastHit == null && this.m_layerFolder !=null)
                this.m_lastHit = this.m_layerFolder.InternalObject;
        }

        /// <summary>
        /// On a right-button release, builds the popup from the item stored at mouse-down and
        /// converts the click point to screen coordinates for the menu.
        /// </summary>
        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point pnt = new Point(e.X, e.Y);
                m_treeControl.GetItemAt(pnt);

                List<Object> commandTags = new List<Object>(GetPopupCommandTags(this.m_lastHit));
                Point popupPoint = this.m_treeControl.Control.PointToScreen(pnt);
                this.m_commandService.RunContextMenu(commandTags, popupPoint);
            }
        }

        /// <summary>
        /// Renames only items that expose INameable, as one logical command named "Edit Label".
        /// </summary>
        private void treeControl_LabelEdited(object sender, LabelEditedEventArgs<DomObject> e)
        {
            INameable nameable = e.Item.CreateInterface<INameable>();
            if (nameable != null)
            {
                Context.Recorder.DoLogicalCommand(delegate()
                {
                    nameable.Name = e.Label;
                }, "Edit Label");
            }
        }
        /// <summary>
        /// Only layers get a checkbox (see GetInfo), so the checked item is expected to be a layer.
        /// </summary>
        private void treeControl_ItemChecked(object sender, ItemCheckedEventArgs<DomObject> e)
        {
             ILayer layer = e.Item.CreateInterface<ILayer>();
             this.ShowLayer(layer, e.Checked);
               
        }

        #endregion

        private void Repository_ChildInserted(object sender, ChildEventArgs e)
        {
        }

        private void Repository_ChildRemoved(object sender, ChildEventArgs e)
        {
        }

        private void Repository_Reloaded(object sender, EventArgs e)
        {
            this.Load();
        }

        private void Selection_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Unload runs first, so a context without a folder leaves the tree adaptor unbound. The
        /// tree shares the context's selection and allows checkboxes and drops.
        /// </summary>
        private void Load()
        {
            this.Unload();
            m_layerFolder = Context.MasterCollection.RootDomObject.CreateInterface<ILayerFolder>();
            if (m_layerFolder != null)
            {
                m_treeAdaptor.Bind(m_layerFolder.InternalObject);
                m_treeControl.Bind(m_treeAdaptor, Context.Selection, TreeControlMode.Explore | TreeControlMode.AllowCheckbox | TreeControlMode.AllowDrop);
            }
        }

        /// <summary>
        /// Binding the adaptor to null empties the tree.
        /// </summary>
        private void Unload()
        {
            m_layerFolder = null;
            this.m_lastHit = null;
            m_treeAdaptor.Bind(null);
        }

        private static List<DomObject> s_emptyChildList = new List<DomObject>();

        /// <summary>
        /// Maps the folder to its layers and each layer to its references; every other item has no
        /// children.
        /// </summary>
        private class LayerTreeAdaptor : DomTreeAdaptor
        {
            public LayerTreeAdaptor(ImageList imageList)
                : base(imageList)
            {
            }

            /// <summary>
            /// Builds a new list on each call from the current Layers or References collections.
            /// </summary>
            public override IEnumerable<DomObject> GetChildren(DomObject parent)
            {
                ILayerFolder folder = parent.CreateInterface<ILayerFolder>();
                if (folder != null)
                {
                    List<DomObject> children = new List<DomObject>();
                    foreach (ILayer layer in folder.Layers)
                        children.Add(layer.InternalObject);
                    return children;
                }
                ILayer layer2 = parent.CreateInterface<ILayer>();
                if(layer2 != null){
                    List<DomObject> children = new List<DomObject>();;
                    foreach (IDomObjectReference reference in layer2.References)
                        children.Add(reference.InternalObject);
                     return children;
                }
                  
                return new DomObject[0];
            }

            /// <summary>
            /// A reference item takes its text and image from every IListable on its target,
            /// applied in turn. A reference with no target keeps the info unchanged. Every other
            /// item uses the base info, and layers also get a checkbox that mirrors Visible.
            /// </summary>
            public override void GetInfo(DomObject item, ItemInfo info)
            {
                IDomObjectReference<IDomObjectInterface> orig = item.CreateInterface<IDomObjectReference<IDomObjectInterface>>();
                if (orig != null)
                {
                    
                    DomObject refO = orig.InternalReference;
                    if(refO != null)
                    {
                        IEnumerable<IListable> interfaces = refO.CreateInterfaces<IListable>();
                        foreach (IListable listable in interfaces)
                        {
                            listable.GetInfo(info);
                        }
                    }
                }
                else
                {
                    base.GetInfo(item, info);
                    ILayer layer = item.CreateInterface<ILayer>();
                    if (layer != null)
                    {
                        info.HasCheck = true;
                        info.Checked = layer.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Recursive, so nesting depth sets the stack depth; references whose target no longer
        /// exists are skipped.
        /// </summary>
        private void ShowLayer(ILayer layer, Boolean show){   
            // The layer's own flag is set first, then every referenced object that supports
            // IVisible; targets without IVisible are left unchanged.
            layer.Visible=show;
            foreach(IDomObjectReference orig in layer.References)
            {
                 if (orig.InternalReference == null)
                     continue;
                 IVisible v = orig.InternalReference.CreateInterface<IVisible>();
                 if(v !=  null)
                     v.Visible = show;
            }
            // Nested layers receive the same value, so unchecking a parent hides the whole
            // subtree.
            foreach(ILayer lay in layer.Layers)
            {
               ShowLayer(lay, show);
            }
        }

        /// <summary>
        /// Registers Add Layer for the context menu only, with no shortcut key; this editor answers
        /// CanDoCommand and DoCommand for it.
        /// </summary>
        private void RegisterCommands(ICommandService commandService)
        {
             commandService.RegisterCommand(
                 Command.AddLayer,
                 StandardMenu.LayerHandler,
                 StandardCommandGroup.LayerElement,
                 "Add/Layer", "Add Layer",
                 Keys.None, null,
                 CommandVisibility.ContextMenu, this);
        }

    }
}
