/*
 * Shows the game's behavior folder as a tree panel where the user can add behaviors and folders,
 * rename items, open assets and drop assets onto behaviors. Init builds the tree control, wires
 * its mouse, drag and label events, and registers the two commands. Bind then attaches to a
 * GameDocument, and Load finds the behavior folder under the document's root IGame and binds it to
 * the adaptor and the tree. The mouse and drag handlers store the item under the cursor in
 * m_lastHit, which CanInsert and Insert read as the target.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;
using Pridaren.Games.Editors.Statecharts;

namespace Pridaren.Games.Editors.Statecharts
{
    public class BehaviorLister : DomEditor, ICommandClient
    {
        #region Private Data Members

        ITreeControl<DomObject> m_treeControl;
        BehaviorTreeAdaptor m_treeAdaptor;
        IBehaviorFolder m_behaviorFolder;

        IAssetFolder m_assetFolder;

        GameDocument m_gameDocument;
        /// <summary>
        /// The tree item under the cursor at the last mouse down, drag over or drop. It is null
        /// over empty space and is cleared by Unload.
        /// </summary>
        DomObject m_lastHit;
        ICommandService m_commandService;
        ContentTypeService m_contentTypeService;
        ISourceControlService m_srcCtrlService;
        IFileDialogService m_fileDialogService;
        StandardEditCommands m_editCommands;
        SourceControlCommands m_srcCtrlCommands;

        /// <summary>
        /// Static, so every instance shares the value set through ScriptExtension.
        /// </summary>
        static string m_scriptExt = "lua";

        #endregion

        #region Overridables (DomEditor)

        /// <summary>
        /// Registers the Behavior and BehaviorFolder interfaces so DOM nodes can be viewed through
        /// them, then gathers services. Content type and source control services are fetched with
        /// TryGetPlugin, and the source control status handler is hooked only when that service is
        /// not null.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            DomInterfaceRegistry.RegisterInterface<Behavior>();
            DomInterfaceRegistry.RegisterInterface<BehaviorFolder>();
            m_commandService = plugins.GetPlugin<ICommandService>();
            m_contentTypeService = plugins.TryGetPlugin<ContentTypeService>();
            IControlHostService controlHost = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            m_editCommands = plugins.GetPlugin<StandardEditCommands>();
            m_srcCtrlCommands = plugins.TryGetPlugin<SourceControlCommands>();
            m_fileDialogService = plugins.GetPlugin<IFileDialogService>();
            m_srcCtrlService = plugins.TryGetPlugin<ISourceControlService>();
            if (m_srcCtrlService != null)
                m_srcCtrlService.CollectionStatusChanged += new EventHandler<SourceControlEventArgs>(sourceControl_StatusChanged);
            IImageService imageService = plugins.GetPlugin<IImageService>();
            // These image keys are the same names RegisterCommands gives as the icons of the two
            // commands.
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.behavior.png",
                GdiUtil.GetImage("Pridaren.Games.Editors.Resources.behavior.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.pngassetFolder.png",
                GdiUtil.GetImage("Pridaren.Games.Editors.Resources.pngassetFolder.png"), null, null);
            // The adaptor gets the source control service, possibly null, so its GetInfo can set
            // check-in indicators.
            m_treeAdaptor = new BehaviorTreeAdaptor(imageService.GetImageList16(), m_srcCtrlService);
            m_treeControl = controlService.GetTreeControl<DomObject>();
            m_treeControl.Control.Name = "Behaviors";
            m_treeControl.Control.Dock = DockStyle.Fill;
            m_treeControl.Control.DragOver += new DragEventHandler(treeControl_DragOver);
            m_treeControl.Control.DragDrop += new DragEventHandler(treeControl_DragDrop);
            m_treeControl.Control.MouseDown += new MouseEventHandler(treeControl_MouseDown);
            m_treeControl.Control.MouseUp += new MouseEventHandler(treeControl_MouseUp);
            m_treeControl.Control.DoubleClick += new EventHandler(treeControl_DoubleClick);
            m_treeControl.LabelEdited += new EventHandler<LabelEditedEventArgs<DomObject>>(treeControl_LabelEdited);
            controlHost.RegisterControl(m_treeControl.Control, StandardControlGroup.Center, this);
            RegisterCommands(m_commandService, imageService);
            return base.Init(plugins);
        }

        public static string ScriptExtension
        {
            get { return m_scriptExt; }
            set { m_scriptExt = value; }
        }

        /// <summary>
        /// Acts only when the context is a GameDocument; any other context leaves the current
        /// binding as it was. Repository events are subscribed on the first binding only. On later
        /// bindings the selection handler moves from the old document to the new one, and the old
        /// tree is unloaded before rebinding.
        /// </summary>
        protected override void Bind()
        {
            DomEditorContext context = Context;
            GameDocument gameDocument = context as GameDocument;

            if (gameDocument != null)
            {
                if (m_gameDocument == null)
                {
                    DomRepository repo = DomEditor.Repository;
                    repo.ChildInserted += new EventHandler<ChildEventArgs>(Repository_ChildInserted);
                    repo.ChildRemoved += new EventHandler<ChildEventArgs>(Repository_ChildRemoved);
                    repo.CollectionReloaded += new EventHandler<CollectionEventArgs>(Repository_CollectionReloaded);
                }
                else
                {
                    // Removing with a new delegate works because delegates compare equal by target
                    // and method.
                    m_gameDocument.Selection.SelectionChanged -= new EventHandler(Selection_SelectionChanged);
                    Unload();

                }
                base.Bind();
                m_gameDocument = gameDocument;
                m_gameDocument.Selection.SelectionChanged += new EventHandler(Selection_SelectionChanged);
                Load();
            }
        }

        /// <summary>
        /// Accepts a drop only when m_lastHit is a behavior and the dropped object is an asset
        /// whose content type is statechart, script or eventDictionary.
        /// </summary>
        protected override bool CanInsert(Pridaren.Dom.DomObject domObject)
        {
            if (m_lastHit == null || !m_lastHit.CanCreateInterface<IBehavior>())
                return false;

            IAsset asset = domObject.CreateInterface<IAsset>();
            if (asset != null)
            {
                if (asset.ContentType == "statechart" || asset.ContentType == "script" || asset.ContentType == "eventDictionary")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a reference to the dropped asset under the behavior in m_lastHit, placing it under
        /// the element that matches the asset's content type. The dropped object itself is
        /// returned, not the reference. Nothing is added when m_lastHit is not a behavior or the
        /// content type matches no element.
        /// </summary>
        protected override Pridaren.Dom.DomObject Insert(Pridaren.Dom.DomObject domObject)
        {

            IAsset asset = domObject.CreateInterface<IAsset>();
            IBehavior behavior = m_lastHit.CreateInterface<IBehavior>();
            if (behavior != null)
            {
                DomMetaElement dme = null; 
                if( asset.ContentType == "statechart")
                    dme = Behavior.StatechartsElement;
                else if (asset.ContentType == "script")
                    dme = Behavior.ScriptsElement;
                else if (asset.ContentType == "eventDictionary")
                    dme = Behavior.EventsElement;
                
                if (dme != null)
                {
                    IDomObjectReference dor = behavior.CreateChild<IDomObjectReference>(dme);
                    dor.InternalReference = asset.InternalObject;
                    behavior.InternalObject.AddChild(dme, dor.InternalObject);
                }
            }
            return domObject;
        }

        #endregion

        #region Event Handlers (Tree)
        /// <summary>
        /// Records the item under the cursor and offers Move whenever the data converts to DOM
        /// objects; this handler does not check whether the target can take them.
        /// </summary>
        void treeControl_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            // Drag coordinates arrive in screen space and are converted to client space before the
            // hit test.
            Point location = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(location);
            ICollection<DomObject> objs = Convert(e.Data);
            if (objs != null) 
                e.Effect = DragDropEffects.Move;
        }

        void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            // Get the drop target
            Point location = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(location);
            ICollection<DomObject> objs = Convert(e.Data);
            // The drop target is stored in m_lastHit before Drop, since CanInsert and Insert take
            // the target from that field.
            Drop(objs);
        }

        void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Capture a target before displaying the menu.  This allows right-clicking to work on
            // something other than the selected element.
            m_lastHit = m_treeControl.GetItemAt(new Point(e.X, e.Y));
        }

        void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            // A right-click menu always lists both new-item commands first, followed by the popup
            // commands for the item under the cursor. That item is passed even when it is null
            // over empty space.
            if (e.Button == MouseButtons.Right)
            {
                // Pick a target to work on
                Point location = new Point(e.X, e.Y);
                DomObject selected = m_treeControl.GetItemAt(location);

                // Generate a context menu
                List<object> commandTags = new List<object>();
                commandTags.AddRange(new object[] { Command.NewBehavior, Command.NewBehaviorFolder });
                commandTags.AddRange(GetPopupCommandTags(selected));

                // Show
                Point screen = m_treeControl.Control.PointToScreen(location);
                m_commandService.RunContextMenu(commandTags, screen);
            }
        }

        /// <summary>
        /// Casts the event to MouseEventArgs to hit test the click position. When the item is an
        /// asset, its node is added to the document selection before the asset is opened through
        /// EditAsset.
        /// </summary>
        void treeControl_DoubleClick(object sender, EventArgs e)
        {
            MouseEventArgs mouse = e as MouseEventArgs;
            Point location = new Point(mouse.X, mouse.Y);
            DomObject domObject = m_treeControl.GetItemAt(location);
            if (domObject != null )
            {
                IAsset asset = domObject.CreateInterface<IAsset>();
                if (asset != null)
                {
                    Path<DomObject> path = new Path<DomObject>(asset.InternalObject);
                    m_gameDocument.Selection.Add(path);
                    EditAsset(asset);
                }
            }
        }

        /// <summary>
        /// Applies the rename through the document recorder as one logical command titled Edit
        /// Label. Items that cannot act as INameable keep their name.
        /// </summary>
        void treeControl_LabelEdited(object sender, LabelEditedEventArgs<DomObject> e)
        {
            INameable nameable = e.Item.CreateInterface<INameable>();
            if (nameable != null)
            {
                m_gameDocument.Recorder.DoLogicalCommand( delegate() { nameable.Name = e.Label; }, "Edit Label");
            }
        }
        #endregion

        #region Event Handlers (Repository)

        /// <summary>
        /// Handles only references inserted under a behavior. The tree is told about the referenced
        /// target, at the reference's index and with the behavior as parent, so the asset itself
        /// shows under the behavior. RaiseItemInserted skips the adaptor's OnItemInserted filter,
        /// which would discard an item that is neither a behavior nor a folder.
        /// </summary>
        void Repository_ChildInserted(object sender, ChildEventArgs e)
        {
            if (e.NewChild.CanCreateInterface<IDomObjectReference>() && e.Parent.CanCreateInterface<IBehavior>())
            {                
                IDomObjectReference dor = e.NewChild.CreateInterface<IDomObjectReference>();
                ItemInsertedEventArgs<Pridaren.Dom.DomObject> args = new ItemInsertedEventArgs<Pridaren.Dom.DomObject>(e.Index, dor.InternalReference, e.Parent);
                m_treeAdaptor.RaiseItemInserted(args);
            }
        }

        void Repository_ChildRemoved(object sender, ChildEventArgs e)
        {
        }

        /// <summary>
        /// Reloads the tree when the bound folder's node no longer belongs to any collection after
        /// a reload.
        /// </summary>
        void Repository_CollectionReloaded(object sender, CollectionEventArgs e)
        {
            if (m_behaviorFolder != null && m_behaviorFolder.InternalObject.Collection == null)
                Load();
        }

        void Selection_SelectionChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Refreshes every item so the indicators computed in GetInfo follow source control status
        /// changes.
        /// </summary>
        void sourceControl_StatusChanged(object sender, SourceControlEventArgs e)
        {
            m_treeControl.UpdateItems();
        }


        #endregion

        #region Implementation

        #region ICommandClient Members

        /// <summary>
        /// Both commands are enabled only when the first selected item can act as a behavior
        /// folder. Other tags and an empty selection give false.
        /// </summary>
        public bool CanDoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.NewBehavior:
                    case Command.NewBehaviorFolder:
                        {
                            DomObject selected = GetSelectedObject();
                            if (selected != null && selected.CanCreateInterface<IBehaviorFolder>())
                                return true;

                            break;
                        }
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the new child under the first selected folder, gives it a default name and adds
        /// it to the matching list. This needs the first selected item to be a behavior folder, the
        /// condition that CanDoCommand checks.
        /// </summary>
        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.NewBehavior:
                        {
                            IBehaviorFolder folder = GetSelectedObject().CreateInterface<IBehaviorFolder>();
                            IBehavior behavior = folder.CreateBehavior();
                            behavior.Name = "Behavior";
                            folder.Behaviors.Add(behavior);
                            break;
                        }
                    case Command.NewBehaviorFolder:
                        {
                            IBehaviorFolder folder = GetSelectedObject().CreateInterface<IBehaviorFolder>();
                            IBehaviorFolder subFolder = folder.CreateFolder();
                            subFolder.Name = "Behaviors";
                            folder.Folders.Add(subFolder);
                            break;
                        }
                }
            }
        }

        public void UpdateCommand(object commandTag, CommandState state)
        {
        }

        #endregion

        #region Commands
        /// <summary>
        /// Clears the bound folder and the last hit, and unbinds the adaptor; Load calls this
        /// before it rebinds.
        /// </summary>
        void Unload()
        {
            m_behaviorFolder = null;
            m_lastHit = null;
            m_treeAdaptor.Bind(null);
        }

        /// <summary>
        /// Clears the old binding, then looks up the behavior and asset folders on the root IGame.
        /// The tree is bound only when a behavior folder exists, and it allows multi-select, drag
        /// and label editing. When source control is present, SuppressStatusIndicator is added to
        /// the mode, and the adaptor's GetInfo sets its own source control indicators.
        /// </summary>
        void Load()
        {
            Unload();
            IGame game = m_gameDocument.MasterCollection.RootDomObject.CreateInterface<IGame>();
            if (game != null)
            {
                // Find the folders
                m_behaviorFolder = game.GetFolder<IBehaviorFolder>();
                m_assetFolder = game.GetFolder<IAssetFolder>();
            }

            if (m_behaviorFolder != null)
            {
                TreeControlMode mode = TreeControlMode.AllowMultiSelect|TreeControlMode.AllowDrag|TreeControlMode.AllowLabelEdit;
                if (m_srcCtrlService != null)
                    mode |= TreeControlMode.SuppressStatusIndicator;

                m_treeAdaptor.Bind(m_behaviorFolder.InternalObject);
                m_treeControl.Bind(m_treeAdaptor, m_gameDocument.Selection, mode);
            }


        }

        /// <summary>
        /// Offers the asset's source collection to each document editor plugin in turn. The first
        /// editor that returns a document gets the asset as that document's tag, and no later
        /// editor is asked.
        /// </summary>
        void EditAsset(IAsset asset)
        {
            foreach (IDomDocumentEditor editor in Plugins.GetPlugins<IDomDocumentEditor>())
            {
                IDomDocument document = editor.OpenDocument(asset.Source.Collection, false);
                if (document != null)
                {
                    document.Tag = asset;
                    break;
                }
            }
        }

        /// <summary>
        /// Both commands go to the Game menu's insert group, appear in menus and context menus, and
        /// are handled by this editor.
        /// </summary>
        void RegisterCommands(ICommandService commandService, IImageService imageService)
        {
            commandService.RegisterCommand(Command.NewBehavior, StandardMenu.Game, StandardCommandGroup.GameInsert,
                Localization.Behavior, Localization.NewBehavior,
                Keys.None, "Pridaren.Games.Editors.Resources.behavior.png",
                CommandVisibility.Menu | CommandVisibility.ContextMenu, this);
            commandService.RegisterCommand(Command.NewBehaviorFolder, StandardMenu.Game, StandardCommandGroup.GameInsert,
                Localization.BehaviorFolder, Localization.NewBehavior,
                Keys.None, "Pridaren.Games.Editors.Resources.pngassetFolder.png",
                CommandVisibility.Menu | CommandVisibility.ContextMenu, this);
        }
        #endregion
        
        /// <summary>
        /// Returns the last node of the first path in the logical selection, or null when the
        /// selection is empty.
        /// </summary>
        DomObject GetSelectedObject()
        {
            foreach (Path<Pridaren.Dom.DomObject> path in LogicalSelection)
            {
                return path.Last;
            }

            return null;
        }

        /// <summary>
        /// Returns the whole first selected path instead of only its last node.
        /// </summary>
        Path<DomObject> GetSelectedPath()
        {
            foreach (Path<DomObject> path in LogicalSelection)
            {
                return path;
            }

            return null;
        }

        enum Command
        {
            NewBehavior,
            NewBehaviorFolder
        }

        #region TreeAdaptor
        /// <summary>
        /// Lists the logical hierarchy, passes on insert notifications only for behaviors and
        /// folders, and adds source control indicators.
        /// </summary>
        class BehaviorTreeAdaptor : DomTreeAdaptor 
        {
            ISourceControlService m_srcCtrlService;

            static DomObject[] s_emptyArray = new DomObject[0];

            public BehaviorTreeAdaptor(ImageList imageList, ISourceControlService srcCtrlSrvice) : base(imageList)
            {
                m_srcCtrlService = srcCtrlSrvice;
            }
            
            public override IEnumerable<DomObject> GetChildren(DomObject parent)
            {
                // Get the logical structure, which removes intermediate nodes
                List<DomObject> children = new List<DomObject>();
                // A null parent yields an empty list.
                if (parent != null)
                {
                    foreach (DomObject domObject in DomLogicalHierarchy.GetChildren(parent))
                    {
                        children.Add(domObject);
                    }
                }

                return children;
            }

            /// <summary>
            /// Starts from the base item info, then maps the source control status onto the
            /// indicator. CheckedInOther becomes Locked, CheckedOut and CheckedIn map to the
            /// indicators of the same names, and any other status keeps the base value.
            /// </summary>
            public override void GetInfo(DomObject domObject, ItemInfo info)
            {
                base.GetInfo(domObject, info);
                if (m_srcCtrlService != null)
                {
                    ISourceControlled scItem = domObject.CreateInterface<ISourceControlled>();
                    if (scItem != null)
                    {
                        SourceControlStatus status = scItem.GetStatus(m_srcCtrlService);
                        switch (status)
                        {
                            case SourceControlStatus.CheckedInOther:
                                {
                                    info.Indicator = Indicator.Locked;
                                    break;
                                }
                            case SourceControlStatus.CheckedOut:
                                {
                                    info.Indicator = Indicator.CheckedOut;
                                    break;
                                }
                            case SourceControlStatus.CheckedIn:
                                {
                                    info.Indicator = Indicator.CheckedIn;
                                    break;
                                }
                            default:
                                break;
                        }
                    }                    
                }
            }

            protected override void OnItemInserted(ItemInsertedEventArgs<Pridaren.Dom.DomObject> e)
            {
                // Only respond to items that are relevant to this filter
                if (e.Item.CanCreateInterface<IBehaviorFolder>() || e.Item.CanCreateInterface<IBehavior>())
                    base.OnItemInserted(e);
            }

            /// <summary>
            /// Calls the base notification directly so the caller's item reaches the tree without
            /// filtering.
            /// </summary>
            public void RaiseItemInserted(ItemInsertedEventArgs<Pridaren.Dom.DomObject> e)
            {
                base.OnItemInserted(e);
            }

            public void RaiseItemRemoved(ItemRemovedEventArgs<Pridaren.Dom.DomObject> e)
            {
                OnItemRemoved(e);
            }
        }
        #endregion

        #endregion
    }
}
