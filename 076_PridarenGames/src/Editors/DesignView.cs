/*
 * Shows a game document as a 3D scene in one or four design controls and keeps that scene in step
 * with the DOM. Bind builds a scene graph from the game object folder and the grid. The DOM change
 * handlers then insert, remove and rebuild scene nodes through m_renderGraphMap, which maps a DOM
 * object to its scene node. Picks, selection changes and manipulator commands all end in
 * OnContextSelectionChanged, which highlights selected nodes and attaches the active manipulator
 * type to the last selected root object. Drag and drop either inserts ghost objects that follow
 * the cursor until dropped, or attaches a dragged asset reference to the game object under the
 * pointer. Layout, projection, snapping and display commands are served through ICommandClient,
 * and preferences persist through the settings service, including an XML string holding each
 * control's state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.VectorMath;
using Sce.Atf.Applications;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;

using Pridaren.Editors.Services;
using Pridaren.Editors.Selection;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Commands;
using Pridaren.Games.Viewers;
using Pridaren.Controls;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Utilities;
using Pridaren.Editors.PropertyEditing;


namespace Pridaren.Games.Editors
{

    public class DesignView : DomEditor, ICommandClient, IRenderableView, ISnapSettings
    {
        /// <summary>
        /// Controls currently on screen: one in single view, all four otherwise. GetControls,
        /// InvalidateDesignControls and RefreshDesignControls read this list, so a control missing
        /// from it is not repainted by this class.
        /// </summary>
        List<DesignControl> m_visibleControls = new List<DesignControl>();
        Color m_backColor = Color.LightGray;
        /// <summary>
        /// Splitter fractions remembered across layout switches. quadCtrl_SplitterDragged updates
        /// them, and the SwitchTo methods copy them back into the quad control; 0.5 places each
        /// splitter in the middle.
        /// </summary>
        float m_splitX = 0.5f;
        float m_splitY = 0.5f;
        /// <summary>
        /// The tooltip flag is checked in designControl_MouseHover. The duration in milliseconds
        /// becomes the ToolTip AutoPopDelay and also sets the delay of the one-shot timer that
        /// hides a shown tooltip.
        /// </summary>
        bool m_toolTipsEnabled = true;
        int m_toolTipDuration = 3000;
        /// <summary>
        /// Snapshot of the selection taken at the end of OnContextSelectionChanged. The next call
        /// compares against it to find deselected paths whose highlight must be removed.
        /// Manipulator registration also uses it to strip manipulators from nodes.
        /// </summary>
        Path<DomObject>[] m_currentSelection = new Path<DomObject>[0];

        /// <summary>
        /// One scene node per DOM object built into the render graph. FindNode checks it before
        /// searching the scene. The insert methods add a shared node here under further parents
        /// instead of building it again.
        /// </summary>
        Dictionary<DomObject, SceneNode> m_renderGraphMap = new Dictionary<DomObject, SceneNode>();

        SceneGraphBuilder m_graphBuilder = new SceneGraphBuilder();

        /// <summary>
        /// Render state pushed on the state stack of selected nodes, and removed again when they
        /// are deselected; it is configured in Init.
        /// </summary>
        RenderState m_highlightInfo = new RenderState();

        /// <summary>
        /// Render state pushed on nodes inserted as drag ghosts, so they draw differently from real
        /// objects while a drop is pending.
        /// </summary>
        RenderState m_ghostInfo = new RenderState();

        /// <summary>
        /// Scene parents of each child that is about to be removed, captured in
        /// Repository_ChildRemoving while the child still has its DOM parent. OnChildRemoved uses
        /// them to detach the scene nodes, and UpdateScene empties the dictionary after each
        /// recorded command.
        /// </summary>
        Dictionary<DomObject, List<SceneNode>> m_removedNodes = new Dictionary<DomObject, List<SceneNode>>();
        
        /// <summary>
        /// Scene nodes of the objects inserted in DragEnter. A non-empty list marks a drop of new
        /// objects in progress, which changes how DragOver, DragDrop and OnContextSelectionChanged
        /// behave.
        /// </summary>
        List<SceneNode> m_ghosts = new List<SceneNode>();

        /// <summary>
        /// Render state that tints the game object under the cursor while an asset is dragged over
        /// it; DragOver sets its solid colour on each node change.
        /// </summary>
        RenderState m_dropRenderState = new RenderState();

        /// <summary>
        /// Solid colours for the drop tint: the first when a reference to the dragged asset could
        /// be created for the hovered object, the second when it could not.
        /// </summary>
        Pridaren.VectorMath.Vec4F m_canDrophighlight = new Pridaren.VectorMath.Vec4F(0.26f, 1, 0.63f, 0.6f);
        Pridaren.VectorMath.Vec4F m_cannotDrophighlight = new Pridaren.VectorMath.Vec4F(1,0.26f, 0.26f, 0.6f);

        /// <summary>
        /// Runs only when the base editor initialised. It fetches services, creates the four design
        /// controls and the quad panel, wires events, and sets up render states, commands, settings
        /// and the tooltip. It returns false, with nothing wired, when base.Init fails.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            if (base.Init(plugins))
            {
                // ChildRemoving fires before the child leaves its parent. That is the last moment
                // GetParents can still find the child's scene parents through the DOM.
                Repository.ChildRemoving += Repository_ChildRemoving;

                m_controlHostService = plugins.GetPlugin<IControlHostService>();
                m_commandService = plugins.GetPlugin<ICommandService>();
                m_statusService = plugins.GetPlugin<IStatusService>();
                m_statusService.ProgressCancelled += m_statusService_ProgressCancelled;
                // The camera history and document services are optional here, so later code checks
                // them for null. The other GetPlugin lookups are used without such checks.
                m_cameraHistoryService = plugins.TryGetPlugin<CameraHistoryService>();
                m_documentService = plugins.TryGetPlugin<IDocumentService>();
                m_pickModeService = plugins.GetPlugin<PickModeService>();
                RenderContextService renderContextService = plugins.GetPlugin<RenderContextService>();
                m_scene = renderContextService.Scene;

                // Index order matters elsewhere. s_panelIds names the panels by index, and the
                // dual layouts test indexes 0 to 3 to decide which column or row holds the active
                // control.
                m_designControls = new DesignControl[4];

                m_quadControl = new QuadPanelControl();

                m_designControls[0] = new DesignControl(renderContextService.Scene);
                m_designControls[0].ViewType = Pridaren.Graphics.ViewTypes.Perspective;
                m_designControls[1] = new DesignControl(renderContextService.Scene);
                m_designControls[1].ViewType = Pridaren.Graphics.ViewTypes.SideOrthographic;
                m_designControls[2] = new DesignControl(renderContextService.Scene);
                m_designControls[2].ViewType = Pridaren.Graphics.ViewTypes.TopOrthographic;
                m_designControls[3] = new DesignControl(renderContextService.Scene);
                m_designControls[3].ViewType = Pridaren.Graphics.ViewTypes.FrontOrthographic;

                m_quadControl.Text = Localization.DesignView;
                // The quad panel slots follow the array order: 0 top left, 1 top right, 2 bottom
                // left, 3 bottom right. ResetViews assigns them again in the same order.
                m_quadControl.TopLeft = m_designControls[0];
                m_quadControl.TopRight = m_designControls[1];
                m_quadControl.BottomLeft = m_designControls[2];
                m_quadControl.BottomRight = m_designControls[3];
                m_quadControl.SplitterDragged += new System.EventHandler<QuadPanelSplitterEventArgs>(quadCtrl_SplitterDragged);
                // The editor starts in single view. Control 0, the perspective view, is registered
                // with the host alone and is the only visible control. m_layout is set to match,
                // so UpdateCommand checks the single view command.
                m_activeControl = m_designControls[0];
                IImageService imageService = plugins.GetPlugin<IImageService>();
                m_controlIcon = imageService.GetImage(global::Pridaren.Games.Editors.Resources.CubesImage);
                m_controlHostService.RegisterControl(m_activeControl, StandardControlGroup.Document, m_controlIcon, this);
                m_visibleControls.Add(m_activeControl);
                m_layout = Command.SingleView;

                // Every one of the four controls gets the same handlers whether or not it is
                // visible. A later layout switch therefore needs no extra wiring.
                for (int i = 0; i < m_designControls.Length; i++)
                {
                    m_designControls[i].BackColor = Color.LightGray;
                    m_designControls[i].Picked += new System.EventHandler<PickEventArgs>(designControl_Picked);
                    m_designControls[i].Picking += new System.EventHandler(designControl_Picking);
                    m_designControls[i].GotFocus += new System.EventHandler(designControl_GotFocus);
                    m_designControls[i].MouseUp += new System.Windows.Forms.MouseEventHandler(designControl_MouseUp);
                    m_designControls[i].MouseMove += new MouseEventHandler(designControl_MouseMove);
                    m_designControls[i].MouseHover += new EventHandler(designControl_MouseHover);
                    m_designControls[i].AllowDrop = true;
                    m_designControls[i].DragOver += new DragEventHandler(designControl_DragOver);
                    m_designControls[i].DragDrop += new DragEventHandler(designControl_DragDrop);
                    m_designControls[i].DragEnter += new DragEventHandler(designControl_DragEnter);
                    m_designControls[i].DragLeave += new EventHandler(designControl_DragLeave);
                    m_designControls[i].ManipulatorStart += new System.EventHandler<ManipulatorEventArgs>(designControl_ManipulatorStart);
                    m_designControls[i].ManipulatorUpdate += new System.EventHandler<ManipulatorEventArgs>(designControl_ManipulatorUpdate);
                    m_designControls[i].ManipulatorEnd += new System.EventHandler<ManipulatorEventArgs>(designControl_ManipulatorEnd);
                }
                // A change of pick types trims the current selection down to objects that still
                // match, in pickModeService_PickTypeChanged.
                m_pickModeService.PickTypeChanged += new System.EventHandler(pickModeService_PickTypeChanged);

                DomLogicalHierarchy.HierarchyChanged += HierarchyChanged;

                // The mode values are cast from integers. InheritState is the bitwise complement
                // of RenderMode, so every bit not set in the mode is marked as inherited from the
                // parent. OverrideChildState repeats the mode bits so children take them too.
                m_highlightInfo.RenderMode = (RenderMode)98;
                m_highlightInfo.InheritState = ~m_highlightInfo.RenderMode;
                m_highlightInfo.WireframeColor = new Vec4F(0.26f, 1,0.63f,1);
                m_highlightInfo.OverrideChildState = m_highlightInfo.RenderMode;
                m_highlightInfo.LineThickness = 2;
                m_highlightInfo.TextureName = 0;

                // Same inheritance and override pattern as the highlight state. Only the solid
                // colour is set here, and DragOver replaces it on each hovered node.
                m_dropRenderState.RenderMode = (RenderMode)272;
                m_dropRenderState.InheritState = ~m_dropRenderState.RenderMode;
                m_dropRenderState.SolidColor = new Vec4F(0.26f, 1, 0.63f, 0.6f);
                m_dropRenderState.OverrideChildState = m_dropRenderState.RenderMode;

                // The ghost state sets every override bit, through the unchecked cast of -1, and
                // inherits nothing, with InheritState 0.
                m_ghostInfo.RenderMode = (RenderMode)290;
                m_ghostInfo.OverrideChildState = unchecked((RenderMode)(-1));
                m_ghostInfo.InheritState = 0;
                m_ghostInfo.WireframeColor = new Vec4F(1, 1, 1, 0.5f);
                
                RegisterCommands(m_commandService);
                RegisterSettings(plugins);

                // The tooltip takes its auto-pop delay from the duration field as it is at this
                // point. The hover handler also starts its own timer with the current duration.
                m_toolTip = new ToolTip();
                m_toolTip.AutoPopDelay = m_toolTipDuration;
                m_toolTip.InitialDelay = 400;
                m_toolTip.ReshowDelay = 100;
                m_toolTip.ShowAlways = true;

                return true;
            }
            return false;
        }
        /// <summary>
        /// Panel names written to and matched against the DesignControl elements of
        /// DesignViewSettings. Position i names m_designControls[i].
        /// </summary>
        private static string[] s_panelIds = new string[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" };

        /// <summary>
        /// Each BoundPropertyDescriptor names a public property of this class by string, so the
        /// strings must keep matching those property names. The same collection is shown as user
        /// settings and persisted, and DesignViewSettings is persisted under its own key.
        /// </summary>
        private void RegisterSettings(PluginDictionary plugins)
        {
            ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
            PropertyDescriptorCollection v = new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                 new BoundPropertyDescriptor(this, "AxisSystem", Localization.UpAxis, Localization.Misc, Localization.UpAxis),
                 new BoundPropertyDescriptor(this, "BackColor", Localization.BackgroundColor, Localization.Misc, Localization.BackgroundColor),
                 new BoundPropertyDescriptor(this, "CameraFarZ", Localization.CameraFarZ, Localization.Misc, Localization.CameraFarZ),
                 new BoundPropertyDescriptor(this, "ToolTips", Localization.ToolTips, Localization.Misc, Localization.ToolTips),
                 new BoundPropertyDescriptor(this, "DisplayGrid", Localization.DisplayGrid, Localization.Misc, Localization.DisplayGrid),
                 new BoundPropertyDescriptor(this, "DisplayRenderStats", Localization.DisplayRenderStats, Localization.Misc, Localization.DisplayRenderStats),
                 new BoundPropertyDescriptor(this, "ControlScheme", Localization.ControlScheme, Localization.Misc, Localization.ControlSchemeTip),
                 new BoundPropertyDescriptor(this, "DisplayCaptionsSelected", Localization.DisplayCaptionsSelected, Localization.Misc, Localization.DisplayCaptionsSelectedInfo),
                 new BoundPropertyDescriptor(this, "SnapAngle", Localization.SnapAngle, Localization.Misc, Localization.SnapAngleInfo),
                 new BoundPropertyDescriptor(this, "LockOrthographic", Localization.LockOrthographic, Localization.Misc, Localization.LockOrthographicInfo)
            });
            
            // The first call lists the properties on a user settings page whose path joins the
            // editor and design view names with a slash. The GUID registrations persist the
            // values.
            settingsService.RegisterUserSettings(Localization.Editors + "/" + Localization.DesignView, v);
            settingsService.RegisterSettings(new Guid("{C7A7D260-EB19-4b44-93C1-481EF532F9EA}"), v);
            settingsService.RegisterSettings(new Guid("{5FE365EF-9C72-4117-823E-0D31B54CA8BD}"),
                new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    new BoundPropertyDescriptor(this, "DesignViewSettings", "DesignViewSettings", null, null),
                }));
        }
        
        #region commmand client code

        /// <summary>
        /// Command tags handled by the ICommandClient members below. SnapFromMode and
        /// ReferenceCoordinateSystem are never registered as commands, because they appear as
        /// toolstrip combo boxes instead, so CanDoCommand returns false for them.
        /// </summary>
        enum Command
        {
            Select,
            Translate,
            Rotate,
            Scale,
            TranslatePivot,
            Custom,

            SnapToGrid,
            SnapToVertex,
            RotateOnSnap,
            SnapFromMode,
            ReferenceCoordinateSystem,

            SingleView,
            QuadView,
            DualHorizontalView,
            DualVerticalView,

            Perspective,
            Front,
            Left,
            Top,

            DisplayGrid,
            DisplayRenderStats,

            PrevBookmark,
            NextBookmark,

        }

        /// <summary>
        /// Only the first group value is explicit. Layouts is 129, ProjectionModes 130, Display 131
        /// and Bookmarks 132.
        /// </summary>
        enum CommandGroup
        {
            Manipulators = 128,
            Layouts,
            ProjectionModes,
            Display,
            Bookmarks
        }

        /// <summary>
        /// Registers the manipulator, snap, layout, projection and display commands with this
        /// object as client, then adds the two combo boxes to the Edit toolstrip. Mode commands get
        /// single-letter shortcuts; the snap toggles have none.
        /// </summary>
        void RegisterCommands(ICommandService commandService)
        {
            #region Mode Commands

            CommandServices.RegisterCommand(commandService,
                Command.Select,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.Select,
                Localization.ActivateSelectionManipulator,
                Keys.Q,
                StandardIcon.Selection,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.Translate,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.Move,
                Localization.ActivateMoveManipulator,
                Keys.M,
                Resources.TranslateImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.Rotate,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.Rotate,
                Localization.ActivateRotationManipulator,
                Keys.E,
                Resources.RotateImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.Scale,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.Scale,
                Localization.ActivateScaleManipulator,
                Keys.R,
                Resources.ScaleImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.TranslatePivot,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.MovePivot,
                Localization.ActivateMovePivotManipulator,
                Keys.P,
                Resources.TranslatePivotImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            // The snap toggles flip state in DoCommand and show it as a check mark through
            // UpdateCommand. They have no shortcut key.
            CommandServices.RegisterCommand(commandService,
                Command.SnapToGrid,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.SnapToGridPoint,
                Localization.SnapToGridInstructions,
                Keys.None,
                Resources.GridImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.SnapToVertex,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.SnapToVertex,
                Localization.SnapToVertexInstructions,
                Keys.None,
                Resources.VertexSnapImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.RotateOnSnap,
                StandardMenu.Modify,
                CommandGroup.Manipulators,
                Localization.RotateOnSnap,
                Localization.RotateOnSnapInstructions,
                Keys.None,
                Resources.RotateOnSnapImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            #endregion

            #region layout Commands

            // The text contains a slash, which groups the four layouts under a Layouts submenu in
            // the View menu.
            CommandServices.RegisterCommand(commandService,
                Command.SingleView,
                StandardMenu.View,
                CommandGroup.Layouts,
                Localization.Layouts + @"/" + Localization.SingleView,
                string.Format(Localization.SwitchTo, Localization.SingleView),
                Keys.None,
                Resources.SingleViewImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.QuadView,
                StandardMenu.View,
                CommandGroup.Layouts,
                Localization.Layouts + @"/" + Localization.QuadView,
                string.Format(Localization.SwitchTo, Localization.QuadView),
                Keys.None,
                Resources.QuadViewImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.DualHorizontalView,
                StandardMenu.View,
                CommandGroup.Layouts,
                Localization.Layouts + @"/" + Localization.DualHorizontalView,
                string.Format(Localization.SwitchTo, Localization.DualHorizontalView),
                Keys.None,
                Resources.HorizSplitViewImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.DualVerticalView,
                StandardMenu.View,
                CommandGroup.Layouts,
                Localization.Layouts + @"/" + Localization.DualVerticalView,
                string.Format(Localization.SwitchTo, Localization.DualVerticalView),
                Keys.None,
                Resources.VertSplitViewImage,
                CommandVisibility.Menu | CommandVisibility.Toolbar,
                this);

            #endregion

            #region projection modes commands

            // Projection commands appear only in the menu and have no icon. CanDoCommand hides the
            // entry for the active control's current view type.
            CommandServices.RegisterCommand(commandService,
                Command.Perspective,
                StandardMenu.View,
                CommandGroup.ProjectionModes,
                Localization.Projection + @"/" + Localization.Perspective,
                Localization.Perspective + " " + Localization.Projection,
                Keys.None,
                null,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.Front,
                StandardMenu.View,
                CommandGroup.ProjectionModes,
                Localization.Projection + @"/" + Localization.Front,
                Localization.Front + " " + Localization.Projection,
                Keys.None,
                null,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.Left,
                StandardMenu.View,
                CommandGroup.ProjectionModes,
                Localization.Projection + @"/" + Localization.Side,
                Localization.Side + " " + Localization.Projection,
                Keys.None,
                null,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.Top,
                StandardMenu.View,
                CommandGroup.ProjectionModes,
                Localization.Projection + @"/" + Localization.Top,
                Localization.Top + " " + Localization.Projection,
                Keys.None,
                null,
                CommandVisibility.Menu,
                this);

            #endregion

            #region display commands

            // G toggles the grid through the DisplayGrid property, which also refreshes the
            // visible controls.
            CommandServices.RegisterCommand(commandService,
                Command.DisplayGrid,
                StandardMenu.View,
                CommandGroup.Display,
                Localization.Grid,
                Localization.DisplayGrid,
                Keys.G,
                null,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(commandService,
                Command.DisplayRenderStats,
                StandardMenu.View,
                CommandGroup.Display,
                Localization.RenderStats,
                Localization.RenderStatsTip,
                Keys.None,
                null,
                CommandVisibility.Menu,
                this);

            #endregion

            #region toolstrip combos

            m_snapFromModeComboBox = new ToolStripComboBox();
            m_snapFromModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_snapFromModeComboBox.Name = "Snap From Mode";
            // The item order must match the SnapFromMode values. The DesignViewSettings setter
            // selects TransformUtils.SnapFromModes[(int)m_snapFromMode].
            m_snapFromModeComboBox.Items.AddRange(Pridaren.Games.Viewers.TransformUtils.SnapFromModes);
            m_snapFromModeComboBox.SelectedIndex = 0;
            m_snapFromModeComboBox.SelectedIndexChanged += new EventHandler(snapFromModeComboBox_SelectedIndexChanged);

            m_referenceCoordinateSystemComboBox = new ToolStripComboBox();
            m_referenceCoordinateSystemComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_referenceCoordinateSystemComboBox.Name = "Reference Coordinate System";
            // World is index 0, which agrees with the default m_manipulateLocalAxis of false. The
            // change handler treats any item other than World as Local.
            m_referenceCoordinateSystemComboBox.Items.AddRange(new string[] { Localization.WorldCoordinateSystem, Localization.LocalCoordinateSystem });
            m_referenceCoordinateSystemComboBox.SelectedIndex = 0;
            m_referenceCoordinateSystemComboBox.SelectedIndexChanged += new EventHandler(referenceCoordinateSystemComboBox_SelectedIndexChanged);

            MenuInfo editMenuInfo = MenuInfo.Edit;
            editMenuInfo.ToolStrip.Items.Add(m_snapFromModeComboBox);
            editMenuInfo.ToolStrip.Items.Add(m_referenceCoordinateSystemComboBox);

            #endregion
        }

        /// <summary>
        /// Projection commands put in front of the object-specific entries of the right-click menu
        /// in designControl_MouseUp.
        /// </summary>
        static object[] m_contextMenuCommands = new object[]
        {
            Command.Perspective,
            Command.Front,
            Command.Top,
            Command.Left
        };

        #region ICommandClient Members

        /// <summary>
        /// Most commands are always available. A projection command is available only when
        /// TestViewType accepts it, meaning the active control is not already in that view and its
        /// camera controller can handle one. Unknown tags and non-Command tags give false.
        /// </summary>
        public bool CanDoCommand(object commandTag)
        {
            bool visible = false;
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.Select:
                    case Command.Translate:
                    case Command.Rotate:
                    case Command.Scale:
                    case Command.TranslatePivot:
                    case Command.Custom:
                    case Command.SnapToGrid:
                    case Command.SnapToVertex:
                    case Command.RotateOnSnap:
                    case Command.SingleView:
                    case Command.QuadView:
                    case Command.DualHorizontalView:
                    case Command.DualVerticalView:
                    case Command.DisplayGrid:
                    case Command.DisplayRenderStats:
                    case Command.PrevBookmark:
                    case Command.NextBookmark:
                        visible = true;
                        break;
                    case Command.Perspective:
                        visible = TestViewType(ViewTypes.Perspective);
                        break;
                    case Command.Front:
                        visible = TestViewType(ViewTypes.FrontOrthographic);
                        break;
                    case Command.Top:
                        visible = TestViewType(ViewTypes.TopOrthographic);
                        break;
                    case Command.Left:
                        visible = TestViewType(ViewTypes.SideOrthographic);
                        break;
                }
            }

            return visible;
        }

        /// <summary>
        /// Manipulator commands register a manipulator type, or clear it for Select. Snap and
        /// display commands toggle flags. Layout commands rebuild the hosted controls and record
        /// the layout. Projection commands change only the active control's view type.
        /// </summary>
        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.Translate:
                        RegisterManipulator(typeof(TranslateManipulator));
                        break;
                    case Command.Rotate:
                        RegisterManipulator(typeof(RotateManipulator));
                        break;
                    case Command.Scale:
                        RegisterManipulator(typeof(ScaleManipulator));
                        break;
                    case Command.TranslatePivot:
                        RegisterManipulator(typeof(TranslatePivotManipulator));
                        break;
                    case Command.Select:
                        UnregisterManipulator();
                        break;

                    // Custom registers the ICustomManipulator interface type. It is matched later
                    // through DomInterfaceRegistry.CreateInterface like the concrete manipulator
                    // types.
                    case Command.Custom:
                        RegisterManipulator(typeof(ICustomManipulator));
                        break;

                    // Snap to grid lives on the grid object, while vertex snap and rotate-on-snap
                    // are fields of this class read by the manipulators through the public
                    // properties.
                    case Command.SnapToGrid:
                        m_grid.Snap = !m_grid.Snap;
                        break;
                    case Command.SnapToVertex:
                        m_snapVertex = !m_snapVertex;
                        break;
                    case Command.RotateOnSnap:
                        m_rotateOnSnap = !m_rotateOnSnap;
                        break;
                    case Command.DisplayGrid:
                        DisplayGrid = !DisplayGrid;
                        break;
                    case Command.DisplayRenderStats:
                        DisplayRenderStats = !DisplayRenderStats;
                        break;

                    // The layout is recorded after the switch, and UpdateCommand reads it to check
                    // exactly one layout entry. quadCtrl_SplitterDragged also reads it to decide
                    // which split fraction to keep.
                    case Command.SingleView:
                        SwitchToSingleView();
                        m_layout = (Command)commandTag;
                        break;

                    case Command.QuadView:
                        SwitchToQuadView();
                        m_layout = (Command)commandTag;
                        break;

                    case Command.DualHorizontalView:
                        SwitchToDualHorizontalView();
                        m_layout = (Command)commandTag;
                        break;

                    case Command.DualVerticalView:
                        SwitchToDualVerticalView();
                        m_layout = (Command)commandTag;
                        break;

                    // The projection applies to m_activeControl, which designControl_GotFocus
                    // updates, so it affects whichever control last took focus.
                    case Command.Perspective:
                        m_activeControl.ViewType = ViewTypes.Perspective;
                        break;
                    case Command.Front:
                        m_activeControl.ViewType = ViewTypes.FrontOrthographic;
                        break;
                    case Command.Top:
                        m_activeControl.ViewType = ViewTypes.TopOrthographic;
                        break;
                    case Command.Left:
                        m_activeControl.ViewType = ViewTypes.SideOrthographic;
                        break;
                }
            }
        }


        /// <summary>
        /// Sets the check mark only. Each manipulator entry is checked when m_manipulatorType
        /// equals its type, and Select when no manipulator is active.
        /// </summary>
        public void UpdateCommand(object commandTag, CommandState state)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.Translate:
                        state.Check = m_manipulatorType == typeof(TranslateManipulator);
                        break;
                    case Command.Rotate:
                        state.Check = m_manipulatorType == typeof(RotateManipulator);
                        break;
                    case Command.Scale:
                        state.Check = m_manipulatorType == typeof(ScaleManipulator);
                        break;
                    case Command.Select:
                        state.Check = m_manipulatorType == null;
                        break;
                    case Command.TranslatePivot:
                        state.Check = m_manipulatorType == typeof(TranslatePivotManipulator);
                        break;

                    case Command.Custom:
                        state.Check = m_manipulatorType == typeof(ICustomManipulator);
                        break;

                    // m_grid is null until RebuildGrid runs during Bind, so the grid entries read
                    // as unchecked before a document is bound.
                    case Command.SnapToGrid:
                        state.Check = m_grid != null && m_grid.Snap;
                        break;
                    case Command.SnapToVertex:
                        state.Check = m_snapVertex;
                        break;
                    case Command.RotateOnSnap:
                        state.Check = m_rotateOnSnap;
                        break;
                    case Command.DisplayGrid:
                        state.Check = m_grid != null && m_grid.Visibility;
                        break;
                    case Command.DisplayRenderStats:
                        state.Check = Util3D.RenderStats.Enabled;
                        break;

                    // The four layout entries share one case: each is checked when it equals the
                    // recorded m_layout.
                    case Command.SingleView:
                    case Command.QuadView:
                    case Command.DualHorizontalView:
                    case Command.DualVerticalView:
                        state.Check = (m_layout == (Command)commandTag);
                        break;
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Selection of the bound context. It is null while no document is bound, which makes the
        /// selection handlers return early.
        /// </summary>
        Multiselection<Path<DomObject>> m_selection;
        ICommandService m_commandService;
        PickModeService m_pickModeService;
        IControlHostService m_controlHostService;
        IDocumentService m_documentService;
        IStatusService m_statusService;
        CameraHistoryService m_cameraHistoryService;
        DesignControl[] m_designControls;

        /// <summary>
        /// Last layout command applied. It selects the check mark in UpdateCommand and the split
        /// fractions kept by quadCtrl_SplitterDragged.
        /// </summary>
        Command m_layout;

        /// <summary>
        /// Control that last took focus, or control 0 at start. Projection commands, picking, zoom,
        /// focus and grid projection all act on this control.
        /// </summary>
        DesignControl m_activeControl;

        QuadPanelControl m_quadControl;

        ControlSchemes m_controlScheme;

        System.Drawing.Image m_controlIcon;

        ToolStripComboBox m_snapFromModeComboBox;
        ToolStripComboBox m_referenceCoordinateSystemComboBox;

        #region IMoveableManipulatorContext Members

        /// <summary>
        /// Vertex snap flag read by manipulators. The SnapToVertex command and the settings string
        /// change it too.
        /// </summary>
        public bool SnapVertex
        {
            get
            {
                return m_snapVertex;
            }
            set
            {
                m_snapVertex = value;
            }
        }

        public bool RotateOnSnap
        {
            get
            {
                return m_rotateOnSnap;
            }
            set
            {
                m_rotateOnSnap = value;
            }
        }

        /// <summary>
        /// Has no setter. The snap-from combo box handler and the settings string change it.
        /// </summary>
        public SnapFromMode SnapFrom
        {
            get
            {
                return m_snapFromMode;
            }
        }

        /// <summary>
        /// True when manipulators should work along local axes. The reference coordinate combo box
        /// sets it, and the settings string records it.
        /// </summary>
        [DefaultValue(false)]
        public bool ManipulateLocalAxis
        {
            get
            {
                return m_manipulateLocalAxis;
            }
            set
            {
                m_manipulateLocalAxis = value;
            }
        }
        #endregion

        #region IRenderableView Members

        /// <summary>
        /// Gets the current active Pridaren.Dom.Rendering.DesignControl
        /// </summary>
        public DesignControl ActiveControl
        {
            get
            {
                return m_activeControl;
            }
        }

        /// <summary>
        /// Returns an enumeration of the DesignControls
        /// </summary>
        /// <returns>Enumeration of the DesignControls</returns>
        public IEnumerable<DesignControl> GetControls()
        {
            // Returns the list itself. Layout switches clear and refill it, so a caller keeping
            // the reference sees the current visible set.
            return m_visibleControls;
        }

        /// <summary>
        /// Returns an enumeraton of all the DesignControls
        /// </summary>
        /// <returns>Enumerable DesignControls</returns>
        public IEnumerable<DesignControl> GetAllControls()
        {
            // All four controls, including ones hidden by the current layout.
            return m_designControls;
        }

        /// <summary>
        /// Force the editor to refresh its controls. This eventually triggers
        /// the CanvasControl.OnPaint method.
        /// </summary>
        public void Refresh()
        {
            // A null exclusion repaints every visible control at once.
            RefreshDesignControls(null);
        }

        #endregion

        /// <summary>
        /// When the StandardFileCommands plugin is present, closing the view closes the whole game
        /// document through it. Otherwise the base editor handles the close.
        /// </summary>
        public override bool Close(Control control)
        {
            StandardFileCommands fileCommands = Plugins.GetPlugin<StandardFileCommands>();
            if (fileCommands != null)
                return fileCommands.Close(m_gameDocument);
            else
                return base.Close(control);
        }

        #region GameEditor overrides

        /// <summary>
        /// Binds to the first open context that is a game document and returns null when there is
        /// none.
        /// </summary>
        protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
            foreach (DomEditorContext ec in openContexts)
            {
                if (ec is IGameDocument)
                    return ec;
            }

            return null;
        }

        /// <summary>
        /// Camera copies are saved before the controls are cleared, because Camera.Init copies from
        /// each control's camera. The document handlers are detached before the document reference
        /// is dropped. The rest of the per-document state is reset so a later Bind starts empty.
        /// </summary>
        protected override void Unbind()
        {
            if (m_cameraHistoryService != null)
            {
                // One camera per design control, in array order, which Bind restores by the same
                // index.
                List<Camera> camList = new List<Camera>();
                foreach (DesignControl ctrl in m_designControls)
                {
                    Camera cam = new Camera();
                    cam.Init(ctrl.Camera);
                    camList.Add(cam);
                }
                m_cameraHistoryService.SaveCameras(m_gameDocument, camList);
            }

            // These handlers must come off while m_gameDocument is still set, since it is needed
            // to reach the recorder and the document.
            m_gameDocument.Recorder.CommandQueue.CommandDone -= UpdateScene;
            m_gameDocument.Recorder.CommandQueue.CommandUndone -= UpdateScene;
            m_gameDocument.Recorder.CommandCancelled -= UpdateScene;
            m_gameDocument.DirtyChanged -= gameDocument_PathNameChanged;

            m_gameDocument = null;
            m_selection = null;
            m_currentSelection = new Path<DomObject>[0];
            m_lastHits = null;

            // Passing nulls clears the manipulator on all four controls, not only the visible
            // ones.
            SetManipulatorNode(null, null);

            m_renderGraphMap.Clear();
            m_removedNodes.Clear();
            m_dropConverted = null;

            m_rootGameObjectFolder = null;
            m_currentGameObjectFolder = null;
            lastDragOverSceneNode = null;
            m_dataRef = null;
            m_scene.ClearSubGraph();
            
            foreach (DesignControl ctrl in m_designControls)
                ctrl.Clear();
        }

        /// <summary>
        /// Order matters here. The game object folder must be set before the collection is built,
        /// because inserts go to m_currentGameObjectFolder, and RebuildGrid needs the document's
        /// game.
        /// </summary>
        protected override void Bind()
        {
            m_gameDocument = this.Context as IGameDocument;
            m_gameDocument.DirtyChanged += gameDocument_PathNameChanged;

            // The scene uses the repository's constraint manager, which is emptied here before the
            // new document's scene is built.
            m_scene.ConstraintManager = Repository.ConstraintManager;
            m_scene.ConstraintManager.Clear();
            SetControlText();


            m_selection = this.Context.Selection;
            m_gameDocument.Recorder.CommandQueue.CommandDone += UpdateScene;
            m_gameDocument.Recorder.CommandQueue.CommandUndone += UpdateScene;
            m_gameDocument.Recorder.CommandCancelled += UpdateScene;

            SetGameObjectFolder();

            m_scene.Clear();
            BuildCollection(m_gameDocument.MasterCollection);
            RebuildGrid();

            // Saved cameras are restored by index. Cameras beyond the fourth are skipped, and
            // controls without a saved camera keep their current one.
            if (m_cameraHistoryService != null)
            {
                int i = 0;
                foreach (Camera cam in m_cameraHistoryService.LoadCameras(m_gameDocument))
                {
                    if (i < m_designControls.Length)
                    {
                        m_designControls[i++].Camera.Init(cam);
                    }
                }
            }

            this.InvalidateDesignControls();
        }

        /// <summary>
        /// Runs after every selection change, and also after manipulator registration, picks and
        /// drops. It removes stale highlights and the old manipulator, highlights the new
        /// selection, attaches the current manipulator type and stores a snapshot for the next
        /// comparison.
        /// </summary>
        protected override void OnContextSelectionChanged()
        {
            // No document is bound, so there are no scene nodes to update.
            if (m_selection == null)
                return;

            // Remove highlighting from recently removed nodes (from the selection)
            foreach (Path<DomObject> path in m_currentSelection)
            {
                // Paths in the previous snapshot but missing from the new selection lose their
                // highlight.
                if (!m_selection.Contains(path))
                {
                    SceneNode n = FindNode(path);
                    if (n != null)
                    {
                        n.StateStack.Remove(m_highlightInfo);
                        if (m_displayCaptionsSelected)
                        {
                            RenderNameable rn = path.Last.CreateInterface<RenderNameable>();
                            // With captions limited to selected objects, a deselected object's
                            // caption is forced off again.
                            if (rn != null)
                                rn.ForcedOff = true;      // don't highlight these
                        }
                    }
                }
            }
            // Remove manipulator node
            if (m_manipulatedNode != null)
            {
                // Editor manipulators are unbound before removal, so none stays bound to this view
                // after it leaves the node.
                foreach (IEditorManipulator em in m_manipulatedNode.DomObject.CreateInterfaces<IEditorManipulator>())
                {
                    em.Bind(null);
                }
                // Removes manipulator render objects from the node; SetManipulatorNode then clears
                // the manipulator on all controls.
                m_manipulatedNode.RemoveRenderObject(typeof(IManipulator), true);
                SetManipulatorNode(null, null);
            }
            

            // Highlight selected nodes
            foreach (Path<DomObject> path in m_selection)
            {
                SceneNode n = FindNode(path);
                if (n != null)
                {
                    // The Contains check keeps the highlight state from being pushed twice on a
                    // node that stayed selected.
                    if (!n.StateStack.Contains(m_highlightInfo))
                        n.StateStack.Push(m_highlightInfo);
                    if (m_displayCaptionsSelected)
                    {
                        RenderNameable rn = path.Last.CreateInterface<RenderNameable>();
                        if (rn != null)
                            rn.ForcedOn = true;
                    }
                }
            }
            // Update manipulator node
            if (m_manipulatorType != null)
            {
                // Attach selection manipulator (if possible) to last object
                // that can be manipulated.
                IList<DomObject> rootObjects = DomObject.GetRootDomObjects(m_selection);
                // The manipulator goes on the last of the selection's root objects. With several
                // objects selected, only that one carries it.
                if (rootObjects.Count > 0)
                {
                    DomObject obj = rootObjects[rootObjects.Count - 1];
                    SceneNode n = FindNode(obj);
                    if (n != null)
                    {
                        // CreateInterface returns null when the object cannot provide the
                        // requested manipulator type, and the selection then shows no manipulator.
                        IManipulator manip = DomInterfaceRegistry.CreateInterface(n.DomObject, m_manipulatorType) as IManipulator;
                        if (manip != null)
                        {
                            n.RenderObjects.Add(manip);
                            IEditorManipulator em = manip as IEditorManipulator;
                            if (em != null)
                            {
                                em.Bind(this);
                            }
                            SetManipulatorNode(manip, n);
                        }
                    }
                }
            }

            InvalidateDesignControls();

            // This snapshot is what the next call compares against to find deselected paths.
            m_currentSelection = m_selection.GetSnapshot();

            // While ghosts exist, RemoveGhost must remove them from the folder they were added to,
            // so the current folder is left unchanged until the drop ends. Otherwise the folder of
            // the last selected object becomes the insertion folder, falling back to the root
            // folder.
            if (m_ghosts.Count == 0)    // Not in the middle of a drop
            {
                m_currentGameObjectFolder = m_rootGameObjectFolder;
                if (m_selection.LastSelected != null)
                {
                    DomObject obj = m_selection.LastSelected.Last;
                    IGameObjectFolder folder = GetGameObjectFolder(obj);
                    if (folder != null)
                    {
                        m_currentGameObjectFolder = folder;
                    }
                }
            }
        }

        #endregion

        #region EditorCommandManager Members
        /// <summary>
        /// Gets a list of object paths corresponding to the logical selection</summary>
        public override ICollection<Path<DomObject>> LogicalSelection
        {
            // Keeps only selected paths whose last object CanBeSelected accepts, meaning render
            // objects that are not folders. The result is empty without a context.
            get
            {
                ICollection<Path<DomObject>> logicalSelection = new List<Path<DomObject>>();

                if (Context == null)
                    return logicalSelection;

                foreach (Path<DomObject> path in Context.Selection)
                {
                    if (CanBeSelected(path.Last))
                    {
                        logicalSelection.Add(path);
                    }
                }

                return logicalSelection;
            }
        }

        /// <summary>
        /// Gets a list of object paths corresponding to all the objects.
        /// In other words, it returns each object's path from the root.</summary>
        public override ICollection<Path<DomObject>> AllObjects
        {
            // Walks the master collection and then every dependent collection from its root
            // object. Each walk collects selectable paths and descends only through game objects
            // and game object folders.
            get
            {
                List<Path<DomObject>> listPath = new List<Path<DomObject>>();
                if (Context == null)
                    return listPath;
                DomObject root = Context.MasterCollection.RootDomObject;

                AddSelectablePaths(new Path<DomObject>(root.GetPath()), listPath);

                IEnumerable<DomCollection> collections = Context.DependentCollections;

                foreach (DomCollection collection in collections)
                {
                    root = collection.RootDomObject;
                    AddSelectablePaths(new Path<DomObject>(root.GetPath()), listPath);
                }

                return listPath;
            }
        }

        /// <summary>
        /// Gets whether there are no objects to view or edit in this context</summary>
        public override bool IsEmpty
        {
            // True without a context. Otherwise it checks the master collection first and then
            // each dependent collection, returning false at the first selectable object found.
            get
            {
                if (Context == null)
                    return true;
                else
                {
                    DomObject root = Context.MasterCollection.RootDomObject;
                    if (AtLeastOneSelectable(root)) 
                        return false;

                    foreach (DomCollection collection in Context.DependentCollections)
                    {
                        root = collection.RootDomObject;
                        if (AtLeastOneSelectable(root))
                            return false;
                    }
                }
                return true;
            }
        }

        #endregion

        /// <summary>
        /// When one of this editor's design controls is activated, its game document becomes the
        /// active document before base activation runs.
        /// </summary>
        public override void Activate(Control control)
        {
            if (control is DesignControl)
            {
                foreach (DesignControl ctrl in m_designControls)
                {
                    if (ctrl == control)
                    {
                        if (m_documentService != null && m_gameDocument != null)
                            m_documentService.ActiveDocument = m_gameDocument;
                        break;
                    }
                }
            }

            base.Activate(control);
        }

        /// <summary>
        /// Gets and sets whether to display the object name captions for selected objects only</summary>
        [DefaultValue(false)]
        public bool DisplayCaptionsSelected
        {
            get { return m_displayCaptionsSelected; }
            // Captions are forced on for selected objects and off for the rest when enabled. Both
            // forcing flags are cleared when disabled. The scan covers every path from AllObjects,
            // then repaints the visible controls.
            set
            {
                m_displayCaptionsSelected = value;
                foreach (Path<DomObject> path in AllObjects)
                {
                    RenderNameable rn = path.Last.CreateInterface<RenderNameable>();
                    if (rn != null)
                    {
                        if (m_displayCaptionsSelected)
                        {
                            if (m_selection.Contains(path))
                                rn.ForcedOn = true;
                            else
                                rn.ForcedOff = true;
                        }
                        else
                        {
                            rn.ForcedOn = false;
                            rn.ForcedOff = false;
                        }
                    }
                }
                RefreshDesignControls(null);
            }
        }


        #region DomEditor overrides


        protected override bool CanInsert(DomObject domObject)
        {
            // Can only insert root objects that are IGameObjects
            return domObject.Parent == null && domObject.CanCreateInterface<IGameObject>();
        }

        /// <summary>
        /// Inserted objects join m_currentGameObjectFolder, the folder of the last selected object
        /// or the root folder. The object is returned unchanged.
        /// </summary>
        protected override DomObject Insert(DomObject domObject)
        {
            m_currentGameObjectFolder.GameObjects.Add(domObject.CreateInterface<IGameObject>());
            return domObject;
        }

        /// <summary>
        /// Attribute and value changes need no scene rebuild, only a repaint of the visible
        /// controls.
        /// </summary>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            InvalidateDesignControls();
        }

        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            InvalidateDesignControls();
        }

        /// <summary>
        /// Builds scene nodes for a child inserted under a game object folder. One child node is
        /// added under each scene node of its parent, since a DOM object can appear under several
        /// scene parents.
        /// </summary>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            // The flag is set while this method and BuildCollection build nodes. Inserts raised
            // during building are ignored, so the same child is not inserted twice.
            if (!m_buildingRenderGraph)
            {
                if (IsUnderGameObjectFolder(e.NewChild))
                {
                    try
                    {
                        m_buildingRenderGraph = true;
                        List<SceneNode> parents = GetParents(e.NewChild);
                        foreach (SceneNode parent in parents)
                        {
                            InsertObject(e.NewChild, parent);
                        }
                    }
                    finally
                    {
                        m_buildingRenderGraph = false;
                    }
                    InvalidateDesignControls();
                }
            }
        }

        /// <summary>
        /// A master collection insertion builds its scene, rebuilds the grid and zooms to fit the
        /// world. Any other collection is an asset being loaded, and it starts a cancellable
        /// progress bar sized from its file.
        /// </summary>
        protected override void OnCollectionInserted(object sender, CollectionEventArgs e)
        {
            if (m_gameDocument != null && m_gameDocument.MasterCollection == e.NewCollection)
            {
                BuildCollection(e.NewCollection);
                RebuildGrid();
                ZoomOnWorld();
            }
            else
            {
                string filePath = e.NewCollection.Uri.LocalPath;
                if (File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    // File size is divided by 3000 to get the progress step count. For example,
                    // 30,000 bytes gives 10 steps, and a file under 3000 bytes gives 0, which
                    // shows no progress bar.
                    int fileSize = (int)(fileInfo.Length / (1500 * 2));
                    if (fileSize > 0)
                    {
                        // Clears any earlier cancel before loading. The ProgressCancelled handler
                        // sets the flag, and InsertObjectCancelable stops building once it is set.
                        m_cancelLoad = false;
                        m_statusService.BeginProgress(string.Format(Localization.LoadingAsset,
                            Path.GetFileNameWithoutExtension(filePath)), fileSize, true);
                        // The asset is read and drawn on this thread: its progress ends once the
                        // window is idle again.
                        Application.Idle += EndLoadProgress;
                    }
                }
            }
        }

        /// <summary>
        /// Cancelling the progress bar sets the flag that InsertObjectCancelable checks on each
        /// object it visits.
        /// </summary>
        void m_statusService_ProgressCancelled(object sender, EventArgs e)
        {
            m_cancelLoad = true;
        }

        /// <summary>
        /// Unsubscribes first, so the progress ends on the first idle after the load and not on
        /// later idles.
        /// </summary>
        void EndLoadProgress(object sender, EventArgs e)
        {
            Application.Idle -= EndLoadProgress;
            m_statusService.EndProgress();
        }

        /// <summary>
        /// Uses the scene parents captured by Repository_ChildRemoving, since the removed child can
        /// no longer reach its parents through the DOM. Removals not under a game object folder
        /// have no entry and are ignored.
        /// </summary>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            DomObject oldChild = e.OldChild;
            List<SceneNode> list;
            if (m_removedNodes.TryGetValue(oldChild, out list))
            {
                foreach (SceneNode parent in list)
                {
                    RemoveObject(oldChild, parent);
                }
                m_removedNodes.Remove(oldChild);
            }
        }

        /// <summary>
        /// The removed collection's nodes and resources are released. When it sat at index 0 the
        /// grid node is removed from the scene as well.
        /// </summary>
        protected override void OnCollectionRemoved(object sender, CollectionEventArgs e)
        {
            ClearCollection(e.NewCollection);

            if (e.Index == 0)
            {
                SceneNode gridNode = FindNode(m_grid.InternalObject);
                if (gridNode != null)
                {
                    m_scene.Children.Remove(gridNode);
                    gridNode.Clear();
                }
            }
        }
        
        /// <summary>
        /// A reloaded master collection is rebuilt from scratch, along with its folder and grid.
        /// For another collection, the scene nodes that hold its content are collected before
        /// clearing it, since clearing detaches that content, and those nodes then get their
        /// missing children inserted again.
        /// </summary>
        protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            if (m_gameDocument != null)
            {
                if (m_gameDocument.MasterCollection == e.NewCollection)
                {
                    ClearCollection(e.OldCollection);
                    BuildCollection(e.NewCollection);
                    SetGameObjectFolder();
                    RebuildGrid();
                }
                else
                {
                    List<SceneNode> nodeList = new List<SceneNode>();
                    GetAllNodesReferencingCollection(m_scene, nodeList, e.NewCollection);
                    
                    ClearCollection(e.OldCollection);
                    
                    foreach (SceneNode node in nodeList)
                    {
                        RebuildNodeChildren(node);
                    }
                }
            }
        }

        #endregion

        #region IManipulatorContext Members

        /// <summary>
        /// Manipulators are stripped from the current selection's nodes before the type changes.
        /// OnContextSelectionChanged then attaches one of the new type to the last selected root
        /// object.
        /// </summary>
        public void RegisterManipulator(Type manipulatorType)
        {
            foreach (Path<DomObject> path in m_currentSelection)
            {
                SceneNode n = FindNode(path);
                if (n != null)
                {
                    n.RemoveRenderObject(typeof(IManipulator), true);
                }
            }
            m_manipulatorType = manipulatorType;
            OnContextSelectionChanged();
        }

        /// <summary>
        /// Gets the type of active manipulator, or null if none is active</summary>
        public Type ActiveManipulator
        {
            get { return m_manipulatorType; }
        }

        /// <summary>
        /// Clears the manipulator type and strips manipulators from the selected nodes.
        /// OnContextSelectionChanged then attaches none, because the type is null.
        /// </summary>
        public void UnregisterManipulator()
        {
            m_manipulatorType = null;
            foreach (Path<DomObject> path in m_currentSelection)
            {
                SceneNode n = FindNode(path);
                if (n != null)
                {
                    n.RemoveRenderObject(typeof(IManipulator), true);
                }
            }
            OnContextSelectionChanged();
        }

        #endregion

        /// <summary>
        /// Specifies which axis is the up axis in the whole application (eg Z is up
        /// in 3dsMax or Y in Maya).  This affects cameras, manipulators, grids, etc.</summary>
        [DefaultValue(AxisSystemType.YIsUp)]
        public AxisSystemType AxisSystem
        {
            get { return m_axisSystemType; }
            set
            {
                m_axisSystemType = value;
                // YIsUp uses a default-constructed matrix. ZIsUp uses a fixed matrix that swaps
                // the Y and Z axes with one sign flipped. The result goes to all four cameras and
                // to the grid.
                Matrix4F transform = new Matrix4F();
                if (m_axisSystemType == AxisSystemType.ZIsUp)
                {
                    transform = new Matrix4F(
                        1, 0, 0, 0,
                        0, 0, -1, 0,
                        0, 1, 0, 0,
                        0, 0, 0, 1);
                }
                foreach (DesignControl dc in m_designControls)
                {
                    dc.Camera.AxisSystem = transform;
                }
                m_grid.AxisSystem = transform;
            }
        }

        /// <summary>
        /// Gets or sets the background color of the control.</summary>
        [DefaultValue(typeof(Color), "LightGray")]
        public Color BackColor
        {
            get { return m_backColor; }
            set
            {
                m_backColor = value;
                foreach (DesignControl dc in m_designControls)
                {
                    dc.BackColor = value;
                }
            }
        }

        /// <summary>
        /// Gets and sets whether or not the editor should display tooltip information about objects</summary>
        [DefaultValue(false)]
        public bool ToolTips
        {
            get { return m_toolTipsEnabled; }
            set { m_toolTipsEnabled = value; }
        }

        /// <summary>
        /// Gets and sets whether or not the grid is displayed</summary>
        [DefaultValue(false)]
        public bool DisplayGrid
        {
            // Grid visibility lives on the grid object, which exists only after RebuildGrid.
            // Setting it repaints the visible controls at once.
            get { return m_grid.Visibility; }
            set
            {
                m_grid.Visibility = value;
                this.RefreshDesignControls(null);
            }

        }

        /// <summary>
        /// Gets or sets the far clipping plane Z-coordinate for the cameras.
        /// The near clipping plane is always a set constant (for the time being).</summary>
        [DefaultValue(2048.0f)]
        public float CameraFarZ
        {
            // Reads the far plane from the active control but writes it to all four cameras.
            get { return this.m_activeControl.Camera.FarZ; }
            set
            {
                for (int i = 0; i < m_designControls.Length; i++)
                {
                    m_designControls[i].Camera.FarZ = value;
                }
            }
        }

        [DefaultValue(false)]
        public bool LockOrthographic
        {
            // Stored on CameraController and not in this instance, so it applies to every camera
            // controller that reads it.
            get { return CameraController.LockOrthographic; }
            set { CameraController.LockOrthographic = value; }
        }

        [DefaultValue(true)]
        public bool DisplayRenderStats
        {
            // Render statistics are a shared flag in Util3D and not per control. Toggling it
            // repaints the visible controls.
            get { return Util3D.RenderStats.Enabled; }
            set
            {
                Util3D.RenderStats.Enabled = value;
                RefreshDesignControls(null);
            }
        }

        /// <summary>
        /// Gets and sets control scheme for the control</summary>
        [DefaultValue(ControlSchemes.Maya)]
        public virtual ControlSchemes ControlScheme
        {
            get { return m_controlScheme; }
            set
            {
                // Assigns a new scheme object to the static DesignControl.ControlScheme, so every
                // design control uses the chosen scheme. GetSelectMode reads
                // CanvasControl3D.ControlScheme when mapping modifier keys.
                ControlSchemes schemeType = value;
                switch (schemeType)
                {
                    case ControlSchemes.Maya:
                        DesignControl.ControlScheme = new MayaControlScheme();
                        break;
                    case ControlSchemes.MayaLaptop:
                        DesignControl.ControlScheme = new MayaLaptopControlScheme();
                        break;
                    case ControlSchemes.Max:
                        DesignControl.ControlScheme = new MaxControlScheme();
                        break;
                }
                m_controlScheme = value;
            }
        }

        /// <summary>
        /// Gets and sets whether manipulators should snap when dragging and the angle to snap at
        /// The value set is in degrees, but is converted to radians internally</summary>
        [DefaultValue(0.087266463f)]
        public float SnapAngle
        {
            // Exposed in degrees and stored in radians on RotateManipulator.SnapAngle. For
            // example, setting 15 stores about 0.2618 radians, and the getter converts it back to
            // 15.
            get
            {
                return (float)(RotateManipulator.SnapAngle * 180.0 / Math.PI);
            }
            set
            {
                RotateManipulator.SnapAngle = (float)(value * Math.PI / 180.0);
            }
        }

        /// <summary>
        /// Gets or sets the serialized state of the editor. Doubles as a PropertyEditor property</summary>
        public string DesignViewSettings
        {
            // Builds an XML document with a DesignViewSettings root. It holds one DesignControl
            // child per control, named from s_panelIds, plus attributes for snapping, snap-from
            // mode and the reference coordinate system.
            get
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                document.AppendChild(document.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.WebName, "yes"));

                // DesignView settings
                System.Xml.XmlElement editorElem = document.CreateElement("DesignViewSettings");
                document.AppendChild(editorElem);

                // Design control settings
                for (int i = 0; i < m_designControls.Length; i++)
                {
                    // Each control writes its own state into its element, and the setter hands the
                    // element back to LoadState under the same name.
                    System.Xml.XmlElement elem = document.CreateElement("DesignControl");
                    editorElem.AppendChild(elem);
                    elem.SetAttribute("Name", s_panelIds[i]);
                    m_designControls[i].SaveState(elem, document);
                }

                editorElem.SetAttribute("SnapToGrid", m_grid.Snap.ToString());
                editorElem.SetAttribute("SnapToVertex", m_snapVertex.ToString());
                editorElem.SetAttribute("RotateOnSnap", m_rotateOnSnap.ToString());
                // Snap-from mode is written as its integer value. The setter also accepts a mode
                // name.
                editorElem.SetAttribute("SnapFrom", ((int)m_snapFromMode).ToString());
                // The coordinate system is stored as the localized display text. The setter
                // restores it only when that text matches one of the two current localized
                // strings.
                editorElem.SetAttribute("ReferenceCoordinateSystem",
                    m_manipulateLocalAxis ? Localization.LocalCoordinateSystem : Localization.WorldCoordinateSystem);

                return document.InnerXml;
            }

            set // designViewSettings
            {
                // Restores the state written by the getter. A missing attribute reads as an empty
                // string and leaves its setting unchanged. A present but non-boolean snap value
                // makes bool.Parse throw.
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities while
                // loading the string.
                document.XmlResolver = null;
                document.LoadXml(value);

                System.Xml.XmlElement docElem = document.DocumentElement;
                // A document whose root is not DesignViewSettings is ignored as a whole.
                if (docElem == null || docElem.Name != "DesignViewSettings")
                    return;

                // Elements whose Name matches no panel id are skipped, and each matching one loads
                // into the control at that index.
                foreach (System.Xml.XmlElement elem in docElem.GetElementsByTagName("DesignControl"))
                {
                    string name = elem.GetAttribute("Name");
                    for (int i = 0; i < m_designControls.Length; i++)
                    {
                        if (name == s_panelIds[i])
                        {
                            m_designControls[i].LoadState(elem, document);
                        }
                    }
                }

                {
                    string snapValue = docElem.GetAttribute("SnapToGrid");
                    if (snapValue != string.Empty)
                        m_grid.Snap = bool.Parse(snapValue);
                }
                {
                    string snapValue = docElem.GetAttribute("SnapToVertex");
                    if (snapValue != string.Empty)
                        m_snapVertex = bool.Parse(snapValue);
                }
                {
                    string rotateValue = docElem.GetAttribute("RotateOnSnap");
                    if (rotateValue != string.Empty)
                        m_rotateOnSnap = bool.Parse(rotateValue);
                }
                {
                    // The value may be an integer, as the getter writes it, or a mode name
                    // resolved through TransformUtils.GetSnapFromMode.
                    string snapValue = docElem.GetAttribute("SnapFrom");
                    if (snapValue != string.Empty)
                    {
                        int temp;
                        if (int.TryParse(snapValue, out temp))
                            m_snapFromMode = (SnapFromMode)temp;
                        else
                            m_snapFromMode = TransformUtils.GetSnapFromMode(snapValue);

                        // Setting SelectedItem changes the combo selection and raises its change
                        // handler, which derives m_snapFromMode again from the item text.
                        m_snapFromModeComboBox.SelectedItem = TransformUtils.SnapFromModes[(int)m_snapFromMode];
                    }
                }
                {
                    // Any text other than the two localized names leaves both the field and the
                    // combo box unchanged.
                    string menuValue = docElem.GetAttribute("ReferenceCoordinateSystem");
                    if (menuValue == Localization.WorldCoordinateSystem || menuValue == Localization.LocalCoordinateSystem)
                    {
                        if (menuValue == Localization.WorldCoordinateSystem)
                            m_manipulateLocalAxis = false;
                        else
                            m_manipulateLocalAxis = true;

                        m_referenceCoordinateSystemComboBox.SelectedItem = menuValue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns basic information for the object currently under the pointer
        /// </summary>
        /// <param name="target">Object that is currently under the pointer</param>
        /// <returns>Tooltip string</returns>
        public virtual string GetToolTipText(DomObject target)
        {
            // Tooltip text is the object's Id. Derived editors can override this to show more.
            return target.Id;
        }

        /// <summary>
        /// Gets or sets the duration in milliseconds that a tooltip will appear</summary>
        public int ToolTipDuration
        {
            get { return m_toolTipDuration; }
            set { m_toolTipDuration = value; }
        }

        /// <summary>
        /// Sets the title text for the document. Automatically called on dirtiness and pathname
        /// changes.</summary>
        public void SetControlText()
        {
            // The title is the document path, with an asterisk when dirty; "level.xml" with
            // unsaved changes reads "level.xml*". The same text goes to the quad panel and all
            // four controls, since any of them may be the hosted one.
            if (m_gameDocument != null)
            {
                string s = m_gameDocument.PathName;
                if (m_gameDocument.Dirty)
                    s += "*";

                m_quadControl.Text = s;

                foreach (Control ctrl in m_designControls)
                {
                    ctrl.Text = s;
                }
            }
        }

        /// <summary>
        /// Hit list kept by CycleOverlappingObjects between clicks. Mouse moves and child removals
        /// reset it to null.
        /// </summary>
        public IList<HitRecord> LastHits
        {
            get { return m_lastHits; }
        }

        /// <summary>
        /// Lazily yields the DOM object of each scene node in hit path order, which may include
        /// nulls, for the pick mode service to filter.
        /// </summary>
        IEnumerable SceneNodesToDomObjects(SceneNode[] hitPath)
        {
            foreach (SceneNode n in hitPath)
            {
                DomObject domObject = n.DomObject;
                yield return domObject;
            }
        }

        /// <summary>
        /// Filteres the pick path for picking mode
        /// </summary>
        /// <param name="hitPath">HitPath to filter</param>
        /// <returns>Filtered DomObject</returns>
        DomObject FilterHitPath(SceneNode[] hitPath)
        {
            // The pick mode service chooses which object in the path counts as picked; a null
            // result means nothing in the path is pickable.
            return (DomObject)m_pickModeService.FilterPath(SceneNodesToDomObjects(hitPath));
        }


        /// <summary>
        /// Called when a child is going to be removed</summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        void Repository_ChildRemoving(object sender, ChildEventArgs e)
        {
            // Only children under a game object folder have scene nodes, so only their parents are
            // recorded. Stored hits are dropped because they may reference the removed object.
            if(IsUnderGameObjectFolder(e.Parent))
                m_removedNodes.Add(e.OldChild, GetParents(e.OldChild));
            m_lastHits = null;
        }
        /// <summary>
        /// Update the data on the scene
        /// Called when Recorder.CommandQueue.CommandDone, Recorder.CommandCancelled, CommandUndone</summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        void UpdateScene(object sender, EventArgs e)
        {
            // Called after a command is done, undone or cancelled. Leftover removal records are
            // discarded, and the visible controls are repainted.
            m_removedNodes.Clear();
            InvalidateDesignControls();
        }

        /// <summary>
        /// Single-select clicks at the same spot cycle through overlapping objects. The first click
        /// stores the hits. Each later click, until the mouse moves, rotates the stored list so the
        /// next distinct filtered object comes first. Multi-select clears the stored hits and uses
        /// the new ones as they are.
        /// </summary>
        HitRecord[] CycleOverlappingObjects(PickEventArgs e)
        {
            if (!e.MultiSelect)
            {
                if (m_lastHits != null)
                {
                    // obj1 is the first hit that filters to an object. obj2 is the first later hit
                    // that filters to a different one, or null when no such hit exists.
                    DomObject obj1 = null, obj2 = null;
                    int i = 0;
                    for (; i < m_lastHits.Length; i++)
                    {
                        obj1 = FilterHitPath(m_lastHits[i].GraphPath);
                        if (obj1 != null)
                            break;
                    }
                    // Moves past obj1's hit so the second scan starts at the following entry.
                    i++;
                    for (; i < m_lastHits.Length; i++)
                    {
                        obj2 = FilterHitPath(m_lastHits[i].GraphPath);
                        if (obj2 != obj1)
                            break;
                        obj2 = null;
                    }
                    // Rotation by offset. With filtered hits [A, A, B, C], obj2 is B at index 2,
                    // and the new list is [B, C, A, A]. When every hit filters to the same object,
                    // or to none, the list stays as it is.
                    if (obj2 != null)
                    {
                        HitRecord[] newHits = new HitRecord[m_lastHits.Length];

                        int offset = i;
                        for (i = 0; i < offset; i++)
                        {
                            newHits[m_lastHits.Length - offset + i] = m_lastHits[i];
                        }
                        for (i = offset; i < m_lastHits.Length; i++)
                        {
                            newHits[i - offset] = m_lastHits[i];
                        }
                        m_lastHits = newHits;
                    }
                    return m_lastHits;
                }
                else
                {
                    // First click at a position: the hits are copied and kept, so the next click
                    // can rotate them.
                    m_lastHits = new HitRecord[e.HitArray.Length];
                    e.HitArray.CopyTo(m_lastHits, 0);
                    return m_lastHits;
                }
            }
            else
                m_lastHits = null;

            // Multi-select uses the raw hits of this pick.
            return e.HitArray;
        }

        /// <summary>
        /// Select Object when the mouseup/mousedown event is detected
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        void designControl_Picked(object sender, PickEventArgs e)
        {
            // Turns a pick into selection changes inside one BeginUpdate and EndUpdate pair.
            // Single select extends the selection with only the first distinct filtered object,
            // multi-select with all of them. The camera then focuses on the first hit's world
            // point in single select.
            if (m_selection == null)
                return;
            try
            {
                // Modifier keys choose replace, add, remove or toggle through the control scheme;
                // see GetSelectMode.
                SelectMode selectMethod = GetSelectMode(Control.ModifierKeys);
                m_selection.BeginUpdate(selectMethod);
                HitRecord[] hits = CycleOverlappingObjects(e);
                // Prevents several hits on the same object from extending the selection with it
                // more than once.
                Set<DomObject> picked = new Set<DomObject>();

                // Filter path depending on the picking type set by PickModeService
                foreach (HitRecord h in hits)
                {
                    DomObject obj = FilterHitPath(h.GraphPath);

                    if(obj != null && !picked.Contains(obj))
                    {
                        picked.Add(obj);

                        // The selection path starts at the master collection root and continues
                        // with the non-null DOM objects taken from the end of GraphPath backward,
                        // stopping at the filtered object. For example, a graph path [mesh,
                        // object, folder] filtered to object gives [root, folder, object].
                        var list = new System.Collections.Generic.List<DomObject>();
                            list.Add(m_gameDocument.MasterCollection.RootDomObject);
                        for (int i = h.GraphPath.Length - 1; i >= 0; i--)
                        {
                            DomObject relevantPickObj = h.GraphPath[i].DomObject;
                            if (relevantPickObj != null)
                                list.Add(relevantPickObj);
                            if (relevantPickObj == obj)
                                break;
                        }
                        m_selection.Extend(new Path<DomObject>(list), selectMethod);

                        // Single select stops after the first distinct object, which after cycling
                        // is the object now at the front of the hit list.
                        if (!e.MultiSelect)
                            break;
                    }
                }

                // Focus uses the pick's own first hit and not the rotated list.
                if (e.HitArray.Length >= 1 && !e.MultiSelect)
                {
                    HitRecord h = e.HitArray[0];
                    if (h.HasWorldIntersection)
                        FocusOnHitPoint(h.WorldIntersection);
                }
            }
            finally
            {
                // EndUpdate runs even if a step above throws, so the selection is never left
                // inside an update.
                m_selection.EndUpdate();
            }

            // Applies the highlight and manipulator changes for the new selection.
            OnContextSelectionChanged();
        }
        
        /// <summary>
        /// Retriueve the SelectMode base on the modifierKeys
        /// This allows the control to have a variety of control schemes,
        /// and selection modes retrieval from the scheme
        /// </summary>
        /// <param name="modifiers">KeyEvent modifier</param>
        /// <returns>SelectMethod</returns>
        static SelectMode GetSelectMode(Keys modifiers)
        {
            // Order sets priority: toggle, then add, then remove, else replace. If toggle is
            // Control and add is Shift, holding both gives Toggle. A key of None is skipped,
            // because masking with None would match any modifiers.
            ControlScheme cs = CanvasControl3D.ControlScheme;
            Keys toggleSelection = (Keys)cs.ToggleSelection;
            Keys addSelection = (Keys)cs.AddSelection;
            Keys removeSelection = (Keys)cs.RemoveSelection;

            if ((toggleSelection != Keys.None) && (modifiers & toggleSelection) == toggleSelection)
                return SelectMode.Toggle;
            else if ((addSelection != Keys.None) && (modifiers & addSelection) == addSelection)
                return SelectMode.Add;
            else if ((removeSelection != Keys.None) && (modifiers & removeSelection) == removeSelection)
                return SelectMode.Remove;
            else
                return SelectMode.Replace;
        }

        /// <summary>
        /// Modify the PickAction TypeFilter just before intersection
        /// so if contraints are allowed, because intersection
        /// will try to find a constraint uri child of selected object as well.
        /// For example a CP on a linear primitive
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>

        void designControl_Picking(object sender, EventArgs e)
        {
            // When control points are pickable, the active control's pick filter is narrowed to
            // them just before intersection.
            if(m_pickModeService.PickTypes.Contains(typeof(Pridaren.Games.Editors.Linears.IControlPoint)))
                m_activeControl.PickAction.TypeFilter = typeof(Pridaren.Games.Editors.Linears.IControlPoint);
                
        }
        

        void designControl_GotFocus(object sender, EventArgs e)
        {
            // Focus decides which control projection commands, picking and zoom act on.
            m_activeControl = sender as DesignControl;
        }

        /// <summary>
        /// Handles the event when the logical hierarchy is changed
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        private void HierarchyChanged(object sender, DomLogicalHierarchyEventArgs e)
        {
            // Rebuilds the changed parent's scene subtree under each of its scene parents by
            // removing and inserting it again.
            DomObject parent = e.Parent;
            foreach (SceneNode node in GetParents(parent))
            {
                RemoveObject(parent, node);
                InsertObject(parent, node);
            }
        }


        void designControl_MouseUp(object sender, MouseEventArgs e)
        {
            // A right click that is not camera control opens the context menu for the object under
            // the cursor. A camera-button click that did not drag, in a perspective view,
            // refocuses the camera on the point hit under the cursor.
            bool cameraControl = CanvasControl3D.ControlScheme.IsControllingCamera(Control.ModifierKeys, e);
            DesignControl dc = sender as DesignControl;
            if (!cameraControl && e.Button == MouseButtons.Right)
            {
                Point clientPoint = new Point(e.X, e.Y);
                // The active control's render state is pushed on the scene for the intersection
                // test and popped right after, so picking sees the same state as drawing. The type
                // filter is cleared so any object can be hit.
                DomObject hitObject = null;
                // look up the DOM objects to populate popup menu
                m_scene.StateStack.Push(m_activeControl.RenderState);
                m_activeControl.PickAction.TypeFilter = null;
                Vec3F hitPt = new Vec3F();
                Camera cam = m_activeControl.Camera;
                if (m_activeControl.PickAction.Intersect(cam, e.X, e.Y, m_scene, ref hitPt))
                {
                    HitRecord[] hits = m_activeControl.PickAction.GetHits(true);
                    if (hits.Length > 0)
                    {
                        foreach (var hit in hits)
                        {
                            hitObject = FilterHitPath(hit.GraphPath);
                            if(hitObject != null)
                                break;
                        }
                    }
                }
                m_scene.StateStack.Pop();
                // The projection commands come first, then the commands for the hit object. That
                // object is null when nothing pickable was hit.
                List<object> commands = new List<object>();
                commands.AddRange(m_contextMenuCommands);
                commands.AddRange(this.GetPopupCommandTags(hitObject));
                Point screenPoint = dc.PointToScreen(clientPoint);
                m_commandService.RunContextMenu(commands, screenPoint);
            }
            else if (cameraControl &&
                     !dc.DragOverThreshold &&
                     dc.Camera.ViewType == Pridaren.Graphics.ViewTypes.Perspective)
            {   // if clicking with camera button, focus on world intersection point
                // Same push, intersect and pop pattern as the context menu branch, but only the
                // world hit point is used, to move the focus.
                m_scene.StateStack.Push(m_activeControl.RenderState);
                m_activeControl.PickAction.TypeFilter = null;
                Vec3F hitPt = new Vec3F();
                Camera cam = m_activeControl.Camera;
                if (m_activeControl.PickAction.Intersect(cam, e.X, e.Y, m_scene, ref hitPt))
                {
                    FocusOnHitPoint(hitPt);
                }
                m_scene.StateStack.Pop();
            }
        }

        private void TurnOffToolTip()
        {
            // The hide timer calls this on a thread-pool thread, so the call is passed to the
            // control's UI thread before touching the tooltip.
            if (m_activeControl.InvokeRequired)
            {
                m_activeControl.BeginInvoke(new TurnOffToolTipDelegate(TurnOffToolTip));
                return;
            }
            m_toolTip.SetToolTip(m_activeControl, "");
            m_toolTip.Hide(m_activeControl);
        }

        delegate void TurnOffToolTipDelegate();


        void designControl_MouseHover(object sender, EventArgs e)
        {
            // Hover events carry no position, so the last MouseMove arguments are used. Without a
            // prior move there is nothing to test.
            if (!m_toolTipsEnabled || m_lastMouseMove == null)
                return;
            DesignControl dc = sender as DesignControl;
            Point clientPoint = new Point(m_lastMouseMove.X, m_lastMouseMove.Y);
            // Look for item on model, and if found, show the tooltip
            DomObject hitObject = null;
            m_scene.StateStack.Push(m_activeControl.RenderState);
            dc.PickAction.TypeFilter = null;
            Vec3F hit = new Vec3F();
            Camera cam = m_activeControl.Camera;
            if (dc.PickAction.Intersect(cam, m_lastMouseMove.X, m_lastMouseMove.Y, m_scene, ref hit))
            {
                HitRecord[] hits = dc.PickAction.GetHits(true);
                if (hits.Length > 0)
                {
                    foreach (var p in hits)
                    {
                        hitObject = FilterHitPath(p.GraphPath);
                        if (hitObject != null)
                            break;
                    }
                }
            }
            m_scene.StateStack.Pop();
            if (hitObject != null)
            {
                // The tooltip appears 20 pixels below the cursor.
                m_toolTip.Show(GetToolTipText(hitObject), dc, m_lastMouseMove.X, m_lastMouseMove.Y+20);
                TimerCallback timerCallback = (object state) =>
                {
                    TurnOffToolTip();
                };
                // A one-shot timer with period -1 fires once after the duration and hides the
                // tooltip through TurnOffToolTip.
                new System.Threading.Timer(timerCallback, m_toolTip, m_toolTipDuration, -1);
            }
            else
            {
                m_toolTip.SetToolTip(dc, "");
                m_toolTip.Hide(dc);
            }
        }

        void designControl_MouseMove(object sender, MouseEventArgs e)
        {
            DesignControl dc = sender as DesignControl;
            // Stores the position for the hover handler, which has none of its own.
            m_lastMouseMove = e;

            //Resets the hover event so TrackMouseEvent can be called
            User32.TRACKMOUSEEVENT tme = new User32.TRACKMOUSEEVENT(dc.Handle);
            // Windows reports hover once per tracking request, so tracking is requested again on
            // each move to allow another hover event.
            User32.TrackMouseEvent(ref tme);

            m_toolTip.SetToolTip(dc, "");
            m_toolTip.Hide(dc);

            // Moving the mouse ends click cycling; the next click stores fresh hits.
            m_lastHits = null;
        }


        void pickModeService_PickTypeChanged(object sender, EventArgs e)
        {
            if (m_selection == null)
                return;

            // Each selected path is trimmed from its end until its last object supports one of the
            // new pick types. For example, [root, folder, object, mesh] with only object matching
            // becomes [root, folder, object]. Paths with no matching object are dropped.
            List<Path<DomObject>> newList = new List<Path<DomObject>>();
            foreach (Path<DomObject> path in m_selection)
            {
                List<DomObject> objList = new List<DomObject>(path);
                while (objList.Count > 0)
                {
                    if (objList[objList.Count - 1].CanCreateInterface(m_pickModeService.PickTypes))
                        break;
                    objList.RemoveAt(objList.Count - 1);
                }
                if (objList.Count > 0)
                    newList.Add(new Path<DomObject>(objList));
            }
            m_selection.SetRange(newList);
        }

        void snapFromModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo text is mapped back to a mode, and the visible controls repaint to show
            // it.
            m_snapFromMode = TransformUtils.GetSnapFromMode(m_snapFromModeComboBox.SelectedItem as string);
            InvalidateDesignControls();
        }

        void referenceCoordinateSystemComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any item other than the World text selects local axes.
            string item = m_referenceCoordinateSystemComboBox.SelectedItem as string;
            if (item == Localization.WorldCoordinateSystem)
                m_manipulateLocalAxis = false;
            else
                m_manipulateLocalAxis = true;

            InvalidateDesignControls();
        }

        ToolTip m_toolTip;
        MouseEventArgs m_lastMouseMove = null;

        Scene m_scene = null;
        HitRecord[] m_lastHits;
        Type m_manipulatorType = null;
        SceneNode m_manipulatedNode = null;
        IManipulator m_manipulator = null;
        IGrid m_grid;
        /// <summary>
        /// DOM objects converted from the current drag data. They are inserted as ghosts in
        /// DragEnter and passed to Drop on release.
        /// </summary>
        ICollection<DomObject> m_dropConverted = null;
        IGameDocument m_gameDocument = null;
        IGameObjectFolder m_rootGameObjectFolder = null;
        /// <summary>
        /// The root folder is the document's game object folder. The current folder is where Insert
        /// puts new objects and where RemoveGhost removes ghosts.
        /// </summary>
        IGameObjectFolder m_currentGameObjectFolder = null;
        AxisSystemType m_axisSystemType = AxisSystemType.YIsUp;
        bool m_snapVertex = false;
        bool m_rotateOnSnap = false;
        bool m_manipulateLocalAxis = false;
        SnapFromMode m_snapFromMode = SnapFromMode.Center;
        /// <summary>
        /// True while scene nodes are being built, so OnChildInserted ignores inserts raised
        /// meanwhile.
        /// </summary>
        bool m_buildingRenderGraph = false;
        /// <summary>
        /// Set when the user cancels the progress bar, and cleared again after each InsertObject.
        /// </summary>
        bool m_cancelLoad = false;
        bool m_displayCaptionsSelected = false;

        #region Drag and Drop Handling

        private void designControl_DragEnter(object sender, DragEventArgs e)
        {
            // The effect starts as None and becomes Move only once at least one ghost exists.
            // Without a bound document there is no root folder, and nothing can be dropped.
            e.Effect = DragDropEffects.None;
            if (m_rootGameObjectFolder == null)
            {
                return;
            }
            // When conversion gives nothing, the drag may still attach an asset in DragOver. The
            // status bar shows that this asset cannot be dropped as an object.
            m_dropConverted = Convert(e.Data);
            if (m_dropConverted != null)
            {
                // Emptiness is measured before ProspectiveDrop inserts the objects, because the
                // inserted objects would then give the folder bounds. Dropping into an empty world
                // zooms to fit.
                bool objectEmpty = false;
                IBoundable b = m_rootGameObjectFolder.As<IBoundable>();
                if (b != null)
                {
                    Box box = b.BoundingBox;
                    if(box.IsEmpty)
                        objectEmpty = true;
                }

                // Inserts the converted objects into the current folder. OnChildInserted builds
                // their scene nodes, which are then found and marked as ghosts.
                ProspectiveDrop(m_dropConverted);

                if(objectEmpty)
                    ZoomOnWorld();

                IGameObject gameObject = null;
                foreach (DomObject domObject in m_dropConverted)
                {
                    gameObject = domObject.CreateInterface<IGameObject>();
                    if (gameObject != null)
                    {
                        SceneNode node = FindNode(gameObject.InternalObject);
                        // The Contains check keeps the ghost state from being stacked twice.
                        if (!node.StateStack.Contains(m_ghostInfo))
                            node.StateStack.Push(m_ghostInfo);
                        m_ghosts.Add(node);
                    }
                }
                if (m_ghosts.Count > 0)
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
            else
            {
                ShowStatus(Localization.CantDropAsset);
            }
        }

        /// <summary>
        /// Gets the scene node associated with the dom object.
        /// <para>A DOM object can have multiple scene nodes, if it is
        /// referenced by other scene nodes.</para>
        /// </summary>
        /// <param name="path">The DOM object's path</param>
        /// <returns>Scene node of the DOM object, or null if it's not found</returns>
        public SceneNode FindNode(Path<DomObject> path)
        {
            SceneNode result = null;
            // The map holds one node per object. When the object is not mapped, the scene is
            // searched by path.
            if (m_renderGraphMap.TryGetValue(path.Last, out result))
                return result;
            result = m_scene.FindNode(path);
            return result;
        }

        /// <summary>
        /// Gets the scene node associated with the DOM object.
        /// <para>A DOM object can have multiple scene nodes, if it is
        /// referenced by other scene nodes.</para>
        /// </summary>
        /// <param name="obj">The DOM object</param>
        /// <returns>A scene node of the DOM object, or null if it's not found</returns>
        public SceneNode FindNode(DomObject obj)
        {
            SceneNode result = null;
            if (m_renderGraphMap.TryGetValue(obj, out result))
                return result;
            result = m_scene.FindNode(obj);
            return result;
        }

        /// <summary>
        /// Compares the DOM object with the internal object of every render object on the ghost
        /// nodes.
        /// </summary>
        public bool IsGhost(DomObject domObject)
        {
            foreach (SceneNode sceneNode in m_ghosts)
            {
                foreach (IRenderObject ro in sceneNode.RenderObjects)
                {
                    if (ro.InternalObject == domObject)
                        return true;
                }
            }

            return false;
        }

        SceneNode lastDragOverSceneNode = null;
        IDomObjectReference m_dataRef = null;

        void designControl_DragLeave(object sender, EventArgs e)
        {
            // Leaving the control undoes the prospective insert, forgets the drag data and any
            // asset reference, and removes the drop tint from the hovered node.
            RemoveGhost();
            m_dropConverted = null;
            m_dataRef = null;

            if (lastDragOverSceneNode != null && lastDragOverSceneNode.StateStack.Contains(m_dropRenderState))
            {
                lastDragOverSceneNode.StateStack.Remove(m_dropRenderState);
                InvalidateDesignControls();
            }
            lastDragOverSceneNode = null;
        }

        void RemoveGhost()
        {
            // Ghosts are removed from m_currentGameObjectFolder, which OnContextSelectionChanged
            // keeps fixed while ghosts exist, so this is the folder they went into.
            foreach (SceneNode node in m_ghosts)
            {
                IGameObject gameObject = node.DomObject.CreateInterface<IGameObject>();
                m_currentGameObjectFolder.GameObjects.Remove(gameObject);
            }
            m_ghosts.Clear();
        }

        void designControl_DragOver(object sender, DragEventArgs e)
        {
            DesignControl dc = sender as DesignControl;
            e.Effect = DragDropEffects.None;
            // Drag event coordinates are screen coordinates and are converted to the control's
            // client space.
            Point clientPoint = dc.PointToClient(new Point(e.X, e.Y));
            // Without ghosts the drag can only attach an asset. The game object under the cursor
            // gets the drop tint, coloured by whether a reference to the asset could be created
            // for it.
            if (m_ghosts.Count == 0)
            {
                SceneNode node = GetSceneNodeForGameObjectAt(clientPoint);
                if (node != lastDragOverSceneNode)
                {
                    if (node != null)
                    {
                        // The reference is built only while it is null. Moving straight from one
                        // game object to another keeps the reference made for the first; passing
                        // over empty space clears it.
                        if (m_dataRef == null)
                            m_dataRef = TryCreateDataReference(e.Data, node.DomObject);
                        Vec4F colour = (m_dataRef != null ? m_canDrophighlight : m_cannotDrophighlight);
                        m_dropRenderState.SolidColor = colour;
                        if (!node.StateStack.Contains(m_dropRenderState))
                            node.StateStack.Push(m_dropRenderState);
                    }
                    else
                    {
                        m_dataRef = null;
                    }
                    // The tint moves with the cursor: it leaves the previous node whenever the
                    // hovered node changes.
                    if ((lastDragOverSceneNode != null) &&
                        lastDragOverSceneNode.StateStack.Contains(m_dropRenderState))
                    {
                        lastDragOverSceneNode.StateStack.Remove(m_dropRenderState);
                    }
                    lastDragOverSceneNode = node;
                }
                if (m_dataRef != null)
                    e.Effect = DragDropEffects.Move;
            }
            else
            {
                // With ghosts, every ghost is moved to the cursor projection, and a move drop is
                // always allowed.
                foreach (SceneNode node in m_ghosts)
                {
                    ProjectGhost(node, clientPoint);
                }

                e.Effect = DragDropEffects.Move;
            }

            RefreshDesignControls(null);
        }

        void designControl_DragDrop(object sender, DragEventArgs e)
        {
            // A ghost drop first removes the ghosts and then performs the real Drop with the same
            // objects. The grid is enlarged if needed, and the selection handler runs again.
            if (m_ghosts.Count > 0)
            {
                RemoveGhost();
                Drop(m_dropConverted);
                m_dropConverted = null;
                AdjustGridToWorld();
                OnContextSelectionChanged();
            }
            else if (m_dataRef != null)
            {
                // Attaching the asset runs as a recorded logical command, so it can be undone as
                // one step.
                Context.Recorder.DoLogicalCommand
                    (delegate { AttachAsset(m_dataRef, lastDragOverSceneNode.DomObject); }, Localization.DragAndDrop);
                m_dataRef = null;
            }

            if ((lastDragOverSceneNode != null) && lastDragOverSceneNode.StateStack.Contains(m_dropRenderState))
            {
                lastDragOverSceneNode.StateStack.Remove(m_dropRenderState);
            }
            lastDragOverSceneNode = null;

            RefreshDesignControls(null);
        }

        /// <summary>
        /// Inserts every object into the current folder. A failure shows a status message and
        /// writes the message and stack trace to the output, and objects already inserted stay in
        /// the folder.
        /// </summary>
        private void ProspectiveDrop(ICollection<DomObject> domObjects)
        {
            if (domObjects == null)
                return;
            try
            {
                foreach (DomObject obj in domObjects)
                    Insert(obj);

                ShowStatus(Localization.DragAndDrop);
            }
            catch (Exception ex)
            {
                ShowStatus(Localization.CantDrop);
                Outputs.WriteLine(OutputMessageType.Error, ex.Message);
                Outputs.WriteLine(OutputMessageType.Info, ex.StackTrace);
            }
        }
        #endregion

        void designControl_ManipulatorStart(object sender, ManipulatorEventArgs e)
        {
        }

        void designControl_ManipulatorUpdate(object sender, ManipulatorEventArgs e)
        {
            // Repaints every visible control except the active one while a manipulator moves.
            RefreshDesignControls(m_activeControl);
        }

        void designControl_ManipulatorEnd(object sender, ManipulatorEventArgs e)
        {
            RefreshDesignControls(m_activeControl);
        }

        void quadCtrl_SplitterDragged(object sender, QuadPanelSplitterEventArgs e)
        {
            // Only the splitters the layout lets move are recorded. The dual layouts pin the other
            // split at 0 or 1, and storing that value would lose the user's position for quad
            // view.
            if (m_layout == Command.QuadView)
            {
                m_splitX = e.X;
                m_splitY = e.Y;
            }
            else if (m_layout == Command.DualHorizontalView)
            {
                m_splitY = e.Y;
            }
            else if (m_layout == Command.DualVerticalView)
            {
                m_splitX = e.X;
            }
        }

        #region IGameDocument Members

        void gameDocument_PathNameChanged(object sender, EventArgs e)
        {
            SetControlText();
        }

        #endregion

        SceneNode GetSceneNodeForGameObjectAt(Point clientPoint)
        {
            // Picks at the point with no type filter and takes the first hit record. Its graph
            // path is scanned from the last entry to the first for a node that is not a ghost and
            // whose DOM object is a game object; the result is null otherwise.
            m_activeControl.PickAction.TypeFilter = null;
            Vec3F hit = new Vec3F();
            Camera cam = m_activeControl.Camera;
            if (!m_activeControl.PickAction.Intersect(cam, clientPoint.X, clientPoint.Y, m_scene, ref hit))
                return null;
            HitRecord[] hits = m_activeControl.PickAction.GetHits(false);
            if (hits.Length == 0)
                return null;
            // Use bottom-most node (also hit first) that is a game object
            HitRecord h = hits[0];
            SceneNode[] hitPath = h.GraphPath;
            SceneNode result = null;
            for (int i = hitPath.Length - 1; i >= 0; i--)
            {
                SceneNode node = hitPath[i];
                if (!m_ghosts.Contains(node))
                {
                    DomObject domObject = node.DomObject;
                    if ((domObject != null) && (domObject.CanCreateInterface<IGameObject>()))
                    {
                        result = node;
                        break;
                    }
                }
            }
            return result;
        }

        IDomObjectReference TryCreateDataReference(IDataObject dataObject, DomObject domObject)
        {
            // Only the first dragged path is used, and it must end in an asset. The target type's
            // child elements that derive from objectRefType are tried in order. The first new
            // reference element that can reference the asset is returned, and any exception gives
            // null.
            Path<DomObject>[] drag = dataObject.GetData(typeof(Path<DomObject>[])) as Path<DomObject>[];
            if (drag == null) return null;
            IAsset data = drag[0].Last.CreateInterface<IAsset>();
            if (data == null) return null;
            try
            {
                DomObject source = data.Source;
                // objectRefType is looked up by name in the target collection's schema.
                DomComplexType objRefType = domObject.Collection.Schema.GetComplexType("objectRefType");
                // get possible children elements that can hold the data reference
                List<DomMetaElement> elementsForRef = new List<DomMetaElement>();
                foreach (DomMetaElement element in domObject.Type.Children)
                {
                    if (objRefType.IsAssignableFrom(element.Type))
                        elementsForRef.Add(element);
                }
                if (elementsForRef.Count == 0)
                    return null;
                IDomObjectReference dataRef = null;
                foreach (DomMetaElement element in elementsForRef)
                {
                    // A new element is created for each candidate. Only the one that accepts the
                    // asset is returned, so the others are discarded.
                    DomObject obj = new DomObject(element);
                    IDomObjectReference objRef = obj.CreateInterface<IDomObjectReference>();
                    if (objRef.CanReference(data.InternalObject))
                    {
                        objRef.InternalReference = data.InternalObject;
                        dataRef = objRef;
                        break;
                    }
                }
                return dataRef;
            }
            catch { }
            return null;
        }

        private void AttachAsset(IDomObjectReference dataRef, DomObject domObject)
        {
            if (dataRef == null || domObject == null)
                return;

            IList<DomObject> children = domObject.GetChildren(dataRef.InternalObject.MetaElement);

            // When the element already holds MaxOccurs children, the first existing reference is
            // unlinked from the scene and pointed at the new asset. Otherwise a new child is
            // added. For example, with MaxOccurs 1 and one existing reference, that reference is
            // replaced.
            if (children.Count >= dataRef.InternalObject.MetaElement.MaxOccurs)
            {
                IDomObjectReference reference = children[0].CreateInterface<IDomObjectReference>();
                RemoveAssetRef(lastDragOverSceneNode, reference);
                reference.InternalReference = dataRef.InternalReference;
            }
            else
            {
                domObject.AddChild(dataRef.InternalObject.MetaElement, dataRef.InternalObject);
            }
        }

        private void SetManipulatorNode(IManipulator manipulator, SceneNode manipulatorNode)
        {
            m_manipulator = manipulator;
            m_manipulatedNode = manipulatorNode;
            // Without a manipulator the parent transform stays identity. With one, it comes from
            // the manipulator's DOM path up to index Count - 2, one before its last entry, and is
            // handed to all four controls.
            Matrix4F parentToLocal = Matrix4F.Identity;
            if (m_manipulator != null)
            {
                Path<DomObject> path
                    = new Path<DomObject>(m_manipulator.InternalObject.GetPath());
                parentToLocal = TransformUtils.CalcPathTransform(path, path.Count - 2);
            }
            foreach (DesignControl dc in m_designControls)
                dc.SetManipulatorNode(m_manipulator, m_manipulatedNode, parentToLocal);
        }

        private void InvalidateDesignControls()
        {
            // Controls already invalidated are skipped. Invalidate only queues a paint, unlike
            // Refresh, which paints at once.
            foreach (DesignControl ctrl in m_visibleControls)
            {
                if (!ctrl.IsInvalidated)
                    ctrl.Invalidate();
            }
        }

        private void RefreshDesignControls(DesignControl excludeCtrl)
        {
            foreach (DesignControl ctrl in m_visibleControls)
            {
                // The excluded control, if any, is the only visible one not repainted.
                if (ctrl != excludeCtrl)
                    ctrl.Refresh();
            }
        }

        private void SetGameObjectFolder()
        {
            // The game's folder becomes both the root and the current insertion folder.
            IGame game = m_gameDocument.Game;
            m_rootGameObjectFolder = game.GetFolder<IGameObjectFolder>();
            m_currentGameObjectFolder = m_rootGameObjectFolder;
        }

        private void AddSelectablePaths(Path<DomObject> path, List<Path<DomObject>> allPaths)
        {
            // A path is added when its last object is selectable. Recursion then continues into
            // logical children that are game objects or folders, so selectable objects below other
            // kinds of objects are not reached.
            if (CanBeSelected(path.Last))
                allPaths.Add(path);

            foreach (DomObject child in DomLogicalHierarchy.GetChildren(path.Last))
            {
                if (child.CanCreateInterface<IGameObject>() || child.CanCreateInterface<IGameObjectFolder>())
                {
                    AddSelectablePaths(path + child, allPaths);
                }
            }
        }

        private bool AtLeastOneSelectable(DomObject current)
        {
            if (CanBeSelected(current))
                return true;

            foreach (DomObject child in DomLogicalHierarchy.GetChildren(current))
            {
                if (child.CanCreateInterface<IGameObject>() || child.CanCreateInterface<IGameObjectFolder>())
                {
                    if (AtLeastOneSelectable(child))
                        return true;
                }
            }
            return false;
        }

        private bool CanBeSelected(DomObject obj)
        {
            // Selectable means the object can act as a render object and is not a folder, even if
            // the folder itself renders.
            if (!obj.CanCreateInterface<IGameObjectFolder>() && obj.CanCreateInterface<IRenderObject>())
                return true;
            return false;
        }

        private void ZoomOnWorld()
        {
            // The constraint tick runs before reading bounds, so constrained objects are in their
            // current place.
            Repository.ConstraintManager.Tick();

            IBoundable bound = m_rootGameObjectFolder.As<IBoundable>();
            if (bound != null)
            {
                Sphere3F sphere = new Sphere3F();
                sphere.Extend(bound.BoundingBox);

                // An invalid sphere, for an empty world, gets radius 100. The radius is then
                // tripled for margin: a world of radius 10 zooms to 30, an empty one to 300.
                if (!sphere.IsValid)
                    sphere.Radius = 100;
                sphere.Radius *= 3;

                Zoom(sphere);
            }            
        }

        private void Zoom(Sphere3F sphere)
        {
            m_activeControl.Camera.ZoomOnSphere(sphere);
        }

        private void FocusOnHitPoint(Vec3F hitPt)
        {
            // Perspective only. The hit point is moved into the camera's axis system, and the eye
            // and up vector stay put while the look-at point moves along the current view
            // direction to the hit distance. With the eye 10 units from the hit, the new look-at
            // is eye + LookAt * 10.
            Camera cam = m_activeControl.Camera;
            if (cam.ViewType == Pridaren.Graphics.ViewTypes.Perspective)
            {
                cam.AxisSystem.Transform(hitPt, out hitPt);
                float dist = (cam.Eye - hitPt).Length;
                Vec3F newLookAt = cam.Eye + cam.LookAt * dist;
                cam.Set(cam.Eye, newLookAt, cam.Up);
            }
        }

        private void AdjustGridToWorld()
        {
            Repository.ConstraintManager.Tick();

            Sphere3F sphere = new Sphere3F();
            foreach (SceneNode node in m_scene.Children)
            {
                IRenderableNode n = node.DomObject.CreateInterface<IRenderableNode>();
            }

            // An invalid sphere gets radius 100.
            if (!sphere.IsValid)
                sphere.Radius = 100;

            // The grid must span the sphere's centre distance plus twice its radius. With centre
            // at the origin and radius 100 that is 200. The grid only grows here, never shrinks.
            float max = sphere.Center.Length + sphere.Radius * 2;
            if (m_grid.Size < max)
            {
                m_grid.Size = max;
            }
        }

        private Vec3F ProjectOnGrid(Point pt)
        {
            int width = m_activeControl.Width;
            int height = m_activeControl.Height;
            // Maps pixels to the range -0.5 to 0.5 with v pointing up. In an 800 by 600 control,
            // point (400, 150) gives u = 0 and v = 1 - 0.25 - 0.5 = 0.25.
            float u = pt.X / (float)width - 0.5f;
            float v = 1 - pt.Y / (float)height - 0.5f;
            return m_grid.Project(u, v, m_activeControl.Camera);
        }

        /// <summary>
        /// Project a point on the XY plane.  Used for dragging game objects into the world.
        /// </summary>
        /// <remarks><para>This plane should ideally be based the bounding box of the objects but
        /// for simplicity and speed this is currently hard-coded.</para></remarks>
        /// <param name="pt">Point in pixels</param>
        /// <returns>Point on XY plane (Z = 0) that corresponds to specified screen point</returns>
        private Vec3F ProjectOnView(Point pt)
        {
            int width = m_activeControl.Width;
            int height = m_activeControl.Height;
            float u = pt.X / (float)width - 0.5f;
            float v = 1 - pt.Y / (float)height - 0.5f;

            Matrix4F transform = m_activeControl.Camera.ViewMatrix;
            Vec3F planeNormal = new Vec3F(0, 0, 1);
            // The plane sits at ten times the near distance. With NearZ 0.1 that is 1 unit.
            float planeDistance = m_activeControl.Camera.NearZ * 10;   // hardcoded for now

            Ray3F ray = TransformUtils.CreateRay(u, v, m_activeControl.Camera);
            Vec3F result = ray.IntersectPlane(planeNormal, planeDistance);
            Matrix4F invXform = new Matrix4F();
            // The plane intersection is mapped through the inverse of the camera's view matrix.
            invXform.Invert(transform);
            invXform.Transform(result, out result);

            return result;
        }

        private void ProjectGhost(SceneNode ghost, Point clientPoint)
        {
            IRenderableNode ghostTransform = ghost.DomObject.CreateInterface<IRenderableNode>();
            if (ghostTransform != null)
            {
                Vec3F translation = new Vec3F();
                // Each snap key counts when its bits are among the held modifiers. Grid snap wins
                // when both are held.
                bool snapToVertex = (Control.ModifierKeys & TranslateManipulator.SnapToGeometryKey) != 0 ||
                                    Control.ModifierKeys == TranslateManipulator.SnapToGeometryKey;
                bool snapToGrid = (Control.ModifierKeys & TranslateManipulator.SnapToGridKey) != 0 ||
                                    Control.ModifierKeys == TranslateManipulator.SnapToGridKey;
                if (snapToGrid)
                {
                    translation = ProjectOnGrid(clientPoint);
                    translation -= OffsetToSnapFrom(ghost);
                }
                else if (snapToVertex)
                {
                    Vec3F normal = new Vec3F();
                    // The ghost is hidden during the pick so the ray does not hit the ghost
                    // itself. It is shown again after the scene state is popped.
                    ghostTransform.Visible = false;
                    m_scene.StateStack.Push(m_activeControl.RenderState);
                    m_activeControl.PickAction.TypeFilter = null;
                    if (m_activeControl.PickAction.Intersect(m_activeControl.Camera,
                        clientPoint.X, clientPoint.Y, m_scene,
                        ref translation, ref normal))
                    {
                        translation -= OffsetToSnapFrom(ghost);
                        // With rotate-on-snap and a non-zero surface normal, the ghost is turned
                        // to align with the normal in the current axis system.
                        if (RotateOnSnap && (normal != Vec3F.ZeroVector))
                        {
                            ghostTransform.Rotation =
                                TransformUtils.RotateToVector(new Vec3F(), normal, this.AxisSystem);
                        }
                    }
                    else
                    {
                        // No surface under the cursor: the ghost keeps its current position.
                        translation = ghostTransform.Translation;
                    }
                    m_scene.StateStack.Pop();
                    ghostTransform.Visible = true;
                }
                else // neither snapToGrid nor snapToVertex
                {
                    translation = ProjectOnView(clientPoint);
                    // Every branch subtracts the snap-from offset, so the chosen snap point of the
                    // object, not its origin, lands on the projected point.
                    translation -= OffsetToSnapFrom(ghost);
                }
                ghostTransform.Translation = translation;
            }
        }
        
        /// <summary>
        /// Gets the selected object SnapFrom Offset (if exsits)
        /// </summary>
        /// <param name="node">The selected SceneNode</param>
        /// <returns>Selected SnapFrom Offset</returns>
        Vec3F OffsetToSnapFrom(SceneNode node)
        {
            Vec3F offset = new Vec3F(0f, 0f, 0f);
            IRenderableNode tap = node.DomObject.CreateInterface<IRenderableNode>();
            if (tap != null)
            {
                // Objects without a renderable node use a zero offset.
                offset = TransformUtils.CalcSnapFromOffset(tap, this.SnapFrom, this.AxisSystem);
            }
            return offset;
        }


        /// <summary>
        /// Switch to the single view control
        /// </summary>
        private void SwitchToSingleView()
        {
            // The quad panel leaves the host and the active control is hosted alone, becoming the
            // only visible control.
            m_controlHostService.UnregisterControl(m_quadControl);
            m_controlHostService.RegisterControl(m_activeControl, StandardControlGroup.Document, m_controlIcon, this);

            m_visibleControls.Clear();
            m_visibleControls.Add(m_activeControl);
        }

        /// <summary>
        /// Switch to the quad view control
        /// </summary>
        private void SwitchToQuadView()
        {
            m_quadControl.SplitX = m_splitX;
            m_quadControl.SplitY = m_splitY;
            m_quadControl.EnableX = true;
            m_quadControl.EnableY = true;

            ResetViews();
        }

        /// <summary>
        /// Switch to the horizontal view control
        /// </summary>
        private void SwitchToDualHorizontalView()
        {
            // Tests whether the active control is in the left column, indexes 0 or 2, and sets the
            // disabled vertical split to 1.0 or 0.0 to match. The horizontal split keeps the
            // remembered fraction.
            if (m_activeControl == m_designControls[0] || m_activeControl == m_designControls[2])
                m_quadControl.SplitX = 1.0f;
            else
                m_quadControl.SplitX = 0.0f;
            m_quadControl.SplitY = m_splitY;
            m_quadControl.EnableX = false;
            m_quadControl.EnableY = true;

            ResetViews();
        }

        /// <summary>
        /// Switch to the vertical view control
        /// </summary>
        private void SwitchToDualVerticalView()
        {
            m_quadControl.SplitX = m_splitX;
            // Tests whether the active control is in the top row, indexes 0 or 1, and sets the
            // disabled horizontal split to 1.0 or 0.0 to match. The vertical split keeps the
            // remembered fraction.
            if (m_activeControl == m_designControls[0] || m_activeControl == m_designControls[1])
                m_quadControl.SplitY = 1.0f;
            else
                m_quadControl.SplitY = 0.0f;
            m_quadControl.EnableX = true;
            m_quadControl.EnableY = false;

            ResetViews();
        }

        private void ResetViews()
        {
            // Unregisters the first visible control and shows it. The quad panel slots are filled
            // again, all four controls become visible, and the quad panel is registered with the
            // host and repainted.
            m_controlHostService.UnregisterControl(m_visibleControls[0]);
            m_visibleControls[0].Show();
            m_quadControl.TopLeft = m_designControls[0];
            m_quadControl.TopRight = m_designControls[1];
            m_quadControl.BottomLeft = m_designControls[2];
            m_quadControl.BottomRight = m_designControls[3];

            m_visibleControls.Clear();
            m_visibleControls.AddRange(m_designControls);

            m_controlHostService.RegisterControl(m_quadControl, StandardControlGroup.Document, m_controlIcon, this);
            m_quadControl.Refresh();
        }

        private Control GetRegisteredControl()
        {
            if (m_visibleControls.Count > 1)
                return m_quadControl;

            return m_activeControl;
        }

        private bool TestViewType(ViewTypes viewType)
        {
            // False without an active control, and also when the control is already in the
            // requested view. That hides the current projection from menus.
            if (m_activeControl == null)
                return false;
            if (viewType == m_activeControl.ViewType)
                return false;

            // A copy of the camera is tested so the active camera is not changed by the check.
            Camera cam = new Camera();
            cam.Init(m_activeControl.Camera);
            cam.ViewType = viewType;
            return (m_activeControl.CameraController.CanHandleCamera(cam));
        }

        #region scene node graph handling functions

        /// <summary>
        /// Insert this dom object at the given render graph parent node
        /// </summary>
        void InsertObject(DomObject obj, SceneNode parent)
        {
            // Builds with the shared cancel flag, ticks constraints for the new nodes, then clears
            // the flag so a cancel affects only this insertion.
            InsertObjectCancelable(obj, parent, ref m_cancelLoad);
            Repository.ConstraintManager.Tick();
            m_cancelLoad = false;
        }

        private void InsertObjectCancelable(DomObject obj, SceneNode parent, ref bool cancelLoad)
        {
            // Once cancelled, every remaining object in the recursion is skipped.
            if (cancelLoad)
                return;
            IDomObjectReference objectRef = obj.CreateInterface<IDomObjectReference>();
            if (objectRef != null)
            {
                InsertAssetRefCancelable(parent, objectRef, ref cancelLoad);
            }
            else
            {
                SceneNode node;
                // An object already mapped is not built again. Its existing node is added under
                // this parent too, so one node can have several scene parents.
                if (!m_renderGraphMap.TryGetValue(obj, out node))
                {
                    node = m_graphBuilder.BuildNode(obj, parent);
                    // When the builder returns null or the parent itself, the object gets no map
                    // entry and its children are not visited.
                    if (node != null && node != parent)
                    {
                        m_renderGraphMap[obj] = node;

                        RenderNameable rn = obj.CreateInterface<RenderNameable>();
                        if (rn != null && m_displayCaptionsSelected)
                            rn.ForcedOff = true;

                        IEnumerable<DomObject> children = DomLogicalHierarchy.GetChildren(obj);
                        foreach (DomObject child in children)
                        {
                            InsertObjectCancelable(child, node, ref cancelLoad);
                        }
                    }
                }
                else
                {
                    // Shares the node; the child subtree below it is not rebuilt.
                    parent.Children.Add(node);
                }
            }
        }

        /// <summary>
        /// Add an asset reference
        /// </summary>
        private void InsertAssetRefCancelable(SceneNode goNode, IDomObjectReference objectRef, ref bool cancelLoad)
        {
            // References go through GetReferencedObject, which may refuse them. The referenced
            // object's subgraph is built once, and later references add the same node under their
            // game object node.
            DomObject referencedObject = GetReferencedObject(goNode.DomObject, objectRef);
            if (referencedObject != null)
            {
                SceneNode childNode;
                if (!m_renderGraphMap.TryGetValue(referencedObject, out childNode))
                {
                    childNode = m_graphBuilder.Build(referencedObject, goNode, ref cancelLoad);
                    m_renderGraphMap[referencedObject] = childNode;
                }
                else
                {
                    goNode.Children.Add(childNode);
                }
            }
        }

        void RemoveObject(DomObject obj, SceneNode parent)
        {
            // References are only unlinked from this parent. Other objects are removed with their
            // whole subtree, child map entries included.
            IDomObjectReference objectRef = obj.CreateInterface<IDomObjectReference>();
            if (objectRef != null)
            {
                RemoveAssetRef(parent, objectRef);
            }
            else
            {
                SceneNode child;
                if (m_renderGraphMap.TryGetValue(obj, out child))
                {
                    if (child != null)
                    {
                        parent.Children.Remove(child);
                        child.Clear();
                    }

                    m_renderGraphMap.Remove(obj);
                    // Children are visited even when the mapped node is null, and are then removed
                    // with a null parent node.
                    IEnumerable<DomObject> children = DomLogicalHierarchy.GetChildren(obj);
                    foreach (DomObject c in children)
                        RemoveObject(c, child);
                }
            }
        }

        void RemoveAssetRef(SceneNode goNode, IDomObjectReference objectRef)
        {
            // Unlinks only this game object's link to the shared node and keeps the map entry, so
            // other references still reuse the node.
            DomObject referencedObject = GetReferencedObject(goNode.DomObject, objectRef);
            SceneNode node;
            if (referencedObject != null
                && m_renderGraphMap.TryGetValue(referencedObject, out node))
            {
                goNode.Children.Remove(node);
            }
        }

        bool IsUnderGameObjectFolder(DomObject domObject)
        {
            return GetGameObjectFolder(domObject) != null;
        }

        IGameObjectFolder GetGameObjectFolder(DomObject domObject)
        {
            // Starts with the object itself, so a folder returns itself, and walks up to the
            // nearest folder; null means the object is not under any folder.
            for (DomObject parent = domObject; parent != null; parent = parent.Parent)
            {
                IGameObjectFolder folder = parent.CreateInterface<IGameObjectFolder>();
                if (folder != null)
                    return folder;
            }
            return null;
        }

        List<SceneNode> GetParents(DomObject child)
        {
            DomObject originalChild = child;
            List<SceneNode> parents = new List<SceneNode>();
            // Climbs from the child toward the root until some scene parents are found. At each
            // level it checks the DOM parent's node, and failing that, the nodes of objects
            // referencing the level whose reference owner has the original child as a logical
            // child. An empty list means none were found.
            do
            {
                SceneNode result;
                if (child.Parent != null &&
                    m_renderGraphMap.TryGetValue(child.Parent, out result))
                {
                    parents.Add(result);
                }
                if (parents.Count == 0)
                {
                    IEnumerable<DomUri> refs = child.GetReferences();
                    foreach (DomUri r in refs)
                    {
                        if (DomLogicalHierarchy.IsChild(r.Parent, originalChild))
                        {
                            if (m_renderGraphMap.TryGetValue(r.Parent, out result))
                                parents.Add(result);
                        }
                    }
                }
                child = child.Parent;
            }
            while (parents.Count == 0 && child != null);

            return parents;
        }

        void RebuildNodeChildren(SceneNode node)
        {
            // Inserts only logical children that have no scene child for the same DOM object, and
            // leaves existing children alone.
            foreach (DomObject domChild in DomLogicalHierarchy.GetChildren(node.DomObject))
            {
                bool child_exists = false;
                foreach (SceneNode sceneChild in node.Children)
                {
                    if (sceneChild.DomObject == domChild)
                    {
                        child_exists = true;
                        break;
                    }
                }
                if (!child_exists)
                    InsertObject(domChild, node);
            }
        }

        void BuildCollection(DomCollection collection)
        {
            // Only a collection whose root provides IGame is built. Its game object folder is
            // inserted under the scene root while the building flag blocks repeated inserts.
            IGame game = collection.RootDomObject.CreateInterface<IGame>();
            if (game != null)
            {
                try
                {
                    m_buildingRenderGraph = true;
                    IGameObjectFolder gameObjectFolder = game.GetFolder<IGameObjectFolder>();
                    InsertObject(gameObjectFolder.InternalObject, m_scene);
                }
                finally
                {
                    m_buildingRenderGraph = false;
                }
            }
        }

        void ClearCollection(DomCollection collection)
        {
            List<DomObject> toRemove = new List<DomObject>();

            SceneNode privateSubGraph;
            // Covers mapped objects from this collection or with no collection. Their subgraphs
            // are cleared and detached from anywhere in the scene. Map entries are removed
            // afterwards, because a dictionary cannot change while it is being enumerated.
            foreach (DomObject obj in m_renderGraphMap.Keys)
            {
                if (obj.Collection == collection || obj.Collection == null)
                {
                    m_renderGraphMap.TryGetValue(obj, out privateSubGraph);
                    ClearCollectionSubGraph(privateSubGraph, collection);
                    DetachNode(m_scene, privateSubGraph);
                    toRemove.Add(obj);
                }
            }
            foreach (DomObject obj in toRemove)
            {
                m_renderGraphMap.Remove(obj);
            }
            // Vertex buffers and textures belonging to the collection are released after its
            // nodes.
            Pridaren.Graphics.OpenGL.VboManager.TheInstance.ReleaseVboList(collection);
            Pridaren.Collections.Singleton<Pridaren.Graphics.OpenGL.TextureManager>.Instance.DestroyTextures(collection);
        }

        void ClearCollectionSubGraph(SceneNode node, DomCollection collection)
        {
            // Recursion stops at nodes from other collections, so nodes from other collections
            // below them are left intact. Children are cleared before their parent.
            if (node.DomObject.Collection == collection)
            {
                foreach (SceneNode child in node.Children)
                {
                    ClearCollectionSubGraph(child, collection);
                }
                node.Clear();
            }
        }

        void DetachNode(SceneNode root, SceneNode node)
        {
            // Searches depth first. When the node is a direct child it is removed there and the
            // search stops. Otherwise every child subtree is searched.
            int index = root.Children.IndexOf(node);
            if (index != -1)
            {
                root.Children.RemoveAt(index);
            }
            else
            {
                foreach (SceneNode child in root.Children)
                    DetachNode(child, node);
            }
        }

        DomObject GetReferencedObject(DomObject parent, IDomObjectReference objectRef)
        {
            // Returns null for an empty reference, or when the parent's renderable-parent rule
            // rejects the reference object. Otherwise an asset gives its source, a reference that
            // is itself a render object gives itself, and any other gives its target.
            if (objectRef.InternalReference == null)
                return null;
            // don't allow references that would violate a type's containment
            IRenderableParent renderableParent = parent.CreateInterface<IRenderableParent>();
            if (renderableParent != null &&
                !renderableParent.IsRenderableChild(objectRef.InternalObject))
                return null;

            DomObject referencedObject = null;

            IAsset asset = objectRef.InternalReference.CreateInterface<IAsset>();
            if (asset != null)
                referencedObject = asset.Source;
            else if (objectRef.As<IRenderObject>() != null)
                referencedObject = objectRef.InternalObject;
            else
                referencedObject = objectRef.InternalReference;
            return referencedObject;
        }

        void GetAllNodesReferencingCollection(SceneNode parent, List<SceneNode> nodeList,
            DomCollection collection)
        {
            // For each child of parent, the parent is added once when it belongs to a different
            // non-null collection than the target and the child comes from the target collection
            // or has none. Scanning then stops at that parent; otherwise the search continues into
            // the child.
            foreach (SceneNode node in parent.Children)
            {
                DomCollection parCollection = null;
                DomCollection nodeCollection = null;

                if (parent.DomObject != null)
                    parCollection = parent.DomObject.Collection;

                if (node.DomObject != null)
                    nodeCollection = node.DomObject.Collection;

                if (parCollection != null && parCollection != collection && 
                    (nodeCollection == collection || nodeCollection == null))
                {
                    nodeList.Add(parent);
                    break;
                }

                GetAllNodesReferencingCollection(node, nodeList, collection);
            }
        }

        #endregion

        void RebuildGrid()
        {
            // The previous grid node is removed from the top level of the scene and cleared before
            // the new grid is built.
            if (m_grid != null)
            {
                foreach (SceneNode node in m_scene.Children)
                {
                    if (node.DomObject == m_grid.InternalObject)
                    {
                        m_scene.Children.Remove(node);
                        node.Clear();
                        break;
                    }
                }
            }
            IGame game = m_gameDocument.Game;
            // build the grid
            m_grid = game.GridObject;
            m_graphBuilder.Build(m_grid.InternalObject, m_scene);
            // The grid takes the axis system of the active camera, which the AxisSystem property
            // keeps equal for all four cameras.
            m_grid.AxisSystem = this.ActiveControl.Camera.AxisSystem;
        }
    }
}
