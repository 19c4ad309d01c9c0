/*
 * Acts as the central controller of a Lua editor and remote debugger. It loads language plugins,
 * registers images, commands, menus and persisted settings, and then answers the editor
 * framework's command, document and control-host callbacks. Documents, the project file tree and
 * breakpoints are kept in step along one path: editor breakpoint events become project breakpoint
 * objects, which are listed in the breakpoint window and, while a target is connected, sent to it
 * through the static SledTargetConnection. Messages from the target drive project creation, script
 * registration, breakpoint stops and TTY output, and each project or file change is passed on to
 * every language plugin in load order. Shared state lives in the SledShared statics (project name,
 * project and asset directories, repository), and these must be set before
 * CreateProjectFilesCollection runs.
 */
namespace Pridaren.Sled
{
    using Pridaren;
    using Pridaren.Collections;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Editors;
    using Pridaren.Editors.Host;
    using Pridaren.Editors.Models;
    using Pridaren.Editors.Plugins;
    using Pridaren.Editors.PropertyEditing;
    using Pridaren.Editors.Services;
    using Pridaren.Plugin.SharedInterfaces;
    using Pridaren.Sled.Collection;
    using Pridaren.Sled.Plugin;
    using Pridaren.Sled.Properties;
    using Pridaren.Sled.Resources;
    using Localization = Pridaren.Sled.Resources.Localization;
    using Pridaren.Sled.Shared;
    using Pridaren.Sled.Util;
    using Pridaren.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Implements the framework's client interfaces so that one object handles several roles. It
    /// answers command availability and execution (CanDoCommand, DoCommand, UpdateCommand) and
    /// hosted-control activation and closing (Activate, Deactivate, Close). It also handles
    /// document opening for the document service, combo-box changes (Update), and the ISledIDE
    /// calls that plugins and the project tree make back into it.
    /// </summary>
    internal class SledIDE : IControlHostClient, ICommandClient, IDocumentClient, ICommandControlClient, ISledIDE
    {
        /// <summary>
        /// Open-dialog filter used only for project files. The .lpf extension is also tested
        /// literally in the constructor, in drag-drop and in Project_New, so all of these must
        /// change together.
        /// </summary>
        private const string ProjectFilter = "Lua Projects (*.lpf)|*.lpf";
        private IControlHostService m_controlHostService;
        private ICommandService m_commandService;
        /// <summary>
        /// Delimiters around embedded colour codes in TTY text. CheckTTYEmbedColorCodes splits on
        /// both braces, so each code and each run of plain text becomes its own piece.
        /// </summary>
        private static char[] s_ttyColorCodes = new char[] { '{', '}' };
        /// <summary>
        /// Separator between the fields of one colour code. A code must split into exactly four
        /// parts: a kind word followed by three integers.
        /// </summary>
        private static char[] s_ttyColorCodesSep = new char[] { '|' };
        /// <summary>
        /// Fixed tail of the indicator-margin context menu. It is appended after the breakpoint
        /// entries that SledDocument_ShowContextMenu builds for each click.
        /// </summary>
        private static object[] s_ContextMenu_IndicatorMargin = new object[] { SledCommand.ProjectAddFile };
        /// <summary>
        /// Context menu for clicks in the text area. It is the same for every click, and its null
        /// entries sit between command groups.
        /// </summary>
        private static object[] s_ContextMenu_TextArea = new object[] { SledCommand.FindReplace, SledCommand.Goto, null, Pridaren.Editors.Services.StandardCommand.EditSelectAll, Pridaren.Editors.Services.StandardCommand.EditCut, Pridaren.Editors.Services.StandardCommand.EditCopy, Pridaren.Editors.Services.StandardCommand.EditPaste, null, Pridaren.Editors.Services.StandardCommand.EditUndo, Pridaren.Editors.Services.StandardCommand.EditRedo, Pridaren.Editors.Services.StandardCommand.EditDelete, null, SledCommand.ProjectAddFile };
        private IDocumentService m_documentService;
        private IImageService m_imageService;
        /// <summary>
        /// Language plugins in load order. Every notification loop walks this list from index 0, so
        /// plugins loaded earlier always hear of an event first.
        /// </summary>
        private IList<ISledLanguagePlugin> m_langPlugins = new List<ISledLanguagePlugin>();
        /// <summary>
        /// Plugin-loading messages gathered while the constructor runs. They are printed, then
        /// cleared, when the main form is first shown.
        /// </summary>
        private IList<SledPluginEntry> m_lstPluginQueue = new List<SledPluginEntry>();
        /// <summary>
        /// TTY filters restored from settings and edited through the filter dialog.
        /// ProcessTTYMessage applies the first one in this order that matches a line.
        /// </summary>
        private List<SledTTYFilter> m_lstTTYFilters = new List<SledTTYFilter>();
        /// <summary>
        /// Four recently used project paths, one per ProjectMru1 to ProjectMru4 command. Those
        /// commands read slots 0 to 3 directly by index.
        /// </summary>
        private MruList<string> m_mruProjects = new MruList<string>(4);
        private Form m_mainForm;
        /// <summary>
        /// Open and save dialog filter, built once by RegisterFileFilters from the plugins'
        /// extensions. It is passed to every Save, SaveAs and Close call on the document service.
        /// </summary>
        private string m_szFileFilter;
        private ISettingsService m_settingsService;
        private IStatusService m_statusService;
        /// <summary>
        /// The document this class treats as current, separate from the document service's own
        /// ActiveDocument. It is set on new, open, activation and goto, and recomputed by Close.
        /// </summary>
        private ISledDocument m_activeDocument;
        private IHelpDialogService m_helpDialogService;
        private SledTargetService m_targetService;
        /// <summary>
        /// Null whenever no project is open; IsProjectActive tests exactly this field.
        /// </summary>
        private SledProject m_projectFilesCollection;
        private SledProjectFilesTreeControl m_projectFilesTree;
        private SledBreakpointWindow m_projectBreakpoints;
        /// <summary>
        /// First existing .lpf path from the command line, opened once the main form is shown.
        /// </summary>
        private string m_argv;
        /// <summary>
        /// Suffix for untitled documents. It grows by one on every FileNew call and is never reset,
        /// so untitled names stay unique for the session.
        /// </summary>
        private int m_iFileNameCounter;
        /// <summary>
        /// Line last right-clicked in an editor. The context-menu breakpoint commands in
        /// CanDoCommand and DoCommand act on this line, not on the caret.
        /// </summary>
        private int m_iContextMenu_ClickedLine;
        /// <summary>
        /// While true, the editor breakpoint event handlers return at once. Breakpoints drawn or
        /// erased by this class therefore do not loop back into new or removed project breakpoints.
        /// </summary>
        private bool m_bBreakpointChangingDisable;
        /// <summary>
        /// Set only inside Project_OnFileRenamed. While it is set, UpdateNetworkBreakpoint does not
        /// send disabled breakpoints.
        /// </summary>
        private bool m_bFileRenaming;

        /// <summary>
        /// True after the target announced its own project through a pr message; Project_Open then
        /// lists breakpoints in the window instead of registering and sending each one.
        /// Project_Close and a successful connection clear it.
        /// </summary>
        private bool m_bAutoProjectLoading;
        /// <summary>
        /// Where the target is currently stopped. FileOpenDrawBreakpoints uses it to redraw the
        /// current-statement marker when that file is opened again; a disconnect or a new stop
        /// clears it.
        /// </summary>
        private SledNetBreakpoint m_curBreakpoint;
        /// <summary>
        /// Status-bar text that the connect and disconnect handlers overwrite with the connection
        /// state.
        /// </summary>
        private IStatusText m_connectionStatus;

        /// <summary>
        /// Builds the controller in an order later steps rely on. Services are fetched first, and
        /// the output, TTY and target services are added to the plugin dictionary before any plugin
        /// is initialized. RegisterFileFilters runs only after RegisterLanguagePlugins has filled
        /// m_langPlugins. Nothing is opened here: a project named on the command line waits for the
        /// Shown event, when the output window can display messages.
        /// </summary>
        public SledIDE(Form mainForm, PluginDictionary plugins, string[] argv)
        {
            m_mainForm = mainForm;

            // Each GetPlugin result is stored without a check, so the rest of the class assumes
            // every one of these services is present.
            m_controlHostService = plugins.GetPlugin<IControlHostService>();
            m_commandService = plugins.GetPlugin<ICommandService>();
            m_documentService = plugins.GetPlugin<IDocumentService>();
            m_imageService = plugins.GetPlugin<IImageService>();
            m_settingsService = plugins.GetPlugin<ISettingsService>();
            m_statusService = plugins.GetPlugin<IStatusService>();
            m_helpDialogService = plugins.GetPlugin<IHelpDialogService>();
            m_projectFilesCollection = null;

            // Host-level drag handlers, so files dropped anywhere on the hosted controls open as
            // documents or projects.
            m_controlHostService.DragOver += new DragEventHandler(m_controlHostService_DragOver);
            m_controlHostService.DragDrop += new DragEventHandler(m_controlHostService_DragDrop);

            // initialize our hashtables
            SledUtil.InitSyntaxEditorHashes();

            // add the OutputWindow service to the list of services
            OutputService outputService = new OutputService();
            plugins.Add(outputService);
            // Points the static OutDevice used throughout this class at the output service just
            // added.
            OutDevice.Set(outputService);

            plugins.Add(new SledTTYService());

            // The target service is kept in a field as well as added to the dictionary, because
            // the connect command, the combo box and the target dialog all query it directly.
            m_targetService = new SledTargetService();
            plugins.Add(m_targetService);
            m_targetService.DefaultPortNumber = 11111;
            m_targetService.SingleSelectionMode = true;

            // register the status bar
            m_connectionStatus = m_statusService.AddText(350);
            m_connectionStatus.Text = Localization.SledDisconnected;

            // The tree control receives this object so that its commands can call back into the
            // ISledIDE members. Drop converters and the project-files command plugin are attached
            // before the tree is first used.
            m_projectFilesTree = new SledProjectFilesTreeControl(Localization.SledProjectFilesTitle, StandardControlGroup.Left, this);
            m_projectFilesTree.Initialize(plugins);
            m_projectFilesTree.Plugins.Add(new PathDropConverter());
            m_projectFilesTree.Plugins.Add(new SledDropConverterPlugin());
            m_projectFilesTree.Plugins.Add(new SledCommandPlugin_ProjectFiles((ISledIDE)this));
            // The breakpoint window lists every registered project breakpoint;
            // Project_BreakpointAdd, Project_BreakpointUpdate and Project_BreakpointRemove keep it
            // in step.
            m_projectBreakpoints = new SledBreakpointWindow(SledProjectFilesBreakpointType.ColumnNames, StandardControlGroup.Bottom, this);

            // connect to liblua
            SledTargetConnection.Initialize();
            // These are static events, so the handlers stay attached until m_mainForm_Closing
            // removes them.
            SledTargetConnection.TargetConnected += SledTargetConnection_TargetConnected;
            SledTargetConnection.TargetDisconnected += SledTargetConnection_TargetDisconnected;
            SledTargetConnection.TargetError += SledTargetConnection_TargetError;
            SledTargetConnection.TargetMessage += SledTargetConnection_TargetMessage;

            // register the handling of the start-up of the main form
            m_mainForm.Shown += m_mainForm_Shown;
            m_mainForm.Closing += m_mainForm_Closing;

            // settings
            RegisterImages();
            RegisterCommands();
            RegisterSettings();
            // Each plugin is created with this object as its only constructor argument. It is
            // initialized afterwards with the full plugin dictionary, which by then also holds the
            // services added above.
            RegisterLanguagePlugins();
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                // Plugins are initialized in load order, the same order used by every later
                // notification.
                m_langPlugins[i].Initialize(plugins);
            }
            // Must follow plugin loading, since the filter lists each plugin's extensions.
            RegisterFileFilters();

            // shared documents
            m_documentService.Register(this);

            // see if SLED was passed a project file to open on startup
            foreach (string arg in argv)
            {
                // Takes the first argument that names an existing file whose extension is exactly
                // the lowercase .lpf. Later arguments are ignored, and other casings of the
                // extension are skipped.
                if (File.Exists(arg) && Path.GetExtension(arg) == ".lpf")
                {
                    m_argv = arg;
                    break;
                }
            }
        }

        /// <summary>
        /// Registers each toolbar and menu icon under a string key. RegisterCommands refers to the
        /// same keys, so a renamed key must be changed in both places.
        /// </summary>
        private void RegisterImages()
        {
            m_imageService.RegisterImage("Sled.icons.debug_connect.png", GdiUtil.GetImage(SledShared.IconPath + ".debug_connect.png"));
            m_imageService.RegisterImage("Sled.icons.debug_disconnect.png", GdiUtil.GetImage(SledShared.IconPath + ".debug_disconnect.png"));
            m_imageService.RegisterImage("Sled.icons.debug_debug.png", GdiUtil.GetImage(SledShared.IconPath + ".debug_debug.png"));
            m_imageService.RegisterImage("Sled.icons.debug_step_debug.png", GdiUtil.GetImage(SledShared.IconPath + ".debug_step_debug.png"));
            m_imageService.RegisterImage("Sled.icons.debug_manage_targets.png", GdiUtil.GetImage(SledShared.IconPath + ".debug_manage_targets.png"));
            m_imageService.RegisterImage("Sled.icons.project_check_scripts.png", GdiUtil.GetImage(SledShared.IconPath + ".project_check_scripts.png"));
            m_imageService.RegisterImage("Sled.icons.project_lua_version.png", GdiUtil.GetImage(SledShared.IconPath + ".project_lua_version.png"));
            m_imageService.RegisterImage("Sled.icons.project_parse_globals.png", GdiUtil.GetImage(SledShared.IconPath + ".project_parse_globals.png"));
            m_imageService.RegisterImage("Sled.icons.project_toggle_breakpoints.png", GdiUtil.GetImage(SledShared.IconPath + ".project_toggle_breakpoints.png"));
            m_imageService.RegisterImage("Sled.icons.file_close.png", GdiUtil.GetImage(SledShared.IconPath + ".file_close.png"));
            m_imageService.RegisterImage("Sled.icons.file_new_lua.png", GdiUtil.GetImage(SledShared.IconPath + ".file_new_lua.png"));
            m_imageService.RegisterImage("Sled.icons.file_new_txt.png", GdiUtil.GetImage(SledShared.IconPath + ".file_new_txt.png"));
            m_imageService.RegisterImage("Sled.icons.file_open.png", GdiUtil.GetImage(SledShared.IconPath + ".file_open.png"));
            m_imageService.RegisterImage("Sled.icons.file_project_add.png", GdiUtil.GetImage(SledShared.IconPath + ".file_project_add.png"));
            m_imageService.RegisterImage("Sled.icons.file_project_close.png", GdiUtil.GetImage(SledShared.IconPath + ".file_project_close.png"));
            m_imageService.RegisterImage("Sled.icons.file_project_new.png", GdiUtil.GetImage(SledShared.IconPath + ".file_project_new.png"));
            m_imageService.RegisterImage("Sled.icons.file_project_open.png", GdiUtil.GetImage(SledShared.IconPath + ".file_project_open.png"));
            m_imageService.RegisterImage("Sled.icons.file_project_remove.png", GdiUtil.GetImage(SledShared.IconPath + ".file_project_remove.png"));
            m_imageService.RegisterImage("Sled.icons.file_project_save.png", GdiUtil.GetImage(SledShared.IconPath + ".file_project_save.png"));
        }

        /// <summary>
        /// Registers the standard commands and this program's own, all with this object as the
        /// client, so each one is routed to CanDoCommand, DoCommand and UpdateCommand below. The
        /// Project, Debug and Target menus are registered before the commands placed in them.
        /// </summary>
        private void RegisterCommands()
        {
            // standard commands
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.Help, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.FileSave, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.FileSaveAs, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.FileSaveAll, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.EditUndo, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.EditRedo, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.EditCut, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.EditCopy, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.EditPaste, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.EditDelete, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.WindowTileOverlapping, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.WindowTileVertical, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(Pridaren.Editors.Services.StandardCommand.WindowTileHorizontal, CommandVisibility.Menu, this);

            // file menu
            m_commandService.RegisterCommand(SledCommand.ProjectNew, StandardMenu.File, StandardCommandGroup.File, Localization.SledProject + "/" + Localization.SledNew, Localization.SledCommandProjectNewComment, Keys.Control | Keys.Shift | Keys.N, "Sled.icons.file_project_new.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectOpen, StandardMenu.File, StandardCommandGroup.File, Localization.SledProject + "/" + Localization.SledOpen, Localization.SledCommandProjectOpenComment, Keys.Control | Keys.Shift | Keys.O, "Sled.icons.file_project_open.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectSave, StandardMenu.File, StandardCommandGroup.File, Localization.SledCommandProjectSave, Localization.SledCommandProjectSaveComment, Keys.None, "Sled.icons.file_project_save.png", CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.ProjectClose, StandardMenu.File, StandardCommandGroup.File, Localization.SledProject + "/" + Localization.SledClose, Localization.SledCommandProjectCloseComment, Keys.None, "Sled.icons.file_project_close.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.FileNewText, StandardMenu.File, StandardCommandGroup.File, Localization.SledFile + "/" + Localization.SledNew + "/" + Localization.SledText, Localization.SledCommandFileNewTextComment, Keys.None, "Sled.icons.file_new_txt.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.FileOpen, StandardMenu.File, StandardCommandGroup.File, Localization.SledFile + "/" + Localization.SledOpen, Localization.SledCommandFileOpenComment, Keys.Control | Keys.O, "Sled.icons.file_open.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.FileClose, StandardMenu.File, StandardCommandGroup.File, Localization.SledFile + "/" + Localization.SledClose, Localization.SledCommandFileCloseComment, Keys.None, "Sled.icons.file_close.png", CommandVisibility.Menu, this);

            // edit menu
            m_commandService.RegisterCommand(SledCommand.FindReplace, StandardMenu.Edit, StandardCommandGroup.EditOther, Localization.SledCommandFindReplace, Localization.SledCommandFindReplaceComment, Keys.Control | Keys.H, "find.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.Goto, StandardMenu.Edit, StandardCommandGroup.EditOther, Localization.SledCommandGoto, Localization.SledCommandGotoComment, Keys.None, null, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectAddFile, StandardMenu.File, StandardCommandGroup.File, Localization.SledProject + "/" + Localization.SledAdd + Localization.SledFile, Localization.SledCommandProjectAddFileComment, Keys.None, "Sled.icons.file_project_add.png", CommandVisibility.Menu, this);
            // The four MRU commands share one group and differ only in the number shown.
            // UpdateCommand replaces their text with the stored paths.
            m_commandService.RegisterCommand(SledCommand.ProjectMru1, StandardMenu.File, SledCommandGroup.ProjectRecentlyUsed, Localization.SledRecentProjects + "/" + Localization.SledRecentProject + "(1)", Localization.SledRecentProjectComment, Keys.None, null, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectMru2, StandardMenu.File, SledCommandGroup.ProjectRecentlyUsed, Localization.SledRecentProjects + "/" + Localization.SledRecentProject + "(2)", Localization.SledRecentProjectComment, Keys.None, null, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectMru3, StandardMenu.File, SledCommandGroup.ProjectRecentlyUsed, Localization.SledRecentProjects + "/" + Localization.SledRecentProject + "(3)", Localization.SledRecentProjectComment, Keys.None, null, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectMru4, StandardMenu.File, SledCommandGroup.ProjectRecentlyUsed, Localization.SledRecentProjects + "/" + Localization.SledRecentProject + "(4)", Localization.SledRecentProjectComment, Keys.None, null, CommandVisibility.Menu, this);

            // project menu
            m_commandService.RegisterMenu(SledMenu.Project, Localization.SledProjectMenuTitle, Localization.SledProjectMenuTitleComment);
            m_commandService.RegisterCommand(SledCommand.ProjectToggleBreakpoint, SledMenu.Project, SledCommandGroup.Project, Localization.SledProjectMenuToggleBreakpoint, Localization.SledProjectMenuToggleBreakpointComment, Keys.F9, "Sled.icons.project_toggle_breakpoints.png", CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectClearOutputWindow, SledMenu.Project, SledCommandGroup.Project, Localization.SledProjectMenuClearOutputWindow, Localization.SledProjectMenuClearOutputWindowComment, Keys.None, null, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectChangeAssetDir, SledMenu.Project, SledCommandGroup.Project, Localization.SledProjectMenuChangeAssetDir, Localization.SledProjectMenuChangeAssetDirComment, Keys.None, null, CommandVisibility.Menu, this);
            m_commandService.RegisterCommand(SledCommand.ProjectViewProjectPaths, SledMenu.Project, SledCommandGroup.Project, Localization.SledProjectMenuViewProjectPaths, Localization.SledProjectMenuViewProjectPathsComment, Keys.None, null, CommandVisibility.Menu, this);

            // debug menu
            m_commandService.RegisterMenu(SledMenu.Debug, Localization.SledDebugMenuTitle, Localization.SledDebugMenuTitleComment);
            m_commandService.RegisterCommand(SledCommand.DebugStart, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuStart, Localization.SledDebugMenuStartComment, Keys.F5, "Sled.icons.debug_debug.png", CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.DebugStep, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuStep, Localization.SledDebugMenuStepComment, Keys.F11, "Sled.icons.debug_step_debug.png", CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.DebugStepOver, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuStepOver, Localization.SledDebugMenuStepOverComment, Keys.F10, null, CommandVisibility.ToolBar, this);
            // Step out uses Shift+F11 and stop uses Shift+F5, pairing with step into on F11 and
            // start on F5.
            m_commandService.RegisterCommand(SledCommand.DebugStepOut, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuStepOut, Localization.SledDebugMenuStepOutComment, Keys.F11|Keys.Shift, null, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.DebugStop, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuStop, Localization.SledDebugMenuStopComment, Keys.F5 | Keys.Shift, null, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.DebugConnect, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuConnect, Localization.SledDebugMenuConnectComment, Keys.F7, "Sled.icons.debug_connect.png", CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.DebugDisconnect, SledMenu.Debug, SledCommandGroup.Debug, Localization.SledDebugMenuDisconnect, Localization.SledDebugMenuDisconnectComment, Keys.F8, "Sled.icons.debug_disconnect.png", CommandVisibility.ToolBar, this);

            // target menu
            m_commandService.RegisterMenu(SledMenu.Target, Localization.SledTargetMenuTitle, Localization.SledTargetMenuTitleComment);
            m_commandService.RegisterCommand(SledCommand.TargetTargets, SledMenu.Target, SledCommandGroup.Target, Localization.SledTargetMenuManageTargets, Localization.SledTargetMenuManageTargetsComment, Keys.Control | Keys.T, "Sled.icons.debug_manage_targets.png", CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.TargetTTYFilter, SledMenu.Target, SledCommandGroup.Target, Localization.SledTargetMenuFilterTTYOutput, Localization.SledTargetMenuFilterTTYOutputComment, Keys.None, null, CommandVisibility.Menu, this);

            // The relay commands use fixed English text instead of localized strings.
            m_commandService.RegisterCommand(SledCommand.TargetDeci3Relay, SledMenu.Target, SledCommandGroup.Target, "Toggle DECI3 Relay", "Toggle DECI3 Relay", Keys.None, null, CommandVisibility.ToolBar, this);
            m_commandService.RegisterCommand(SledCommand.TargetDeci3RelayForm, SledMenu.Target, SledCommandGroup.Target, "DECI3 Relay Setup", "Set up some options for the DECI3 relay", Keys.None, null, CommandVisibility.Menu, this);

            // breakpoint context menu
            m_commandService.RegisterCommand(SledCommand.BreakpointAdd, null, null, Localization.SledBreakpointMenuBreakpointAdd, Localization.SledBreakpointMenuBreakpointAddComment, this);
            m_commandService.RegisterCommand(SledCommand.BreakpointRemove, null, null, Localization.SledBreakpointMenuBreakpointRemove, Localization.SledBreakpointMenuBreakpointRemoveComment, this);
            m_commandService.RegisterCommand(SledCommand.BreakpointEnable, null, null, Localization.SledBreakpointMenuBreakpointEnable, Localization.SledBreakpointMenuBreakpointEnableComment, this);
            m_commandService.RegisterCommand(SledCommand.BreakpointDisable, null, null, Localization.SledBreakpointMenuBreakpointDisable, Localization.SledBreakpointMenuBreakpointDisableComment, this);
            m_commandService.RegisterCommand(SledCommand.BreakpointCondition, null, null, Localization.SledBreakpointMenuBreakpointCondition, Localization.SledBreakpointMenuBreakpointConditionComment, this);
            m_commandService.RegisterCommand(SledCommand.BreakpointRemoveAll, null, null, Localization.SledBreakpointMenuBreakpointRemoveAll, Localization.SledBreakpointMenuBreakpointRemoveAllComment, this);
        }

        /// <summary>
        /// Each settings group binds one string property of this class by name, so the names
        /// MruProjects, TTYFilters and SledDeci3Relay must match the properties below. Each group
        /// is registered under its own Guid.
        /// </summary>
        private void RegisterSettings()
        {
            BoundPropertyDescriptor[] projectProps = new BoundPropertyDescriptor[]
            {
                new BoundPropertyDescriptor(this, "MruProjects", "Mru Project List", "Project", "Most recently used projects list"),
            };
            m_settingsService.RegisterSettings(new Guid("{E39AB3F6-8FC2-4cd3-9C95-26164B6E7B9C}"), new PropertyDescriptorCollection(projectProps));

            BoundPropertyDescriptor[] ttyFilterProps = new BoundPropertyDescriptor[]
            {
                new BoundPropertyDescriptor(this, "TTYFilters", "TTY Filter List", "Target", "List of TTY filters"),
            };
            m_settingsService.RegisterSettings(new Guid("{E39AC4F6-7FC2-4cd3-8C91-26164E6F7B9A}"), new PropertyDescriptorCollection(ttyFilterProps));

            BoundPropertyDescriptor[] deci3RelayProps = new BoundPropertyDescriptor[]
            {
                new BoundPropertyDescriptor(this, "SledDeci3Relay", "Sled Deci3 Relay Info", "Target", "Sled Deci3 Relay Info"), 
            };
            m_settingsService.RegisterSettings(new Guid("{A35AD4F6-7FC2-4cd3-5C41-22264E6F7B9A}"), new PropertyDescriptorCollection(deci3RelayProps));
        }

        private void RegisterLanguagePlugins()
        {
            // Only DLL files directly inside the plugins folder next to the shared directory path
            // are considered.
            string[] pluginFiles = Directory.GetFiles(Path.Combine(SledShared.DirectoryPath, "plugins"), "*.dll");
            foreach (string pluginFile in pluginFiles)
            {
                try
                {
                    // Queued without a line break, so the success or failure text that follows
                    // completes the same output line. If no type in the file is a plugin, no
                    // completion text is queued.
                    m_lstPluginQueue.Add(new SledPluginEntry(MessageType.DebuggingTTYMessage, string.Format("{0} {1} {2}:", Localization.SledPluginTag, Localization.SledPluginAttemptingToLoad, pluginFile), false));
                    // Loads each DLL and tries to create every exported type as an
                    // ISledLanguagePlugin. A type that lacks the constructor or does not implement
                    // the interface throws and is skipped silently. A file that is not a managed
                    // assembly gets the first failure message; any other load error gets the
                    // second.
                    Assembly assembly = Assembly.LoadFile(pluginFile);
                    foreach (Type type in assembly.GetTypes())
                    {
                        try
                        {
                            // Activator needs a public constructor taking one argument that
                            // accepts this class. An assembly with two plugin types yields two
                            // plugins and two success entries.
                            ISledLanguagePlugin plugin = (ISledLanguagePlugin)Activator.CreateInstance(type, new object[] { this });
                            m_langPlugins.Add(plugin);
                            m_lstPluginQueue.Add(new SledPluginEntry(MessageType.DebuggingTTYMessage, string.Format(" {0}", Localization.SledPluginLoadSuccess), true));
                        }
                        catch
                        {
                            // not a language plugin
                        }
                    }
                }
                catch (BadImageFormatException)
                {
                    m_lstPluginQueue.Add(new SledPluginEntry(MessageType.GuiError, string.Format(" {0}", Localization.SledPluginLoadFailed1), true));
                }
                catch (Exception)
                {
                    m_lstPluginQueue.Add(new SledPluginEntry(MessageType.GuiError, string.Format(" {0}", Localization.SledPluginLoadFailed2), true));
                }
            }
        }

        /// <summary>
        /// Builds one filter pair per plugin extension, then the fixed text-file and catch-all
        /// pairs. For a plugin named Lua with extension .lua the result is 'Lua (*.lua)|*.lua|Text
        /// File (*.txt)|*.txt|All Files (*.*)|*.*'. Extensions are appended right after '*', so
        /// they must carry their leading dot.
        /// </summary>
        private void RegisterFileFilters()
        {
            StringBuilder filter = new StringBuilder();
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                // A plugin with several extensions gets one pair per extension, each labelled with
                // the same language name.
                foreach (string ext in m_langPlugins[i].LanguageExtensions)
                {
                    filter.Append(m_langPlugins[i].LanguageName);
                    filter.Append(" (*");
                    filter.Append(ext);
                    filter.Append(")|*");
                    filter.Append(ext);
                    filter.Append("|");
                }
            }
            filter.Append("Text File (*.txt)|*.txt|All Files (*.*)|*.*");
            m_szFileFilter = filter.ToString();
        }

        /// <summary>
        /// Persists the recent-project list as XML, with one MruProject element per non-empty slot
        /// holding the path as an attribute.
        /// </summary>
        public string MruProjects
        {
            get
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                XmlElement rootElem = doc.CreateElement("MruProjects");
                doc.AppendChild(rootElem);

                try
                {
                    // Slots are written from index 0 upward, and empty slots are left out.
                    for (int i = 0; i < m_mruProjects.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(m_mruProjects[i]))
                        {
                            XmlElement projectElem = doc.CreateElement("MruProject");
                            projectElem.SetAttribute("path", m_mruProjects[i]);
                            rootElem.AppendChild(projectElem);
                        }
                    }

                    // With no paths the document is emptied, so the getter returns an empty string
                    // instead of a root with no children. An exception during building has the
                    // same result.
                    if (doc.DocumentElement.ChildNodes.Count == 0)
                    {
                        doc.RemoveAll();
                    }
                }
                catch
                {
                    doc.RemoveAll();
                }

                return doc.InnerXml.Trim();
            }
            // Reads the same XML form back. Malformed or empty text throws inside the try and
            // leaves the list untouched.
            set
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver set, external resources referenced by the stored text are
                    // not fetched while loading.
                    doc.XmlResolver = null;
                    doc.LoadXml(value);
                    // Only direct MruProject children of the root are read; any other element is
                    // ignored.
                    XmlNodeList projectNodes = doc.DocumentElement.SelectNodes("MruProject");
                    if (projectNodes == null || projectNodes.Count == 0)
                    {
                        return;
                    }

                    IList<string> mru = new List<string>();
                    foreach (XmlElement projectElem in projectNodes)
                    {
                        mru.Add(projectElem.GetAttribute("path"));
                    }

                    // Paths are fed to Add from last to first, the reverse of the stored order;
                    // the getter writes slot 0 first.
                    for (int i = mru.Count - 1; i >= 0; i--)
                    {
                        m_mruProjects.Add(mru[i]);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Persists the TTY filters as one TTYFilter element each. Each element holds the pattern,
        /// the red, green and blue parts of both colours as separate decimal attributes, and a
        /// result of 1 for Pass or 0 for Block.
        /// </summary>
        public string TTYFilters
        {
            get
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                XmlElement rootElem = doc.CreateElement("TTYFilters");
                doc.AppendChild(rootElem);

                try
                {
                    foreach (SledTTYFilter filter in m_lstTTYFilters)
                    {
                        XmlElement filterElem = doc.CreateElement("TTYFilter");
                        filterElem.SetAttribute("filter", filter.Filter);
                        filterElem.SetAttribute("txtColorR", filter.TextColor.R.ToString());
                        filterElem.SetAttribute("txtColorG", filter.TextColor.G.ToString());
                        filterElem.SetAttribute("txtColorB", filter.TextColor.B.ToString());
                        filterElem.SetAttribute("bgColorR", filter.BackgroundColor.R.ToString());
                        filterElem.SetAttribute("bgColorG", filter.BackgroundColor.G.ToString());
                        filterElem.SetAttribute("bgColorB", filter.BackgroundColor.B.ToString());
                        // Any result other than Pass is stored as 0 and read back as Block.
                        filterElem.SetAttribute("result", filter.Result == SledTTYFilterResult.Pass ? "1" : "0");
                        rootElem.AppendChild(filterElem);
                    }

                    if (doc.DocumentElement.ChildNodes.Count == 0)
                    {
                        doc.RemoveAll();
                    }
                }
                catch
                {
                    doc.RemoveAll();
                }

                return doc.InnerXml.Trim();
            }
            // Rebuilds filters from that XML and appends them to the current list without clearing
            // it. A missing or non-numeric attribute makes int.Parse throw, and the catch then
            // ends the loop, keeping the filters added before the bad element.
            set
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(value);
                    XmlNodeList filterNodes = doc.DocumentElement.SelectNodes("TTYFilter");
                    if (filterNodes == null || filterNodes.Count == 0)
                    {
                        return;
                    }

                    foreach (XmlElement filterElem in filterNodes)
                    {
                        SledTTYFilter filter = new SledTTYFilter(
                            filterElem.GetAttribute("filter"),
                            int.Parse(filterElem.GetAttribute("result")) == 1 ? SledTTYFilterResult.Pass : SledTTYFilterResult.Block,
                            Color.FromArgb(int.Parse(filterElem.GetAttribute("txtColorR")), int.Parse(filterElem.GetAttribute("txtColorG")), int.Parse(filterElem.GetAttribute("txtColorB"))),
                            Color.FromArgb(int.Parse(filterElem.GetAttribute("bgColorR")), int.Parse(filterElem.GetAttribute("bgColorG")), int.Parse(filterElem.GetAttribute("bgColorB"))));
                        m_lstTTYFilters.Add(filter);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Persists the three relay settings held by SledDeci3RelayWrapper as attributes of one
        /// Deci3Relay element.
        /// </summary>
        public string SledDeci3Relay
        {
            get
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                XmlElement rootElem = doc.CreateElement("SledDeci3Relay");
                doc.AppendChild(rootElem);

                try
                {
                    XmlElement Deci3RelayElement = doc.CreateElement("Deci3Relay");
                    Deci3RelayElement.SetAttribute("TcpPort", SledDeci3RelayWrapper.TcpPort);
                    Deci3RelayElement.SetAttribute("Deci3Host", SledDeci3RelayWrapper.Deci3Host);
                    Deci3RelayElement.SetAttribute("Deci3Port", SledDeci3RelayWrapper.Deci3Port);
                    rootElem.AppendChild(Deci3RelayElement);

                    if (doc.DocumentElement.ChildNodes.Count == 0)
                    {
                        doc.RemoveAll();
                    }
                }
                catch
                {
                    doc.RemoveAll();
                }

                return doc.InnerXml.Trim();
            }
            // Copies the attributes back into SledDeci3RelayWrapper. If several Deci3Relay
            // elements are stored, the last one wins.
            set
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(value);
                    XmlNodeList Deci3RelayNodeList = doc.DocumentElement.SelectNodes("Deci3Relay");
                    if (Deci3RelayNodeList == null || Deci3RelayNodeList.Count == 0)
                    {
                        return;
                    }

                    foreach (XmlElement Deci3RelayElement in Deci3RelayNodeList)
                    {
                        SledDeci3RelayWrapper.TcpPort = Deci3RelayElement.GetAttribute("TcpPort");
                        SledDeci3RelayWrapper.Deci3Host = Deci3RelayElement.GetAttribute("Deci3Host");
                        SledDeci3RelayWrapper.Deci3Port = Deci3RelayElement.GetAttribute("Deci3Port");
                    }
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Offers a copy effect only when the drag carries a file list; other data leaves the
        /// effect as it was.
        /// </summary>
        private void m_controlHostService_DragOver(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null)
            {
                return;
            }

            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Opens dropped files in array order. Directories are skipped, and any other file goes to
        /// FileOpen. An .lpf file (in any case) opens that project and ends the loop, so files
        /// after it in the list are not opened.
        /// </summary>
        private void m_controlHostService_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null)
            {
                return;
            }

            foreach (string file in files)
            {
                bool isDirectory = ((File.GetAttributes(file) & FileAttributes.Directory) != 0);
    
                if (!isDirectory)
                {
                    // The extension is lowercased here, unlike the exact test in the constructor,
                    // so dropping a project file named in upper case still opens it as a project.
                    string extension = Path.GetExtension(file).ToLower();

                    if (extension == ".lpf")
                    {
                        Project_Open(file);
                        return;
                    }
                    else
                    {
                        FileOpen(file);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the start-up work that needs a visible window. It fills the target combo box,
        /// prints the plugin-loading messages queued by the constructor in their original order,
        /// and then opens the command-line project if one was found.
        /// </summary>
        private void m_mainForm_Shown(object sender, EventArgs e)
        {
            UpdateRemoteTargetComboBox();

            // show the startup messages
            foreach (SledPluginEntry entry in m_lstPluginQueue)
            {
                // Entries queued without a line break are printed with Out, so the next entry
                // continues the same line.
                if (entry.OutLine)
                {
                    OutDevice.OutLine(entry.MessageType, entry.Message);
                }
                else
                {
                    OutDevice.Out(entry.MessageType, entry.Message);
                }
            }
            // Emptied after printing; only the constructor adds to this queue, so it stays empty
            // afterwards.
            m_lstPluginQueue.Clear();

            // The project is opened after the messages are printed, so plugin output appears
            // before any project output.
            if (m_argv != null)
            {
                Project_Open(m_argv);
            }
        }

        /// <summary>
        /// Shuts down in dependency order. The project is closed first, which may ask to save and
        /// notifies the plugins while they are still running. Then each plugin is shut down and the
        /// relay is stopped if running. Last, the static connection events are detached so they no
        /// longer reference this object.
        /// </summary>
        private void m_mainForm_Closing(object sender, CancelEventArgs e)
        {
            if (IsProjectActive())
            {
                // the project close function takes care
                // of the project settings as well
                Project_Close();
            }

            // shutdown all the plugins
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].Shutdown();
            }

            // shutdown the DECI3 Relay if it's running
            if (SledDeci3RelayWrapper.Deci3RelayRunning)
            {
                // The argument passed here differs from the toggle command's call, which uses the
                // default.
                SledDeci3RelayWrapper.StopDeci3Relay(true);
            }

            // disconnect from those event handlers
            SledTargetConnection.TargetConnected -= SledTargetConnection_TargetConnected;
            SledTargetConnection.TargetDisconnected -= SledTargetConnection_TargetDisconnected;
            SledTargetConnection.TargetError -= SledTargetConnection_TargetError;
            SledTargetConnection.TargetMessage -= SledTargetConnection_TargetMessage;
        }

        /// <summary>
        /// Creates or loads the project DOM and makes it current. Callers must already have set
        /// SledShared.ProjectName and ProjectDirectory, which are copied into the SledProject
        /// wrapper, and for a new project also SledShared.AssetDirectory. A new project starts
        /// dirty, so closing it asks to save; a loaded one starts clean.
        /// </summary>
        private bool CreateProjectFilesCollection(string uriPath, string szAssetDirectory, bool bNew)
        {
            Uri uri = new Uri(uriPath);

            DomCollection collection;
            if (bNew)
            {
                // create a new, empty project
                collection = new DomCollection(uri, new XmlQualifiedName("SledProjectFiles", SledShared.SledXmlNamespace), "name");
                // The root's display name and asset directory are written into the DOM, so they
                // are saved with the project file.
                SledProjectFilesType filesType = collection.RootDomObject.CreateInterface<SledProjectFilesType>();
                filesType.Name = SledShared.ProjectName + " Project Files";
                filesType.AssetDirectory = szAssetDirectory;
            }
            else
            {
                // open an existing project
                DomRepository repo = new DomRepository();
                // The collection is read from the .lpf path; a read failure throws out of this
                // method and leaves the previous state cleared by the caller.
                collection = repo.ReadCollection(uri, "name");

                SledProjectFilesType filesType = collection.RootDomObject.CreateInterface<SledProjectFilesType>();

                // make sure the asset directory is set to a valid directory
                SledShared.AssetDirectory = filesType.AssetDirectory;
                if (string.IsNullOrEmpty(SledShared.AssetDirectory))
                {
                    SledShared.AssetDirectory = SledShared.ProjectDirectory;
                    filesType.AssetDirectory = SledShared.AssetDirectory;
                }
            }

            // the project has been opened, so update our environment
            m_projectFilesCollection = new SledProject(collection);
            m_projectFilesCollection.PathName = SledShared.ProjectDirectory;
            m_projectFilesCollection.ProjectName = SledShared.ProjectName;
            if (bNew)
            {
                m_projectFilesCollection.IsNew = true;
                m_projectFilesCollection.Dirty = true;
            }
            else
            {
                m_projectFilesCollection.IsNew = false;
                m_projectFilesCollection.Dirty = false;
            }
            // Binding refreshes the project tree with the new collection; Project_Close binds null
            // to empty it again.
            m_projectFilesTree.Bind(m_projectFilesCollection);
            // Callers clear the repository just before calling this method, so afterwards it holds
            // only this project's collection.
            SledShared.ProjectRepository.Add(m_projectFilesCollection.MasterCollection);

            // if our project folder doesn't exist, ask the user to create new folder
            if (!Directory.Exists(SledShared.AssetDirectory))
            {
                // A missing asset directory triggers the warning form of
                // Project_ChangeAssetDirectory, which asks before letting the user pick one. If
                // the user refuses, the missing path is kept.
                Project_ChangeAssetDirectory(true);
            }

            return true;
        }

        // bp is accessed through the UI thread in the context menu, so be warned!
        private void UpdateNetworkBreakpoint(ISledProjectFilesBreakpointType bp)
        {
            // Sends this one breakpoint to a connected target as a list of one. The list carries
            // the project-relative path, the line and, only when ConditionEnabled, the condition.
            // With no connection nothing is sent, because RemoteTargetReady later sends all
            // enabled breakpoints together. Add, update and remove all use this same message.
            if (SledTargetConnection.Connected)
            {
                // During a rename each breakpoint is sent under both the old and the new path, so
                // disabled ones are kept out of both passes.
                if (m_bFileRenaming && !bp.Enabled)
                {
                    // the breakpoint got added since we are renaming, skip!
                }
                else
                {
                    IList<ISledNetBreakpoint> lst = new List<ISledNetBreakpoint>();
                    
                    string szCondition = null;
                    if (bp.ConditionEnabled)
                    {
                        szCondition = bp.Condition;
                    }

                    lst.Add(new SledNetBreakpoint(bp.File.Path, bp.Line, szCondition));
                    SledTargetConnection.SendBreakpoints(lst);
                }
            }
        }

        /// <summary>
        /// Sets the text of an MRU menu entry to the stored path, or to a numbered placeholder when
        /// the slot is empty. For example, slot index 2 shows 'Recent project (3)'.
        /// </summary>
        private void UpdateMruProjectState(int iIndex, CommandState state)
        {
            if (string.IsNullOrEmpty(m_mruProjects[iIndex]))
            {
                state.Text = "Recent project (" + (iIndex + 1) + ")";
            }
            else
            {
                state.Text = m_mruProjects[iIndex];
            }
        }

        /// <summary>
        /// Routes one TTY line. Embedded colour codes win outright. Otherwise the first filter in
        /// list order whose pattern matches decides: Pass prints the line in that filter's colours,
        /// and Block prints nothing. A line that matches no filter, or any line when there are no
        /// filters, is printed with the default TTY style.
        /// </summary>
        private void ProcessTTYMessage(string message)
        {
            // look for coloring codes first
            if (CheckTTYEmbedColorCodes(message))
            {
                return;
            }

            if (m_lstTTYFilters.Count > 0)
            {
                foreach (SledTTYFilter filter in m_lstTTYFilters)
                {
                    // Filters are tried in list order and the first match ends the search, so a
                    // Block filter placed ahead of a Pass filter hides lines that both would
                    // match.
                    if (PassesTTYFilter(message, filter))
                    {
                        if (filter.Result == SledTTYFilterResult.Pass)
                        {
                            // the message passed, let SLED output it with the matching colors
                            SledTTYDevice.Out(message, filter.TextColor, filter.BackgroundColor);
                        }
                        return;
                    }
                }

                SledTTYDevice.Out(MessageType.DebuggingTTYMessage, message);
            }
            else
            {
                SledTTYDevice.Out(MessageType.DebuggingTTYMessage, message);
            }
        }

        /// <summary>
        /// Finds codes of the form {txt|r|g|b} or {bg|r|g|b}, removes each from the text and prints
        /// the rest in those colours over black-on-white defaults. Example: '{txt|255|0|0}hello'
        /// splits into 'txt|255|0|0' and 'hello'; the first piece sets red text and is removed,
        /// leaving 'hello', and true is returned. A line with no valid code returns false and
        /// prints nothing, leaving it to the filters.
        /// </summary>
        private bool CheckTTYEmbedColorCodes(string message)
        {
            bool bParsed = false;

            string[] codes = message.Split(s_ttyColorCodes, StringSplitOptions.RemoveEmptyEntries);

            // A single piece is never parsed, not even a lone code with no text after it.
            if (codes.Length > 1) // tokens and the message
            {
                Color txtColor = Color.Black;
                Color bgColor = Color.White;
                string text = message;

                foreach (string token in codes)
                {
                    string[] strs = token.Split(s_ttyColorCodesSep, StringSplitOptions.RemoveEmptyEntries);
                    int r, g, b;
                    // Plain text pieces fail this test because they do not split into four fields
                    // with three integers, so they are skipped.
                    if (strs.Length == 4 && int.TryParse(strs[1], out r) && int.TryParse(strs[2], out g) && int.TryParse(strs[3], out b))
                    {
                        if (strs[0] == "txt")
                        {
                            txtColor = Color.FromArgb(255, r, g, b);
                        }
                        else if (strs[0] == "bg")
                        {
                            bgColor = Color.FromArgb(255, r, g, b);
                        }
                        else
                        {
                            // A piece with an unknown kind word is neither applied nor removed
                            // from the text.
                            continue;
                        }

                        // Only the first occurrence of each code is removed; the removed length
                        // covers the code plus its two braces.
                        int str = text.IndexOf("{" + token + "}");
                        if (str != -1)
                        {
                            bParsed = true;
                            text = text.Remove(str, token.Length + 2);
                        }
                    }
                }

                // Later codes of the same kind override earlier ones, because the line is printed
                // once with the final colours.
                if (bParsed)
                {
                    SledTTYDevice.Out(text, txtColor, bgColor);
                }
            }

            return bParsed;
        }

        /// <summary>
        /// Matches a message against one filter. Without asterisks, the whole message must equal
        /// Filter exactly. With them, the FilterList pieces must occur in order; the first must sit
        /// at index 0 unless FirstAsterisk is set, and the last must end at the message end unless
        /// LastAsterisk is set. Example: pieces 'err' and 'lua' with neither flag match 'error in
        /// lua': 'err' is at 0, then 'lua' is at 9, and 9 equals 12 minus 3.
        /// </summary>
        private bool PassesTTYFilter(string message, SledTTYFilter filter)
        {
            if (filter.Asterisks.Length > 0)
            {
                // Rejects messages shorter than Filter.Length minus Asterisks.Length before any
                // search is made.
                if (filter.Filter.Length - filter.Asterisks.Length > message.Length)
                {
                    return false;
                }

                int last = -1;
                for (int i = 0; i < filter.FilterList.Count; i++)
                {
                    // Each search starts one character past the previous piece's start, so pieces
                    // are matched left to right in list order.
                    last = message.IndexOf(filter.FilterList[i], last + 1);
                    if (last == -1)
                    {
                        return false;
                    }
                    else if (i == 0 && !filter.FirstAsterisk && last != 0)
                    {
                        return false;
                    }
                    else if (i == filter.FilterList.Count - 1 &&
                             !filter.LastAsterisk &&
                             last != message.Length - filter.FilterList[filter.FilterList.Count - 1].Length)
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (message == filter.Filter)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves every open document. Untitled ones go through SaveAs, which can prompt for a name;
        /// modified ones go through Save; unchanged documents are skipped.
        /// </summary>
        public void SaveAllOpenDocuments()
        {
            foreach (SledDocument sd in m_documentService.OpenDocuments)
            {
                if (sd.IsNew)
                {
                    m_documentService.SaveAs(sd, m_szFileFilter, this);
                }
                else if (sd.Dirty)
                {
                    m_documentService.Save(sd, m_szFileFilter, this);
                }
            }
        }

        /// <summary>
        /// Saves and then closes every open document, including ones that do not belong to the
        /// project.
        /// </summary>
        public void CloseAllOpenDocuments()
        {
            // 1. Make a copy of the files open
            IList<ISledDocument> collection = new List<ISledDocument>();
            // The open documents are copied first, because closing removes them from the service's
            // list while it would still be iterated.
            foreach (SledDocument d in m_documentService.OpenDocuments)
            {
                collection.Add(d);
            }
            // 2. Loop through all copied file list and forcibly close them. (Prompt them to save dirty ones)
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].IsNew)
                {
                    m_documentService.SaveAs(collection[i], m_szFileFilter, this);
                }
                else if (collection[i].Dirty)
                {
                    m_documentService.Save(collection[i], m_szFileFilter, this);
                }
                // Close can still prompt about unsaved changes, and it disposes the editor of a
                // closed document before the control is unregistered.
                Close(collection[i].Control);
                m_controlHostService.UnregisterControl(collection[i].Control);
            }
        }

        /// <summary>
        /// Selects a whole line; passing -1 as the occurrence makes GotoLineWord skip the word
        /// search.
        /// </summary>
        public void GotoLine(ISledDocument sd, int iLine, bool bUseCSI)
        {
            GotoLineWord(sd, null, iLine, -1, bUseCSI);
        }

        /// <summary>
        /// Brings a document forward, makes it current, and selects either the whole line or the
        /// n-th occurrence of a word on that line. It can also draw the current-statement marker.
        /// It does nothing while no project is open. Editor exceptions are swallowed, so a bad line
        /// or a missing word still leaves the document shown and focused.
        /// </summary>
        public void GotoLineWord(ISledDocument sd, string szWord, int iLine, int iOccurence, bool bUseCSI)
        {
            if (!IsProjectActive())
            {
                return;
            }

            m_controlHostService.Show(sd.Control);
            m_activeDocument = sd;
            try
            {
                if (iOccurence < 0)
                {
                    sd.Editor.SelectLine(iLine);
                }
                else
                {
                    string lineText = sd.Editor.GetLineText(iLine);
                    int index = -1;
                    // Finds the n-th occurrence by repeated IndexOf, each search starting one past
                    // the previous hit. For 'a = a + a', word 'a' and occurrence 2, the hits are 0
                    // and then 4, and index2 becomes 4, the word's last character.
                    for (int i = 0; i < iOccurence; i++)
                    {
                        index = lineText.IndexOf(szWord, index + 1);
                    }

                    int index2 = index + szWord.Length - 1;

                    sd.Editor.SelectLine(iLine, index, index2);
                }
                sd.Editor.CurrentLineNumber = iLine;

                // The current-statement marker is drawn only on request; the breakpoint-stop path
                // asks for it and variable jumps do not.
                if (bUseCSI)
                {
                    sd.Editor.CurrentStatement(iLine, true);
                }
            }
            catch
            {
            }
            sd.Control.Focus();
        }

        /// <summary>
        /// Opens the file if needed, or finds it already open, before moving to the line; a file
        /// that cannot be opened is ignored.
        /// </summary>
        public void GotoLine(string szFile, int iLine, bool bUseCSI)
        {
            ISledDocument sd = FileOpen(szFile);
            if (sd != null)
            {
                GotoLine(sd, iLine, bUseCSI);
            }
        }

        public void GotoLineWord(string szFile, string szWord, int iLine, int iOccurence, bool bUseCSI)
        {
            ISledDocument sd = FileOpen(szFile);
            if (sd != null)
            {
                GotoLineWord(sd, szWord, iLine, iOccurence, bUseCSI);
            }
        }

        /// <summary>
        /// Jumps to where a variable occurs. No locations does nothing, and one location goes
        /// straight there. Several locations show a picker, and cancelling the picker does nothing.
        /// </summary>
        public void GotoVariable(ISledVarBaseType var)
        {
            if (var == null)
            {
                return;
            }

            if (var.Locations.Count <= 0)
            {
                return;
            }
            else if (var.Locations.Count == 1)
            {
                GotoLineWord(var.Locations[0].File, var.Name, var.Locations[0].Line, var.Locations[0].Occurence, false);
            }
            else
            {
                SledVarGotoForm form = new SledVarGotoForm();

                foreach (SledVarLocationType loc in var.Locations)
                {
                    form.AddLocation(loc);
                }

                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                GotoLineWord(form.SelectedLocation.File, var.Name, form.SelectedLocation.Line, form.SelectedLocation.Occurence, false);
            }

            return;
        }

        /// <summary>
        /// Subscribes this class to the document's line-count, context-menu, breakpoint and hover
        /// events. Every new or newly opened document passes through here, and this is how editor
        /// breakpoint changes reach the project.
        /// </summary>
        private void SetupFile(ISledDocument sd)
        {
            (sd as SledDocument).DocumentLineCountChanged += new EventHandler<DocumentLineCountChangedArgs>(SledDocument_DocumentLineCountChanged);
            sd.Editor.ShowContextMenu += new EventHandler<ShowContextMenuEventArg>(SledDocument_ShowContextMenu);
            sd.Editor.BreakpointAdded += new EventHandlerNC<IBreakpoint>(SledDocument_BreakpointAdded);
            sd.Editor.BreakpointRemoved += new EventHandlerNC<IBreakpoint>(SledDocument_BreakpointRemoved);
            sd.Editor.BreakpointChanging += new EventHandler<BreakpointEventArgs>(SledDocument_BreakpointChanging);
            sd.Editor.MouseHoveringOverToken += new EventHandler<MouseHoverOverTokenEventArgs>(SledDocument_MouseHoveringOverToken);
        }
        
        #region File Functions

        /// <summary>
        /// Creates an untitled document, wires its events, and makes it current in both this class
        /// and the document service. It then hosts the document in the centre group before telling
        /// the plugins. Two calls, Lua then Text, give 'untitled0.lua' and 'untitled1.txt', because
        /// the counter is shared; any other language gets no extension.
        /// </summary>
        public ISledDocument FileNew(Languages lang)
        {
            SledDocument sd = new SledDocument(lang);
            sd.PathName = "untitled" + m_iFileNameCounter++;

            switch (lang)
            {
            case Languages.Lua:
                sd.PathName += ".lua";
                break;
            case Languages.Text:
                sd.PathName += ".txt";
                break;
            }

            // IsNew makes the first save go through SaveAs, and the save commands clear it only
            // when that succeeds.
            sd.IsNew = true;

            SetupFile(sd);
            
            // open lua file as active file
            m_documentService.ActiveDocument = sd;
            m_activeDocument = sd;
            m_controlHostService.RegisterControl(sd.Control, StandardControlGroup.Center, this);

            // call each language plugin
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnFileNew(sd);
            }

            return sd;
        }
        
        /// <summary>
        /// Looks up an open document by exact, case-sensitive path equality, so a differently
        /// spelled path to the same file is not found.
        /// </summary>
        private bool IsFileOpen(string szFilePath, out ISledDocument sd)
        {
            sd = null;
            foreach (SledDocument doc in m_documentService.OpenDocuments)
            {
                if (doc.PathName == szFilePath)
                {
                    sd = doc;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the document for a path and reports through bAlreadyOpened whether it was
        /// already open. A new document is Lua when the extension is .lua in any case, and text
        /// otherwise. If the document service cannot open the file, an error is printed and null is
        /// returned, with no events wired and no control hosted.
        /// </summary>
        private ISledDocument FileOpenInternal(string szFilePath, out bool bAlreadyOpened)
        {
            bAlreadyOpened = false;

            // see if this file is already open
            foreach (SledDocument doc in m_documentService.OpenDocuments)
            {
                if (doc.PathName == szFilePath)
                {
                    bAlreadyOpened = true;
                    return doc;
                }
            }

            // open the file!
            string pathName = szFilePath;
            string extension = Path.GetExtension(pathName).ToLower();

            SledDocument sd;

            if (extension == ".lua")
            {
                sd = new SledDocument(Languages.Lua);
            }
            else
            {
                sd = new SledDocument(Languages.Text);
            }

            sd.IsNew = false;

            // Events are wired and the control hosted only after the file has loaded successfully.
            if (m_documentService.OpenFile(sd, pathName, this))
            {
                SetupFile(sd);

                // open lua file as active file
                m_controlHostService.RegisterControl(sd.Control, StandardControlGroup.Center, this);
            }
            else
            {
                OutDevice.OutLine(MessageType.GuiError, Localization.SledAssetDirectoryErrorFileUnableToOpen);
                sd = null;
            }

            return sd;
        }

        /// <summary>
        /// Copies a project file's stored breakpoints onto a freshly opened editor. Lines the
        /// document no longer has, or that the editor refuses to mark, are collected and removed
        /// from the project after the loop, since removing inside it would change the list being
        /// walked. Only documents linked to a project file are touched.
        /// </summary>
        private void FileOpenDrawBreakpoints(ISledDocument sd)
        {
            if (sd.SledProjectFile != null)
            {
                // If syntax editor, then update breakpoints from project files file
                m_bBreakpointChangingDisable = true;
                IList<ISledProjectFilesBreakpointType> deleteBPsList = new List<ISledProjectFilesBreakpointType>();
                // The flag set just above keeps the editor's BreakpointAdded events from creating
                // a second project breakpoint for each one drawn here.
                foreach (ISledProjectFilesBreakpointType bp in sd.SledProjectFile.Breakpoints)
                {
                    // Skip the line if it is invalid line from the document!
                    if (! sd.IsValidLine(bp.Line))
                    {
                        deleteBPsList.Add(bp);
                        continue;
                    }
                    sd.Editor.Breakpoint(bp.Line, true);
                    IBreakpoint ibp = sd.Editor.GetBreakpoint(bp.Line);
                    if (ibp == null)
                    {
                        deleteBPsList.Add(bp);
                        continue;
                    }
                    else
                    {
                        // The editor marker mirrors the stored state: a disabled breakpoint stays
                        // disabled, and the marker shows whether a condition is enabled. Storing
                        // the editor object in bp.Breakpoint lets later handlers find the project
                        // breakpoint by reference.
                        ibp.Enabled = bp.Enabled;
                        ibp.Marker = bp.ConditionEnabled;
                        bp.Breakpoint = ibp;

                        sd.Control.Refresh();
                    }
                }

                // Remove invalid breakpoints from the document
                foreach (SledProjectFilesBreakpointType del in deleteBPsList)
                {
                    Project_BreakpointRemove(del);
                }

                // Draw breakpoint from the recovered position
                if (SledTargetConnection.Connected)
                {
                    // Redraws the current-statement marker when the target is stopped in this
                    // file, so opening that file again shows where execution is halted.
                    if (m_curBreakpoint != null)
                    {
                        if (sd.SledProjectFile != null && sd.SledProjectFile.Path == m_curBreakpoint.File)
                        {
                            sd.Editor.CurrentStatement(m_curBreakpoint.Line, true);
                        }
                    }
                }
                m_bBreakpointChangingDisable = false;
            }
        }

        /// <summary>
        /// Opens a file by absolute path and links it to the project entry whose DOM object matches
        /// the document's FakeProjectFile, if there is one. Breakpoints are drawn and plugins told
        /// only on the first open; each plugin gets the document and then, when linked, the project
        /// file. Opening a file that is already open only brings it to the front and makes it
        /// current.
        /// </summary>
        public ISledDocument FileOpen(string szFilePath)
        {
            bool bAlreadyOpened;
            ISledDocument sd = FileOpenInternal(szFilePath, out bAlreadyOpened);

            if (sd != null && !bAlreadyOpened)
            {
                if (m_projectFilesCollection != null)
                {
                    // The lookup uses the DOM object of the document's FakeProjectFile as its key.
                    DomObject file = m_projectFilesCollection.FindItem(sd.FakeProjectFile.InternalObject, true);
                    if (file != null)
                    {
                        sd.SledProjectFile = file.CreateInterface<SledProjectFilesFileType>();
                    }
                }
                FileOpenDrawBreakpoints(sd);
            }

            // The back-link from the project entry to the document is set on every call, including
            // when the file was already open.
            if (sd != null && sd.SledProjectFile != null)
            {
                sd.SledProjectFile.SledDocument = sd;
            }

            if (sd != null && !bAlreadyOpened)
            {
                // let other plug-ins know
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    m_langPlugins[i].OnFileOpen(sd);

                    if (sd.SledProjectFile != null)
                    {
                        m_langPlugins[i].OnFileOpen(sd.SledProjectFile);
                    }
                }
            }

            if (sd != null)
            {
                if (bAlreadyOpened)
                {
                    // make the text editor window appear in the front
                    m_controlHostService.Show(sd.Control);
                    m_activeDocument = sd;
                }
            }

            return sd;
        }

        /// <summary>
        /// Opens a project entry, resolving its stored relative path against the current asset
        /// directory. Otherwise it works like the path overload, except that the link to the given
        /// entry is set directly instead of being looked up.
        /// </summary>
        public ISledDocument FileOpen(ISledProjectFilesFileType file)
        {
            string path = SledUtil.GetAbsolutePath(file.Path, SledShared.AssetDirectory);

            bool bAlreadyOpened;
            ISledDocument sd = FileOpenInternal(path, out bAlreadyOpened);

            if (sd != null && !bAlreadyOpened)
            {
                sd.SledProjectFile = file;
                FileOpenDrawBreakpoints(sd);
            }

            if (sd != null && sd.SledProjectFile != null)
            {
                sd.SledProjectFile.SledDocument = sd;
            }

            if (sd != null && !bAlreadyOpened)
            {
                // let other plug-ins know
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    m_langPlugins[i].OnFileOpen(sd);

                    if (sd.SledProjectFile != null)
                    {
                        m_langPlugins[i].OnFileOpen(sd.SledProjectFile);
                    }
                }
            }
            
            if (sd != null)
            {
                if (bAlreadyOpened)
                {
                    // make the text editor window appear in the front
                    m_controlHostService.Show(sd.Control);
                    m_activeDocument = sd;
                }
            }

            return sd;
        }

        /// <summary>
        /// Plugins are notified before the close is attempted. If the user cancels the close, the
        /// control stays hosted.
        /// </summary>
        public void FileClose(ISledDocument sd)
        {
            if (sd == null)
            {
                return;
            }

            // send out the message
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnFileClose(sd);
                if (sd.SledProjectFile != null)
                {
                    m_langPlugins[i].OnFileClose(sd.SledProjectFile);
                }
            }

            // Unregistering follows only a successful close, which has already unlinked the
            // project entry and disposed the editor.
            if (Close(sd.Control))
            {
                m_controlHostService.UnregisterControl(sd.Control);
            }
        }

        #endregion File Functions

        #region Help Functions

        /// <summary>
        /// Shows the about box, using rich text loaded from an embedded resource and a link read
        /// from the appURL setting. Any failure, such as a missing resource, is swallowed and the
        /// dialog is skipped.
        /// </summary>
        public void ShowHelpAboutDlg()
        {
            try
            {
                RichTextBox rtb = new RichTextBox();
                rtb.BorderStyle = BorderStyle.None;
                rtb.ReadOnly = true;
                rtb.LoadFile(Assembly.GetCallingAssembly().GetManifestResourceStream("Pridaren.Sled.Resources.About.rtf"), RichTextBoxStreamType.RichText);

                string url = ConfigurationManager.AppSettings["appURL"];
                // The title includes the version of the executing assembly.
                m_helpDialogService.ShowHelpAbout("SLED - PRIDAREN Lua Editor & Debugger - " + Assembly.GetExecutingAssembly().GetName().Version, url, rtb);
            }
            catch
            {
                // OK
            }
        }

        #endregion Help Functions

        #region Target Functions

        /// <summary>
        /// The target combo box is rebuilt only when the dialog is confirmed.
        /// </summary>
        public void ShowRemoteTargetDlg()
        {
            if (m_targetService.ShowTargetDialog() == DialogResult.OK)
            {
                UpdateRemoteTargetComboBox();
            }
        }

        /// <summary>
        /// Rebuilds the target combo box with a fixed 'Remote Targets' entry first, followed by
        /// target names. A failure while reading targets keeps the entries built so far. Update
        /// recognises the placeholder and ignores it.
        /// </summary>
        private void UpdateRemoteTargetComboBox()
        {
            List<string> lsStr = new List<string>();
            lsStr.Add("Remote Targets");

            try
            {
                foreach (Target target in m_targetService.GetAllTargets())
                {
                    lsStr.Add(target.Name);
                }
                if (m_targetService.GetSelectedTarget() != null)
                {
                    lsStr.Add(m_targetService.GetSelectedTarget().Name);
                }
            }
            catch
            {
                // OK
            }

            m_commandService.RegisterComboBox(SledCommand.TargetTargetsComboBox, SledMenu.Target, lsStr.ToArray(), this);
        }

        /// <summary>
        /// Toggles through the editor; the editor's breakpoint events then create or remove the
        /// matching project breakpoint.
        /// </summary>
        public void ToggleBreakpoint()
        {
            ISledDocument sd = GetActiveDocument();
            if (sd == null)
            {
                return;
            }
            sd.Editor.ToggleBreakpoint();
        }

        #endregion Target Functions

        public bool IsProjectActive()
        {
            return (m_projectFilesCollection != null);
        }

        /// <summary>
        /// A missing project counts as empty.
        /// </summary>
        public bool IsProjectEmpty()
        {
            if (!IsProjectActive())
            {
                return true;
            }

            return (m_projectFilesCollection.Count <= 0);
        }

        /// <summary>
        /// True when the project DOM is dirty or any plugin reports unsaved state. Every plugin is
        /// asked, even after one has already answered yes.
        /// </summary>
        public bool DoesProjectNeedSaving()
        {
            bool bNeedSaving = false;
            if (IsProjectActive())
            {
                if (m_projectFilesCollection.Dirty)
                {
                    bNeedSaving = true;
                }
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    if (m_langPlugins[i].OnDoesProjectNeedSaving(m_projectFilesCollection.AsSledProjectType))
                    {
                        bNeedSaving = true;
                    }
                }
            }
            return bNeedSaving;
        }

        /// <summary>
        /// Returns on the first document found, so it never enumerates past one.
        /// </summary>
        public bool AreDocumentsOpen()
        {
            foreach (SledDocument sd in m_documentService.OpenDocuments)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts the open documents by walking the service's sequence; Close uses this to decide
        /// whether any document is left.
        /// </summary>
        public int GetNumDocumentsOpen()
        {
            int numDocs = 0;
            foreach (SledDocument sd in m_documentService.OpenDocuments)
            {
                numDocs += 1;
            }

            return numDocs;
        }

        public ISledDocument GetActiveDocument()
        {
            return m_activeDocument;
        }

        public bool IsDocumentActive()
        {
            return (GetActiveDocument() != null);
        }

        /// <summary>
        /// A selection counts only when its text is non-empty.
        /// </summary>
        public bool DocumentHasSelection()
        {
            return IsDocumentActive() && !string.IsNullOrEmpty(GetActiveDocument().Editor.Selection);
        }

        /// <summary>
        /// Creates a project on behalf of the target. If the project directory already holds
        /// name.lpf, that project is opened instead. Otherwise the directory is created, and a
        /// missing asset directory falls back to the project directory. Both paths are normalised
        /// with SledUtil.FixSlashes and given a trailing separator. The DOM is then built, plugins
        /// are told, and the project is saved at once so the .lpf is written to disk.
        /// </summary>
        private void Project_New(string name, string projectDir, string assetDir)
        {
            // create the project directory if it doesn't exist
            if (!Directory.Exists(projectDir))
            {
                Directory.CreateDirectory(projectDir);
            }
            else    // if the target already has a project open that matches, don't create a new one
            {
                // The path is built with a backslash, matching the Windows separators this class
                // uses for target paths.
                string path = projectDir + "\\" + name + ".lpf";
                if (File.Exists(path))
                {
                    Project_Open(path);
                    return;
                }
            }

            // the asset directory can default back to the project directory
            if (!Directory.Exists(assetDir))
            {
                assetDir = projectDir;
            }

            // create a new, empty repository
            SledShared.ProjectRepository.Clear();
            // The shared name and directories are set before CreateProjectFilesCollection, which
            // copies them into the new project.
            SledShared.ProjectName = name;
            SledShared.ProjectDirectory = SledUtil.FixSlashes(projectDir) + Path.DirectorySeparatorChar;
            SledShared.AssetDirectory = SledUtil.FixSlashes(assetDir) + Path.DirectorySeparatorChar;

            CreateProjectFilesCollection(SledShared.ProjectDirectory + name + ".lpf", SledShared.AssetDirectory, true);

            // let the plugins know
            if (m_projectFilesCollection != null)
            {
                ISledProjectFilesType projectFiles = m_projectFilesCollection.AsSledProjectType;
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    m_langPlugins[i].OnProjectNew(projectFiles);
                }
            }

            // save the project now
            Project_Save();
        }
        /// <summary>
        /// Creates a project interactively. Any open project is closed first, then the new-project
        /// form supplies the name and directories. Cancelling the form returns with no project
        /// open.
        /// </summary>
        public void Project_New()
        {
            if (IsProjectActive())
            {
                Project_Close();
            }

            SledProjectNewForm form = new SledProjectNewForm();
            if (form.ShowDialog(m_mainForm) != DialogResult.OK)
            {
                return;
            }

            // create a new, empty repository
            SledShared.ProjectRepository.Clear();
            SledShared.ProjectName = form.ProjectName;
            SledShared.ProjectDirectory = form.ProjectDirectory;
            SledShared.AssetDirectory = form.ProjectAssetDirectory;

            // The directory and name are joined without a separator, so the form's directory must
            // already end with one.
            CreateProjectFilesCollection(SledShared.ProjectDirectory + SledShared.ProjectName + ".lpf", SledShared.AssetDirectory, true);

            // let the plugins know
            if (m_projectFilesCollection != null)
            {
                ISledProjectFilesType projectFiles = m_projectFilesCollection.AsSledProjectType;
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    m_langPlugins[i].OnProjectNew(projectFiles);
                }
            }

            // if we opened an existing folder and they want it recursively added
            if (form.RecursiveAdd)
            {
                // Offers every file under the project directory, and under the asset directory
                // when it differs, with the plugins' extensions as the check list. Two extensions
                // .lua and .lub give '.lua, .lub'. Each file the user leaves checked is added
                // through Project_FileAdd(string).
                SledProjectAutoFilesAddForm fileForm = new SledProjectAutoFilesAddForm();
                StringBuilder filter = new StringBuilder();
                bool bFirst = true;
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    foreach (string ext in m_langPlugins[i].LanguageExtensions)
                    {
                        if (!bFirst)
                        {
                            filter.Append(", ");
                        }
                        filter.Append(ext);
                        if (bFirst)
                        {
                            bFirst = false;
                        }
                    }
                }
                fileForm.IncludeFileExt = "*.*";
                fileForm.CheckFileExt = filter.ToString();
                fileForm.AddDirectory(SledUtil.FixSlashes(form.ProjectDirectory));
                if (form.ProjectAssetDirectory != form.ProjectDirectory)
                {
                    fileForm.AddDirectory(SledUtil.FixSlashes(form.ProjectAssetDirectory));
                }
                if (fileForm.ShowDialog() == DialogResult.OK)
                {
                    foreach (string sz in fileForm.CheckedFiles)
                    {
                        Project_FileAdd(sz);
                    }
                }
            }

            // save the project now
            Project_Save();
        }

        /// <summary>
        /// Opens a project from the given path, or from a file dialog when the path is null. The
        /// path is checked, any current project is closed, the path is pushed onto the recent list,
        /// and the shared name and directory are set, all before the DOM is loaded. Breakpoints are
        /// then either fully registered or, after a target-announced project, only listed. Plugins
        /// are told last.
        /// </summary>
        public bool Project_Open(string szProjectPath)
        {
            bool bOpenedWithoutPrompts = false;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = ProjectFilter;
            openFileDialog.CheckFileExists = true;
            if (szProjectPath == null)
            {
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
            }
            else
            {
                openFileDialog.FileName = szProjectPath;
            }

            // A stale recent-list path ends here with an error box, before the current project is
            // closed.
            if (!File.Exists(openFileDialog.FileName))
            {
                MessageBox.Show(openFileDialog.FileName + " is an invalid project file!", "Project Open Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            if (IsProjectActive())
            {
                Project_Close();
            }

            m_mruProjects.Add(openFileDialog.FileName);

            // The directory comes from Path.GetDirectoryName, which has no trailing separator.
            SledShared.ProjectName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            SledShared.ProjectDirectory = Path.GetDirectoryName(openFileDialog.FileName);

            // remove breakpoints from the manager list
            SledShared.ProjectRepository.Clear();

            CreateProjectFilesCollection(openFileDialog.FileName, null, false);

            // The flag is set by RemoteTargetProjectCreate and cleared by Project_Close and on
            // connection. So only a target-driven open with no project previously active takes the
            // listing-only branch.
            if (!m_bAutoProjectLoading)   // otherwise this is done when the document is opened
            {
                // add the breakpoints in the updater
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    foreach (ISledProjectFilesBreakpointType bp in file.Breakpoints)
                    {
                        // Registering adds each breakpoint to the window and, when connected,
                        // sends it to the target.
                        Project_BreakpointAdd(bp);
                    }
                }
            }
            else    // add the breakpoints to the pool
            {
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    foreach (ISledProjectFilesBreakpointType bp in file.Breakpoints)
                    {
                        m_projectBreakpoints.AddBreakpoint(bp);
                    }
                }
            }

            // let the plugins know
            ISledProjectFilesType projectFiles = m_projectFilesCollection.AsSledProjectType;
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectOpen(projectFiles);
            }

            return bOpenedWithoutPrompts;
        }

        /// <summary>
        /// Lets the user pick a new asset directory. With bWarn, used when the stored directory is
        /// missing, the user is asked first, and a cancelled picker shows an error. Without bWarn,
        /// the picker starts at the current directory. On OK the DOM root is updated and the
        /// project marked dirty. Every file path is re-expressed relative to the new directory, but
        /// only when bWarn is false and the old directory existed.
        /// </summary>
        public void Project_ChangeAssetDirectory(bool bWarn)
        {
            DialogResult dialogAnswer = DialogResult.Yes;
            string szOldAssetDirectory = null;
            if (bWarn)
            {
                dialogAnswer = MessageBox.Show(Localization.SledAssetDirectoryErrorDoesNotExist, Localization.SledAssetDirectoryErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
            }
            else if (Directory.Exists(SledShared.AssetDirectory))
            {
                szOldAssetDirectory = SledShared.AssetDirectory;
            }
            if (dialogAnswer == DialogResult.Yes)
            {
                FolderBrowserDialog openFileDialog = new FolderBrowserDialog();
                openFileDialog.Description = Localization.SledAssetDirectorySelect;
                openFileDialog.ShowNewFolderButton = true;
                openFileDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
                if (!bWarn)
                {
                    openFileDialog.SelectedPath = SledShared.AssetDirectory;
                }

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    SledShared.AssetDirectory = openFileDialog.SelectedPath;
                    // this effectively checks if the selected path is a root directory or not
                    // the root directory can have a trailing slash, the other directories on some systems can't have one
                    if (Path.GetFullPath(openFileDialog.SelectedPath) != Path.GetPathRoot(openFileDialog.SelectedPath))
                    {
                        SledShared.AssetDirectory = openFileDialog.SelectedPath + Path.DirectorySeparatorChar;
                    }
                    // Writing the root keeps the saved asset directory in step with the shared
                    // one.
                    m_projectFilesCollection.MasterCollection.RootDomObject.CreateInterface<SledProjectFilesType>().AssetDirectory = SledShared.AssetDirectory;
                    m_projectFilesCollection.Dirty = true;

                    // update the relative paths of the project files to the new asset directory
                    if (!bWarn && szOldAssetDirectory != null)
                    {
                        foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                        {
                            // Resolving against the old directory and then relativising against
                            // the new one keeps each file pointing at the same place on disk.
                            file.Path = SledUtil.GetRelativePath(SledUtil.GetAbsolutePath(file.Path, szOldAssetDirectory), SledShared.AssetDirectory);
                        }
                    }
                }
                else if (bWarn)
                {
                    MessageBox.Show(Localization.SledAssetDirectoryErrorNotSet, Localization.SledAssetDirectoryErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        /// <summary>
        /// Saves open project documents, lets each plugin save its data, and then writes the
        /// project file through Project_SaveSettings. With no project open, only the document step
        /// runs.
        /// </summary>
        public void Project_Save()
        {
            Project_SaveOpenDocuments();

            if (m_projectFilesCollection == null)
            {
                return;
            }

            ISledProjectFilesType projectFiles = m_projectFilesCollection.AsSledProjectType;
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectSave(projectFiles);
            }
            Project_SaveSettings();
        }
        /// <summary>
        /// Closes the current project. It disconnects first and offers to save if anything is
        /// dirty, then tells the plugins and closes the project documents. Next it removes every
        /// breakpoint from the window, the editors and, if still connected, the target. Finally it
        /// disposes the DOM and resets the title and output.
        /// </summary>
        public void Project_Close()
        {            
            // we wanna call the disconnect function from here, so we don't accidentally overwrite the saved on disk breakpoint lists!
            SledTargetConnection.Disconnect();
            m_bAutoProjectLoading = false;

            // let the artist save the project since it's dirty
            if (DoesProjectNeedSaving())
            {
                // Answering No discards unsaved project changes; the documents closed below can
                // still prompt for their own changes.
                if (MessageBox.Show(Localization.SledProjectDirtyString, Localization.SledProjectDirtyTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Project_Save();
                }
            }

            // let the plugins know
            ISledProjectFilesType projectFiles = m_projectFilesCollection.AsSledProjectType;
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectClose(projectFiles);
            }

            // close all the documents
            Project_CloseOpenDocuments();

            // remove all breakpoints
            if (m_projectFilesCollection != null)
            {
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    // Project_BreakpointRemove removes the breakpoint from file.Breakpoints, so
                    // taking index 0 until the list is empty avoids changing a list while
                    // iterating over it.
                    while (file.Breakpoints.Count > 0)
                    {
                        Project_BreakpointRemove(file.Breakpoints[0]);
                    }
                }
            }

            // remove the project from the command manager and dispose
            m_commandService.SetActiveClient(this);
            // Clearing the field marks the project as closed for IsProjectActive and every method
            // that checks it.
            if (m_projectFilesCollection != null)
            {
                m_projectFilesCollection.Dispose();
                m_projectFilesCollection = null;
            }
            m_projectFilesTree.Bind(null);
            m_mainForm.Text = "SLED";

            // reset all output devices
            OutDevice.Clear();
        }

        /// <summary>
        /// Saves only the open documents that are linked to a project file.
        /// </summary>
        public void Project_SaveOpenDocuments()
        {
            foreach (SledDocument sd in m_documentService.OpenDocuments)
            {
                // ignore documents that are not in project asset folder, you return NULL!
                if (sd.SledProjectFile == null)
                {
                    continue;
                }
                if (sd.IsNew)
                {
                    m_documentService.SaveAs(sd, m_szFileFilter, this);
                }
                else if (sd.Dirty)
                {
                    m_documentService.Save(sd, m_szFileFilter, this);
                }
            }
        }

        /// <summary>
        /// Closes only the documents that are linked to a project file; others stay open.
        /// </summary>
        public void Project_CloseOpenDocuments()
        {
            IList<ISledDocument> collection = new List<ISledDocument>();
            foreach (SledDocument d in m_documentService.OpenDocuments)
            {
                // ignore documents that are not in project asset folder, you return NULL!
                if (d.SledProjectFile == null)
                {
                    continue;
                }
                collection.Add(d);
            }
            // 2. Loop through all copied file list and forcibly close them. (Prompt them to save dirty ones)
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].IsNew)
                {
                    m_documentService.SaveAs(collection[i], m_szFileFilter, this);
                }
                else if (collection[i].Dirty)
                {
                    m_documentService.Save(collection[i], m_szFileFilter, this);
                }
                Close(collection[i].Control);
                m_controlHostService.UnregisterControl(collection[i].Control);
            }
        }

        /// <summary>
        /// Adds a file by absolute path. A file that is already open goes through the document
        /// overload, so its editor breakpoints are copied. Otherwise an entry is built with the
        /// file name and a path relative to the asset directory. It is added to the root only if
        /// FindItem finds no equal entry; then its breakpoints are registered and the plugins told.
        /// </summary>
        public void Project_FileAdd(string szAbsPath)
        {
            // if the file is open, use the open file interface, since that will register breakpoints under a UI thread!
            ISledDocument sd;
            if (IsFileOpen(szAbsPath, out sd))
            {
                Project_FileAdd(sd);
                return;
            }
            if (m_projectFilesCollection == null)
            {
                return;
            }
            SledProjectFilesFileType file = new DomObject(SledProjectFilesFileType.Type).CreateInterface<SledProjectFilesFileType>();

            file.Name = Path.GetFileName(szAbsPath);
            file.Path = SledUtil.GetRelativePath(szAbsPath, SledShared.AssetDirectory);

            // Skips files the project already holds, so adding one twice creates a single entry.
            if (m_projectFilesCollection.FindItem(file.InternalObject, true) == null)
            {
                SledProjectFilesType root = m_projectFilesCollection.MasterCollection.RootDomObject.CreateInterface<SledProjectFilesType>();

                root.Files.Add(file);
                m_projectFilesTree.TreeControl.Refresh(root.InternalObject);

                Project_OnFileAdded(file);

                // let the plugins know
                for (int i = 0; i < m_langPlugins.Count; i++)
                {
                    m_langPlugins[i].OnProjectFileAdd(file);
                }
            }
        }

        /// <summary>
        /// Adds an open document to the project. An untitled document must be saved first, and
        /// cancelling that save aborts; a document already linked is left alone. Its current editor
        /// breakpoints become project breakpoints on the document's FakeProjectFile. That entry is
        /// then added to the root, linked both ways, registered, announced to plugins and saved.
        /// </summary>
        public void Project_FileAdd(ISledDocument sd)
        {
            if (sd == null)
            {
                return;
            }

            bool bSaved = true;
            if (sd.IsNew)
            {
                bSaved = m_documentService.SaveAs(sd, m_szFileFilter, this);
            }

            if (!bSaved)
            {
                return;
            }

            if (sd.SledProjectFile != null)
            {
                return;
            }

            ISledProjectFilesFileType file = sd.FakeProjectFile;
            // Each editor breakpoint becomes a DOM breakpoint through Setup, which takes the
            // editor breakpoint as its source.
            foreach (IBreakpoint bp in sd.Editor.GetBreakpoints())
            {
                SledProjectFilesBreakpointType bpt = new DomObject(SledProjectFilesBreakpointType.Type).CreateInterface<SledProjectFilesBreakpointType>();
                bpt.Setup(bp);
                file.Breakpoints.Add(bpt);
            }

            SledProjectFilesType root = m_projectFilesCollection.MasterCollection.RootDomObject.CreateInterface<SledProjectFilesType>();
            root.Files.Add(file);
            sd.SledProjectFile = file;
            sd.SledProjectFile.SledDocument = sd;
            m_projectFilesTree.TreeControl.Refresh(root.InternalObject);

            Project_OnFileAdded(file);

            // let the plugins know
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFileAdd(file);
            }

            Project_SaveSettings();
        }

        /// <summary>
        /// Links an entry supplied by the tree or the target to a matching open document, found by
        /// comparing the document's path with the entry's absolute path. Editor breakpoints are
        /// copied and registered only when the entry has no DOM parent yet. Plugins are told and
        /// the project written in every case, even when no document is open.
        /// </summary>
        public void Project_FileAdd(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }

            // find in file and activate tab if exists
            ISledDocument sd = null;
            foreach (IDocument doc in m_documentService.OpenDocuments)
            {
                ISledDocument openDoc = (ISledDocument)doc;
                if (openDoc.PathName == SledUtil.GetAbsolutePath(file.Path, SledShared.AssetDirectory))
                {
                    sd = openDoc;
                    break;
                }
            }
            if (sd != null)
            {
                file.SledDocument = sd;
                sd.SledProjectFile = file;

                // the breakpoints for this file might already exist, so don't attempt registering them
                if (file.InternalObject.Parent == null)
                {
                    foreach (IBreakpoint bp in sd.Editor.GetBreakpoints())
                    {
                        SledProjectFilesBreakpointType bpt = new DomObject(SledProjectFilesBreakpointType.Type).CreateInterface<SledProjectFilesBreakpointType>();
                        bpt.Setup(bp);
                        file.Breakpoints.Add(bpt);
                    }

                    Project_OnFileAdded(file);
                }
            }

            // let the plugins know
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFileAdd(file);
            }

            Project_SaveSettings();
        }

        /// <summary>
        /// Renames a file entry. Plugins see the old entry and the new name first; then breakpoints
        /// and paths are updated and the project is written.
        /// </summary>
        public void Project_FileRename(ISledProjectFilesFileType oldFile, string szNewName)
        {
            if (oldFile == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(szNewName))
            {
                return;
            }

            // let the plugins know
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFileRename(oldFile, szNewName);
            }

            Project_OnFileRenamed(oldFile, szNewName);

            Project_SaveSettings();
        }

        /// <summary>
        /// Removes a file in order: plugins first, then its breakpoints everywhere, then the
        /// document's back-link, then the entry from its parent in the DOM and tree. The project is
        /// written last.
        /// </summary>
        public void Project_FileRemove(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }

            // let the plugins know first
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFileRemove(file);
            }

            Project_OnFileRemoved(file);

            // set sled document to null (handle cyclic ref)
            if (file.SledDocument != null)
            {
                // Clearing the document's link stops later breakpoint events in that editor from
                // reaching the removed entry.
                file.SledDocument.SledProjectFile = null;
            }

            // remove from project tree, it was never stored in the controller - doh! :(
            DomObject parent = file.InternalObject.Parent;
            if (parent != null)
            {
                // The parent is read as a folder type; the tree is refreshed from that parent
                // afterwards.
                SledProjectFilesFolderType folder = parent.CreateInterface<SledProjectFilesFolderType>();
                folder.Files.Remove(file);
                m_projectFilesTree.TreeControl.Refresh(parent);
            }

            Project_SaveSettings();
        }

        /// <summary>
        /// Folder add and rename only notify plugins and write the project; the internal hooks they
        /// call have no body.
        /// </summary>
        public void Project_FolderAdd(ISledProjectFilesFolderType folder)
        {
            // let the plugins know first
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFolderAdd(folder);
            }

            Project_OnFolderAdded(folder);

            Project_SaveSettings();
        }

        public void Project_FolderRename(ISledProjectFilesFolderType oldFolder, string szNewName)
        {
            // let the plugins know first
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFolderRename(oldFolder, szNewName);
            }

            Project_OnFolderRenamed(oldFolder, szNewName);

            Project_SaveSettings();
        }

        /// <summary>
        /// Removes a folder. Plugins are told, then every file and subfolder inside is removed
        /// through the public methods, so each nested item also notifies plugins and writes the
        /// project. The folder is taken out of its parent only when that parent is a folder type.
        /// </summary>
        public void Project_FolderRemove(ISledProjectFilesFolderType folder)
        {
            // let the plugins know first
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectFolderRemove(folder);
            }

            Project_OnFolderRemoved(folder);

            // remove from project tree, it was never stored in the controller - doh! :(
            DomObject parent = folder.InternalObject.Parent;
            if (parent != null && parent.CanCreateInterface<SledProjectFilesFolderType>())
            {
                SledProjectFilesFolderType parentFolder = parent.CreateInterface<SledProjectFilesFolderType>();
                parentFolder.Folders.Remove(folder);
            }

            Project_SaveSettings();
        }

        /// <summary>
        /// Registers the breakpoints an entry already carries, in the window and on a connected
        /// target.
        /// </summary>
        private void Project_OnFileAdded(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }
            
            // add breakpoints
            Project_FileAddBreakpoints(file);
        }

        /// <summary>
        /// Updates breakpoints around the path change. The first pass runs with the old path and
        /// the second with the new one, so a connected target is sent each enabled breakpoint under
        /// both. The flag keeps disabled ones from being sent. The new name and path are taken
        /// relative to the asset directory, and an open document gets the new absolute path.
        /// </summary>
        private void Project_OnFileRenamed(ISledProjectFilesFileType oldFile, string szNewName)
        {
            if (oldFile == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(szNewName))
            {
                return;
            }

            // update breakpoints
            m_bFileRenaming = true;
            Project_FileUpdateBreakpoints(oldFile);
            oldFile.Name = Path.GetFileName(szNewName);
            oldFile.Path = SledUtil.GetRelativePath(szNewName, SledShared.AssetDirectory);
            Project_FileUpdateBreakpoints(oldFile);
            if (oldFile.SledDocument != null)
            {
                oldFile.SledDocument.PathName = szNewName;
            }
            m_bFileRenaming = false;
        }

        private void Project_OnFileRemoved(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }

            Project_FileRemoveBreakpoints(file);
        }

        private void Project_OnFolderAdded(ISledProjectFilesFolderType folder)
        {
        }

        private void Project_OnFolderRenamed(ISledProjectFilesFolderType oldFolder, string szNewName)
        {
        }

        /// <summary>
        /// Both lists are copied before looping, because each removal changes the folder's
        /// collections.
        /// </summary>
        private void Project_OnFolderRemoved(ISledProjectFilesFolderType folder)
        {
            // remove all of its files from this monster call
            foreach (ISledProjectFilesFileType file in new List<ISledProjectFilesFileType>(folder.Files))
            {
                Project_FileRemove(file);
            }
            foreach (ISledProjectFilesFolderType childFolder in new List<ISledProjectFilesFolderType>(folder.Folders))
            {
                Project_FolderRemove(childFolder);
            }
        }

        /// <summary>
        /// Returns a new list, so callers can change it without affecting the project; it is empty
        /// when no project is open.
        /// </summary>
        public IList<ISledProjectFilesFileType> Project_GetFiles()
        {
            IList<ISledProjectFilesFileType> lst = new List<ISledProjectFilesFileType>();

            if (m_projectFilesCollection != null)
            {
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    lst.Add(file);
                }
            }

            return lst;
        }

        public void Project_GetFunctions(ISledProjectFilesFileType[] files)
        {
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                // Each plugin's function list for these files is sent to the target as a separate
                // message.
                SledTargetConnection.SendFunctions(m_langPlugins[i].OnProjectGetFunctions(files));
            }
        }

        /// <summary>
        /// Builds the list sent when the target becomes ready. It holds enabled breakpoints only,
        /// each with its project-relative path and line, plus the condition when ConditionEnabled
        /// is set.
        /// </summary>
        public IList<ISledNetBreakpoint> Project_GetNetBreakpoints()
        {
            IList<ISledNetBreakpoint> bps = new List<ISledNetBreakpoint>();
            if (m_projectFilesCollection != null)
            {
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    foreach (SledProjectFilesBreakpointType fbp in file.Breakpoints)
                    {
                        if (!fbp.Enabled)   // skip disabled breakpoints
                        {
                            continue;
                        }

                        string szCondition = null;
                        if (fbp.ConditionEnabled)
                        {
                            szCondition = fbp.Condition;
                        }

                        SledNetBreakpoint bp = new SledNetBreakpoint(file.Path, fbp.Line, szCondition);
                        bps.Add(bp);
                    }
                }
            }

            return bps;
        }

        /// <summary>
        /// Returns every breakpoint, enabled or not, in file order.
        /// </summary>
        public IList<ISledProjectFilesBreakpointType> Project_GetBreakpoints()
        {
            IList<ISledProjectFilesBreakpointType> bps = new List<ISledProjectFilesBreakpointType>();
            if (m_projectFilesCollection != null)
            {
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    foreach (SledProjectFilesBreakpointType bp in file.Breakpoints)
                    {
                        bps.Add(bp);
                    }
                }
            }
            return bps;
        }

        /// <summary>
        /// Registers a project breakpoint in the breakpoint window and sends it to a connected
        /// target. It does not touch the editor or the file's list; callers handle those.
        /// </summary>
        public void Project_BreakpointAdd(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            m_projectBreakpoints.AddBreakpoint(bp);

            // if the target is connected, add this breakpoint _now_
            UpdateNetworkBreakpoint(bp);
        }

        /// <summary>
        /// Refreshes a breakpoint's row in the window and resends it to a connected target after
        /// one of its properties changed.
        /// </summary>
        public void Project_BreakpointUpdate(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            m_projectBreakpoints.UpdateBreakpoint(bp);

            // if the target is connected, update this breakpoint _now_
            UpdateNetworkBreakpoint(bp);
        }

        /// <summary>
        /// Removes a breakpoint from every place it lives. Line numbers are refreshed first, since
        /// edits may have moved them. Then the window entry is removed, and an enabled breakpoint
        /// is sent to a connected target. The editor marker is cleared with change events disabled,
        /// so the removal does not come back here. The file's list is updated last, because the
        /// earlier steps read bp.File and bp.Line.
        /// </summary>
        public void Project_BreakpointRemove(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            // we are removing, so refresh since next lines could be wrong
            bp.File.RefreshBreakpoints();

            m_projectBreakpoints.RemoveBreakpoint(bp);

            // if it's enabled, remove it from the target _now_
            if (bp.Enabled)
            {
                UpdateNetworkBreakpoint(bp);
            }

            // if the breakpoint doc is open and the breakpoint exists, remove it
            if (bp.File.SledDocument != null)
            {
                try
                {
                    IBreakpoint bpDoc = bp.File.SledDocument.Editor.GetBreakpoint(bp.Line);

                    if (bpDoc != null)
                    {
                        m_bBreakpointChangingDisable = true;
                        bp.File.SledDocument.Editor.Breakpoint(bp.Line, false);
                        m_bBreakpointChangingDisable = false;
                    }
                }
                catch
                {
                    // this can be a problem in the event we remove all the breakpoints in the document
                    // and it may try accessing our breakpoints after they have been removed
                    // the behavior should still be the same as if we removed them, just in this way it doesn't crash
                }
            }

            // After this, the breakpoint belongs to no file, so it must not be passed to these
            // methods again.
            bp.File.Breakpoints.Remove(bp);
        }

        /// <summary>
        /// Enables a breakpoint after refreshing its line, updates the window and the target, and
        /// repaints the editor so the marker shows the new state.
        /// </summary>
        public void Project_BreakpointEnable(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            // refresh for safety
            bp.File.RefreshBreakpoints();

            bp.Enabled = true;

            Project_BreakpointUpdate(bp);

            if (bp.File.SledDocument != null)
            {
                bp.File.SledDocument.Control.Refresh();
            }
        }

        /// <summary>
        /// Disables a breakpoint the same way. The update still reaches a connected target, so the
        /// target hears of the change.
        /// </summary>
        public void Project_BreakpointDisable(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            // refresh for safety
            bp.File.RefreshBreakpoints();

            bp.Enabled = false;

            Project_BreakpointUpdate(bp);

            if (bp.File.SledDocument != null)
            {
                bp.File.SledDocument.Control.Refresh();
            }
        }

        /// <summary>
        /// Edits a breakpoint's condition in a dialog. The dialog's enabled box is preset only when
        /// a condition already exists. On OK both values are stored, the window and a connected
        /// target are updated, and the editor is repainted.
        /// </summary>
        public void Project_BreakpointCondition(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            bp.File.RefreshBreakpoints();

            SledBreakpointConditionForm form = new SledBreakpointConditionForm();

            form.Condition = bp.Condition;
            if (!string.IsNullOrEmpty(bp.Condition))
            {
                form.ConditionEnabled = bp.ConditionEnabled;
            }

            if (form.ShowDialog() == DialogResult.OK)
            {
                bp.Condition = form.Condition;
                bp.ConditionEnabled = form.ConditionEnabled;

                Project_BreakpointUpdate(bp);

                // if the target is connected, update this breakpoint _now_
                UpdateNetworkBreakpoint(bp);

                if (bp.File.SledDocument != null)
                {
                    bp.File.SledDocument.Control.Refresh();
                }
            }
        }

        /// <summary>
        /// Turns an existing condition on without changing its text. The editor repaint shows the
        /// conditional marker.
        /// </summary>
        public void Project_BreakpointConditionEnable(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            bp.ConditionEnabled = true;

            Project_BreakpointUpdate(bp);

            // if the target is connected, update this breakpoint _now_
            UpdateNetworkBreakpoint(bp);

            if (bp.File.SledDocument != null)
            {
                bp.File.SledDocument.Control.Refresh();
            }
        }

        public void Project_BreakpointConditionDisable(ISledProjectFilesBreakpointType bp)
        {
            if (bp == null)
            {
                return;
            }

            bp.ConditionEnabled = false;

            Project_BreakpointUpdate(bp);

            // if the target is connected, update this breakpoint _now_
            UpdateNetworkBreakpoint(bp);

            if (bp.File.SledDocument != null)
            {
                bp.File.SledDocument.Control.Refresh();
            }
        }

        /// <summary>
        /// Registers each of the file's breakpoints without changing the list itself.
        /// </summary>
        public void Project_FileAddBreakpoints(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }

            foreach (SledProjectFilesBreakpointType bp in file.Breakpoints)
            {
                Project_BreakpointAdd(bp);
            }
        }

        /// <summary>
        /// Resends each breakpoint to the window and the target; a rename uses it on both sides of
        /// the path change.
        /// </summary>
        public void Project_FileUpdateBreakpoints(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }

            foreach (SledProjectFilesBreakpointType bp in file.Breakpoints)
            {
                Project_BreakpointUpdate(bp);
            }
        }

        /// <summary>
        /// Takes index 0 repeatedly, because each removal shrinks file.Breakpoints.
        /// </summary>
        public void Project_FileRemoveBreakpoints(ISledProjectFilesFileType file)
        {
            if (file == null)
            {
                return;
            }

            while (file.Breakpoints.Count > 0)
            {
                Project_BreakpointRemove(file.Breakpoints[0]);
            }
        }
        
        /// <summary>
        /// Clears all breakpoints in a document: through the project when the document is linked,
        /// otherwise directly in the editor. Lines are gathered before any removal. Events are
        /// suppressed, so clearing a document outside the project starts no project work.
        /// </summary>
        public void Project_FileRemoveBreakpoints(ISledDocument sd)
        {
            if (sd == null)
            {
                return;
            }

            if (sd.SledProjectFile != null)
            {
                Project_FileRemoveBreakpoints(sd.SledProjectFile);
            }
            else
            {
                // disable the breakpoint changing events
                m_bBreakpointChangingDisable = true;

                IList<int> breakpointList = new List<int>();
                foreach (IBreakpoint bp in sd.Editor.GetBreakpoints())
                {
                    // store the breakpoint line in the list since we can't
                    // modify the breakpoints after we get them from the getter
                    breakpointList.Add(bp.LineNumber);
                }

                // for each of the breakpoints in the list, remove them from the document
                foreach (int bp in breakpointList)
                {
                    // Each line is unset by number, since the gathered list holds line numbers
                    // rather than editor breakpoint objects.
                    sd.Editor.Breakpoint(bp, false);
                }

                // re-enable the breakpoint changing events
                m_bBreakpointChangingDisable = false;
            }
            
            Project_SaveSettings();
        }

        /// <summary>
        /// Enables or disables the breakpoint at a line of a project document. The project
        /// breakpoint is found by matching the editor's breakpoint object against each one's linked
        /// object, after line numbers are refreshed. Invalid lines, lines without a breakpoint and
        /// documents outside the project return without change.
        /// </summary>
        public void Project_BreakpointEnableOrDisable(ISledDocument sd, int iLine, bool bEnable)
        {
            if (sd == null)
            {
                return;
            }

            if (!sd.IsValidLine(iLine))
            {
                return;
            }

            IBreakpoint bp = sd.Editor.GetBreakpoint(iLine);

            if (bp == null)
            {
                return;
            }

            // this function only operates on breakpoints that are coming from a document
            // that is in the project assets folder if it's not in the project
            // we would rather just outright delete the breakpoint than enable or disable it
            ISledProjectFilesFileType file = sd.SledProjectFile;
            if (file == null)
            {
                return;
            }

            file.RefreshBreakpoints();

            // search the linked breakpoints to this document for the enable and disable updates
            foreach (SledProjectFilesBreakpointType bpt in file.Breakpoints)
            {
                // Matching is by object reference, so it relies on the link set when the
                // breakpoint was drawn or created.
                if (bpt.Breakpoint == bp)
                {
                    bpt.Enabled = bEnable;

                    Project_BreakpointUpdate(bpt);

                    sd.Control.Refresh();

                    break;
                }
            }

            Project_SaveSettings();
        }

        /// <summary>
        /// Finds the project breakpoint behind the editor breakpoint at a line and opens the
        /// condition dialog for it. When none matches, null is passed and the other overload
        /// returns at once.
        /// </summary>
        public void Project_BreakpointCondition(ISledDocument sd, int iLine)
        {
            if (sd == null)
            {
                return;
            }

            if (!sd.IsValidLine(iLine))
            {
                return;
            }

            IBreakpoint bp = sd.Editor.GetBreakpoint(iLine);

            if (bp == null)
            {
                return;
            }

            // this function only operates on breakpoints that are coming from a document
            // that is in the project assets folder if it's not in the project
            // we would rather just outright delete the breakpoint than enable or disable it
            ISledProjectFilesFileType file = sd.SledProjectFile;
            if (file == null)
            {
                return;
            }

            file.RefreshBreakpoints();

            // search the linked breakpoints to this document for the condition update
            ISledProjectFilesBreakpointType conditionBp = null;
            foreach (ISledProjectFilesBreakpointType bpt in file.Breakpoints)
            {
                if (bpt.Breakpoint == bp)
                {
                    conditionBp = bpt;

                    break;
                }
            }

            Project_BreakpointCondition(conditionBp);
        }

        /// <summary>
        /// Lets plugins store their settings in the project, then writes the project file; with no
        /// project open, nothing happens. Most project changes end here, so the file on disk
        /// follows each edit.
        /// </summary>
        public void Project_SaveSettings()
        {
            if (!IsProjectActive())
            {
                return;
            }

            ISledProjectFilesType projectFiles = m_projectFilesCollection.AsSledProjectType;
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnProjectSaveSettings(projectFiles);
            }

            m_projectFilesCollection.Write();
        }

        /// <summary>
        /// Runs when a hosted control gains focus. Only controls whose Tag is a document change the
        /// current document and the window title, which then shows the document's path.
        /// </summary>
        public void Activate(Control control)
        {
            if (control.Tag is ISledDocument)
            {
                m_activeDocument = (ISledDocument)control.Tag;
                m_commandService.SetActiveClient(this);
                m_mainForm.Text = "SLED - " + m_activeDocument.PathName;
            }
        }

        /// <summary>
        /// Closes a hosted document through the document service, which may ask to save. On success
        /// the project link is cleared and the editor disposed. Either way, the current document
        /// then becomes the service's active one, or null when none is left. Controls that are not
        /// documents always report success.
        /// </summary>
        public bool Close(Control control)
        {
            if (control.Tag is ISledDocument)
            {
                // handle document cyclic ref
                SledDocument sd = (SledDocument)control.Tag;
                bool bClosed = m_documentService.Close((SledDocument)control.Tag, m_szFileFilter, this);
                if (sd != null && bClosed)
                {
                    if (sd.SledProjectFile != null)
                    {
                        sd.SledProjectFile.SledDocument = null;
                    }
                    sd.Editor.Dispose();
                }
                // Recomputed after every attempt, so a cancelled close also picks up the service's
                // active document.
                if (GetNumDocumentsOpen() <= 0)
                {
                    m_activeDocument = null;
                }
                else
                {
                    m_activeDocument = (ISledDocument)m_documentService.ActiveDocument;
                }
                return bClosed;
            }

            return true;
        }

        /// <summary>
        /// When a document loses focus, the title falls back to the asset directory while a project
        /// is open, or to the bare program name otherwise.
        /// </summary>
        public void Deactivate(Control control)
        {
            if (control.Tag is ISledDocument)
            {
                m_mainForm.Text = (IsProjectActive()) ? ("SLED - " + SledShared.AssetDirectory) : "SLED";
            }
        }

        /// <summary>
        /// Reports whether each command is available now; tags not listed fall through to false.
        /// Document commands need a current document, and MRU entries need a non-empty slot. The
        /// context-menu breakpoint commands test the line stored by the last right-click.
        /// </summary>
        public bool CanDoCommand(object commandTag)
        {
            bool bCanDo = false;
            if (commandTag is Pridaren.Editors.Services.StandardCommand)
            {
                switch ((Pridaren.Editors.Services.StandardCommand)commandTag)
                {
                case Pridaren.Editors.Services.StandardCommand.FileSave:
                case Pridaren.Editors.Services.StandardCommand.FileSaveAs:
                case Pridaren.Editors.Services.StandardCommand.FileSaveAll:
                    bCanDo = IsDocumentActive();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditUndo:
                    bCanDo = IsDocumentActive() && GetActiveDocument().Editor.CanUndo;
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditRedo:
                    bCanDo = IsDocumentActive() && GetActiveDocument().Editor.CanRedo;
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditCut:
                case Pridaren.Editors.Services.StandardCommand.EditDelete:
                    bCanDo = DocumentHasSelection() && !GetActiveDocument().Editor.ReadOnly;
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditCopy:
                    bCanDo = DocumentHasSelection();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditPaste:
                    bCanDo = IsDocumentActive() && GetActiveDocument().Editor.CanPaste;
                    break;
                case Pridaren.Editors.Services.StandardCommand.Help:
                    bCanDo = true;
                    break;
                }
            }
            else if (commandTag is SledCommand)
            {
                switch ((SledCommand)commandTag)
                {
                case SledCommand.ProjectNew:
                case SledCommand.ProjectOpen:
                case SledCommand.FileNewText:
                case SledCommand.FileOpen:
                    bCanDo = true;
                    break;
                case SledCommand.ProjectSave:
                    bCanDo = IsProjectActive();
                    break;
                case SledCommand.ProjectClose:
                    bCanDo = IsProjectActive();
                    break;
                case SledCommand.FileClose:
                    bCanDo = IsDocumentActive();
                    break;
                case SledCommand.FindReplace:
                case SledCommand.Goto:
                    bCanDo = IsDocumentActive();
                    break;
                case SledCommand.ProjectMru1:
                    bCanDo = (!string.IsNullOrEmpty(m_mruProjects[0]));
                    break;
                case SledCommand.ProjectMru2:
                    bCanDo = (!string.IsNullOrEmpty(m_mruProjects[1]));
                    break;
                case SledCommand.ProjectMru3:
                    bCanDo = (!string.IsNullOrEmpty(m_mruProjects[2]));
                    break;
                case SledCommand.ProjectMru4:
                    bCanDo = (!string.IsNullOrEmpty(m_mruProjects[3]));
                    break;
                // Debugging true is treated as the target running. Stop needs it true, while start
                // and the step commands need it false; a breakpoint stop message sets it false.
                case SledCommand.DebugStart:
                    bCanDo = SledTargetConnection.Connected && !SledTargetConnection.Debugging;
                    break;
                case SledCommand.DebugStep:
                    bCanDo = SledTargetConnection.Connected && !SledTargetConnection.Debugging;
                    break;
                case SledCommand.DebugStepOver:
                    bCanDo = SledTargetConnection.Connected && !SledTargetConnection.Debugging;
                    break;
                case SledCommand.DebugStepOut:
                    bCanDo = SledTargetConnection.Connected && !SledTargetConnection.Debugging;
                    break;
                case SledCommand.DebugStop:
                    bCanDo = SledTargetConnection.Connected && SledTargetConnection.Debugging;
                    break;
                case SledCommand.DebugConnect:
                    // Connecting and choosing targets are both blocked while connected and during
                    // a connection attempt.
                    bCanDo = !SledTargetConnection.Connected && !SledTargetConnection.Connecting;
                    break;
                case SledCommand.DebugDisconnect:
                    bCanDo = SledTargetConnection.Connected;
                    break;
                case SledCommand.TargetTargets:
                    bCanDo = !SledTargetConnection.Connected && !SledTargetConnection.Connecting;
                    break;
                case SledCommand.TargetTTYFilter:
                    bCanDo = true;
                    break;
                case SledCommand.TargetDeci3Relay:
                case SledCommand.TargetDeci3RelayForm:
                    bCanDo = true;
                    break;
                case SledCommand.ProjectToggleBreakpoint:
                    bCanDo = IsDocumentActive();
                    break;
                case SledCommand.ProjectAddFile:
                    // Adding the current document needs an open project, a saved document and no
                    // existing project link.
                    bCanDo = (IsProjectActive() && IsDocumentActive() && !GetActiveDocument().IsNew && GetActiveDocument().SledProjectFile == null);
                    break;
                case SledCommand.ProjectClearOutputWindow:
                    bCanDo = true;
                    break;
                case SledCommand.ProjectChangeAssetDir:
                    bCanDo = IsProjectActive();
                    break;
                case SledCommand.ProjectViewProjectPaths:
                    bCanDo = IsProjectActive();
                    break;
                case SledCommand.BreakpointAdd:
                    bCanDo = (IsDocumentActive() && m_activeDocument.IsValidLine(m_iContextMenu_ClickedLine) && !m_activeDocument.IsBreakpointSet(m_iContextMenu_ClickedLine));
                    break;
                case SledCommand.BreakpointRemove:
                    bCanDo = (IsDocumentActive() && m_activeDocument.IsValidLine(m_iContextMenu_ClickedLine) && m_activeDocument.IsBreakpointSet(m_iContextMenu_ClickedLine));
                    break;
                case SledCommand.BreakpointEnable:
                    bCanDo = (IsDocumentActive() && m_activeDocument.IsValidLine(m_iContextMenu_ClickedLine) && m_activeDocument.IsBreakpointSet(m_iContextMenu_ClickedLine) && !m_activeDocument.IsBreakpointEnabled(m_iContextMenu_ClickedLine));
                    break;
                case SledCommand.BreakpointDisable:
                    bCanDo = (IsDocumentActive() && m_activeDocument.IsValidLine(m_iContextMenu_ClickedLine) && m_activeDocument.IsBreakpointSet(m_iContextMenu_ClickedLine) && m_activeDocument.IsBreakpointEnabled(m_iContextMenu_ClickedLine));
                    break;
                case SledCommand.BreakpointCondition:
                    bCanDo = (IsDocumentActive() && m_activeDocument.IsValidLine(m_iContextMenu_ClickedLine) && m_activeDocument.IsBreakpointSet(m_iContextMenu_ClickedLine));
                    break;
                case SledCommand.BreakpointRemoveAll:
                    bCanDo = (IsDocumentActive() && m_activeDocument.Editor.GetBreakpoints().Length > 0);
                    break;
                }
            }
            return bCanDo;
        }

        /// <summary>
        /// Carries out a command, assuming CanDoCommand allowed it, so document commands use
        /// m_activeDocument without a null check.
        /// </summary>
        public void DoCommand(object commandTag)
        {
            if (commandTag is Pridaren.Editors.Services.StandardCommand)
            {
                switch ((Pridaren.Editors.Services.StandardCommand)commandTag)
                {
                case Pridaren.Editors.Services.StandardCommand.FileSave:
                    // A new document's first save goes through SaveAs; IsNew stays true if the
                    // user cancels.
                    if (m_activeDocument.IsNew)
                    {
                        bool bSaved = m_documentService.SaveAs(m_activeDocument, m_szFileFilter, this);
                        m_activeDocument.IsNew = !bSaved;
                    }
                    else
                    {
                        m_documentService.Save(m_activeDocument, m_szFileFilter, this);
                    }
                    break;
                case Pridaren.Editors.Services.StandardCommand.FileSaveAs:
                    {
                        bool bSaved = m_documentService.SaveAs(m_activeDocument, m_szFileFilter, this);
                        m_activeDocument.IsNew = !bSaved;
                    }
                    break;
                case Pridaren.Editors.Services.StandardCommand.FileSaveAll:
                    // Saving all also writes the project file, so breakpoints and plugin data stay
                    // in step with the saved documents.
                    SaveAllOpenDocuments();
                    Project_SaveSettings();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditUndo:
                    m_activeDocument.Editor.Undo();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditRedo:
                    m_activeDocument.Editor.Redo();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditCut:
                    m_activeDocument.Editor.Cut();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditCopy:
                    m_activeDocument.Editor.Copy();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditPaste:
                    m_activeDocument.Editor.Paste();
                    break;
                case Pridaren.Editors.Services.StandardCommand.EditDelete:
                    m_activeDocument.Editor.Delete();
                    break;
                case Pridaren.Editors.Services.StandardCommand.Help:
                    ShowHelpAboutDlg();
                    break;
                }
            }
            else if (commandTag is SledCommand)
            {
                switch ((SledCommand)commandTag)
                {
                case SledCommand.FileNewText:
                    this.FileNew(Languages.Text);
                    break;
                case SledCommand.FileOpen:
                    // Several files may be chosen, and each goes through FileOpen in the dialog's
                    // order.
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = m_szFileFilter;
                    openFileDialog.CheckFileExists = true;
                    openFileDialog.Multiselect = true;
                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                    {
                        break;
                    }

                    foreach (string szPath in openFileDialog.FileNames)
                    {
                        FileOpen(szPath);
                    }
                    break;
                case SledCommand.FileClose:
                    // For file close: 1) Saves dirty document, 2) Closes document, and 3) removes it from the window
                    Control control = m_activeDocument.Control;
                    if (Close(m_activeDocument.Control))
                    {
                        m_controlHostService.UnregisterControl(control);
                    }
                    break;
                case SledCommand.ProjectNew:
                    Project_New();
                    break;
                case SledCommand.ProjectOpen:
                    Project_Open(null);
                    break;
                case SledCommand.ProjectSave:
                    Project_Save();
                    break;
                case SledCommand.ProjectClose:
                    Project_Close();
                    break;
                case SledCommand.FindReplace:
                    m_activeDocument.Editor.ShowFindReplaceForm();
                    break;
                case SledCommand.Goto:
                    m_activeDocument.Editor.ShowGoToLineForm();
                    break;
                case SledCommand.ProjectViewProjectPaths:
                    SledViewProjectPathsForm viewPathsForm = new SledViewProjectPathsForm();
                    viewPathsForm.ProjectName = SledShared.ProjectName;
                    viewPathsForm.ProjectDirectory = SledShared.ProjectDirectory;
                    viewPathsForm.AssetDirectory = SledShared.AssetDirectory;
                    viewPathsForm.ProjectFiles = m_projectFilesCollection.Files;
                    viewPathsForm.ShowDialog();
                    
                    break;
                case SledCommand.ProjectMru1:
                    // An MRU entry opens the stored path directly; a path that no longer exists
                    // gets Project_Open's error box.
                    Project_Open(m_mruProjects[0]);
                    break;
                case SledCommand.ProjectMru2:
                    Project_Open(m_mruProjects[1]);
                    break;
                case SledCommand.ProjectMru3:
                    Project_Open(m_mruProjects[2]);
                    break;
                case SledCommand.ProjectMru4:
                    Project_Open(m_mruProjects[3]);
                    break;
                case SledCommand.DebugStart:    // "DEBUG - Start Execution
                    SledTargetConnection.Start();
                    break;
                case SledCommand.DebugStep:    // "DEBUG - Step Into"
                    SledTargetConnection.Step();
                    break;
                case SledCommand.DebugStepOver:    // "DEBUG - Step Over"
                    SledTargetConnection.StepOver();
                    break;
                case SledCommand.DebugStepOut:    // "DEBUG - Step Out"
                    SledTargetConnection.StepOut();
                    break;
                case SledCommand.DebugStop:    // "DEBUG - Interrupt Execution"
                    SledTargetConnection.Stop();
                    break;
                case SledCommand.DebugConnect:    // "DEBUG - Connect"
                    // Without a selected target, the user is offered the target manager instead.
                    Target target = m_targetService.GetSelectedTarget();
                    if (target != null)
                    {
                        SledTargetConnection.Connect(target);
                    }
                    else
                    {
                        if (MessageBox.Show(m_mainForm, Localization.SledRemoteTargetErrorString, Localization.SledRemoteTargetErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
                        {
                            ShowRemoteTargetDlg();
                        }
                    }
                    break;
                case SledCommand.DebugDisconnect:  // "DEBUG - Disconnect"
                    SledTargetConnection.Disconnect();
                    break;
                case SledCommand.TargetTargets:    // "TARGET - Target Manager..."
                    ShowRemoteTargetDlg();
                    break;
                case SledCommand.TargetTTYFilter:    // "TARGET - TTY Filter"
                    SledTTYFilterForm ttyFilterForm = new SledTTYFilterForm();
                    // The dialog receives the live filter list, not a copy, so its edits act on
                    // the list this class filters with.
                    ttyFilterForm.TTYFilterList = m_lstTTYFilters;
                    ttyFilterForm.ShowDialog();
                    break;

                case SledCommand.TargetDeci3Relay:
                    if (SledDeci3RelayWrapper.Deci3RelayRunning)
                    {
                        SledDeci3RelayWrapper.StopDeci3Relay();
                    }
                    else
                    {
                        SledDeci3RelayWrapper.StartDeci3Relay();
                    }
                    break;
                case SledCommand.TargetDeci3RelayForm:
                    SledDeci3RelayForm deci3RelayForm = new SledDeci3RelayForm();
                    deci3RelayForm.TcpPort = SledDeci3RelayWrapper.TcpPort;
                    deci3RelayForm.Deci3Host = SledDeci3RelayWrapper.Deci3Host;
                    deci3RelayForm.Deci3Port = SledDeci3RelayWrapper.Deci3Port;
                    if (deci3RelayForm.ShowDialog() == DialogResult.OK)
                    {
                        SledDeci3RelayWrapper.TcpPort = deci3RelayForm.TcpPort;
                        SledDeci3RelayWrapper.Deci3Host = deci3RelayForm.Deci3Host;
                        SledDeci3RelayWrapper.Deci3Port = deci3RelayForm.Deci3Port;
                        // A running relay is restarted so that the new settings take effect.
                        if (SledDeci3RelayWrapper.Deci3RelayRunning)
                        {
                            SledDeci3RelayWrapper.StopDeci3Relay();
                            SledDeci3RelayWrapper.StartDeci3Relay();
                        }
                    }
                    break;

                case (SledCommand.ProjectToggleBreakpoint):     // "SLED - Toggle Breakpoint"
                    this.ToggleBreakpoint();
                    break;
                case SledCommand.ProjectAddFile:   // "SLED - Add File to Project"
                    Project_FileAdd(this.GetActiveDocument());
                    break;
                case SledCommand.ProjectClearOutputWindow:    // "SLED - Clear Output Window"
                    OutDevice.Clear();
                    break;
                case SledCommand.ProjectChangeAssetDir:    // "SLED - Change Asset Directory..."
                    Project_ChangeAssetDirectory(false);
                    break;      
                // context menu breakpoint commands
                case SledCommand.BreakpointAdd:    // context menu - "Add Breakpoint"
                    // Adding or removing through the editor fires its breakpoint events, and their
                    // handlers update the project.
                    m_activeDocument.Editor.Breakpoint(m_iContextMenu_ClickedLine, true);
                    break;
                case SledCommand.BreakpointRemove:    // context menu - "Remove Breakpoint"
                    m_activeDocument.Editor.Breakpoint(m_iContextMenu_ClickedLine, false);
                    break;
                case SledCommand.BreakpointEnable:    // context menu - "Enable Breakpoint"
                    Project_BreakpointEnableOrDisable(m_activeDocument, m_iContextMenu_ClickedLine, true);
                    break;
                case SledCommand.BreakpointDisable:    // context menu - "Disable Breakpoint"
                    Project_BreakpointEnableOrDisable(m_activeDocument, m_iContextMenu_ClickedLine, false);
                    break;
                case SledCommand.BreakpointCondition:    // context menu - "Condition Breakpoint"
                    Project_BreakpointCondition(m_activeDocument, m_iContextMenu_ClickedLine);
                    break;
                case SledCommand.BreakpointRemoveAll: // context menu - "Remove All Breakpoints"
                    Project_FileRemoveBreakpoints(GetActiveDocument());
                    break;
                }
            }
        }
        
        /// <summary>
        /// Only the MRU commands have dynamic text.
        /// </summary>
        public void UpdateCommand(object commandTag, CommandState state)
        {
            if (commandTag is SledCommand)
            {
                switch ((SledCommand)commandTag)
                {
                case SledCommand.ProjectMru1:
                    UpdateMruProjectState(0, state);
                    break;
                case SledCommand.ProjectMru2:
                    UpdateMruProjectState(1, state);
                    break;
                case SledCommand.ProjectMru3:
                    UpdateMruProjectState(2, state);
                    break;
                case SledCommand.ProjectMru4:
                    UpdateMruProjectState(3, state);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Creating documents from a stream is not supported here; null is returned.
        /// </summary>
        public IDocument NewDocument(string pathName, Stream stream)
        {
            return null;
        }

        /// <summary>
        /// The document service's open requests go through FileOpen, so they are linked to the
        /// project like any other open.
        /// </summary>
        public IDocument OpenDocument(string pathName, string type)
        {
            return FileOpen(pathName);
        }
        
        /// <summary>
        /// Handles the target combo box: a non-empty choice other than the placeholder selects the
        /// target with that name.
        /// </summary>
        public void Update(object controlTag, object value)
        {
            string str = (string)value;

            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            if (str == "Remote Targets")
            {
                return;
            }

            m_targetService.SelectTarget(str);
        }

        /// <summary>
        /// Cancels target-driven project loading, reports the connection and notifies the plugins.
        /// </summary>
        private void SledTargetConnection_TargetConnected(object sender, SledTargetConnectionEventArgs e)
        {
            // cancel the connecting
            m_bAutoProjectLoading = false;

            OutDevice.OutLine(MessageType.DebuggingTTYMessage, Localization.SledConnected);
            m_connectionStatus.Text = Localization.SledConnected + " to " + e.Target;

            // inform the language plugins
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnRemoteTargetConnected(sender, e);
            }
        }

        /// <summary>
        /// Clears the stored stop position and every current-statement marker, notifies the
        /// plugins, saves the project and resets the status text.
        /// </summary>
        private void SledTargetConnection_TargetDisconnected(object sender, SledTargetConnectionEventArgs e)
        {
            m_curBreakpoint = null;

            // set all current statements to false
            foreach (SledDocument sd in m_documentService.OpenDocuments)
            {
                foreach (int num in sd.Editor.CurrentStatements)
                {
                    sd.Editor.CurrentStatement(num, false);
                }
            }

            // inform the language plugins
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnRemoteTargetDisconnected(sender, e);
            }

            // Saving here means breakpoint and plugin state changed during the session is written
            // even if the user never saves.
            Project_Save();

            m_connectionStatus.Text = Localization.SledDisconnected;
        }

        private void SledTargetConnection_TargetError(object sender, SledTargetConnectionEventArgs e)
        {
            // inform the language plugins
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnRemoteTargetError(sender, e);
            }
        }

        /// <summary>
        /// Dispatches a message from the target by its first element. The formats are: up b or e;
        /// pr name projectDir assetDir; tty text; sc scriptPath; rdy; bp line file s or c; and
        /// disconnect. Missing elements or a bad line number throw, and the catch prints the
        /// message parts with the error. Plugins see every non-null message afterwards, whether it
        /// was handled, unknown or failed.
        /// </summary>
        private void SledTargetConnection_TargetMessage(object sender, SledTargetConnectionEventArgs e)
        {
            if (e.Message == null)
            {
                return;
            }

            try
            {
                // Unknown first elements match no case and are left to the plugins alone.
                switch (e.Message[0])
                {
                    case "up":
                        switch (e.Message[1])
                        {
                            case "b":
                                RemoteTargetUpdateBegin();
                                break;
                            case "e":
                                RemoteTargetUpdateEnd();
                                break;
                        }
                        break;
                    case "pr":        // project creation
                        RemoteTargetProjectCreate(e.Message[1], e.Message[2], e.Message[3]);
                        break;
                    case "tty":            // TTY message
                        ProcessTTYMessage(e.Message[1]);
                        break;
                    case "sc":         // project load
                        string szSledPath = e.Message[1].Replace('/', '\\');   // SLED only uses Windows file paths
                        RemoteTargetScriptAdd(szSledPath);
                        break;
                    case "rdy":          // the game has finished loading
                        RemoteTargetReady();
                        break;
                    case "bp":     // hit a breakpoint
                        SledNetBreakpoint bp = new SledNetBreakpoint(e.Message[2].Replace('/', '\\').ToLower(), int.Parse(e.Message[1]), null);
                        if (e.Message[3] == "s")
                        {
                            SledTargetConnection.Debugging = false;
                            RemoteTargetBreakpointStopped(bp);
                        }
                        else if (e.Message[3] == "c")
                        {
                            RemoteTargetBreakpointContinue(bp);
                        }
                        break;
                    case "disconnect":
                        SledTargetConnection.SendDisconnect();
                        break;
                }
            }
            catch (Exception exc)
            {
                OutDevice.OutLine(MessageType.GuiError, string.Format("{0} {1}", Localization.SledDebugTag, Localization.SledDebugErrorProcessingServerMessage));
                foreach (string str in e.Message)
                {
                    OutDevice.Out(MessageType.GuiError, str);
                }
                OutDevice.OutLine(MessageType.GuiError, string.Format("{0}{1} {2} {3}{4}", Environment.NewLine, Localization.SledDebugTag, Localization.SledErrorTag, exc.Message, Environment.NewLine));
            }

            // inform the language plugins
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnRemoteTargetMessage(sender, e);
            }
        }

        private void RemoteTargetUpdateBegin()
        {
        }

        private void RemoteTargetUpdateEnd()
        {
        }

        /// <summary>
        /// Runs once the target has loaded. With no project open, it reports an error and
        /// disconnects. Otherwise functions and all enabled breakpoints are sent before the plugins
        /// are told, and the connected string is sent last.
        /// </summary>
        private void RemoteTargetReady()
        {
            if (!IsProjectActive())
            {
                OutDevice.OutLine(MessageType.GuiError, "Error: No project open! Either open an existing project or set the target up to relay project information to SLED (by using PRIDAREN::LibLuaDebugger::SetSledProjectInfo()).");
                SledTargetConnection.Disconnect();
                return;
            }

            // register our functions
            if (m_projectFilesCollection != null)
            {
                Project_GetFunctions(m_projectFilesCollection.Files);
            }

            // send our breakpoints
            SledTargetConnection.SendBreakpoints(Project_GetNetBreakpoints());

            // notify our plugins
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnRemoteTargetReady();
            }

            // ready to go! -- let them know
            SledTargetConnection.SendString("{connected}");
        }

        /// <summary>
        /// Creates or reuses a project named by the target. If the open project has the same name,
        /// project directory and asset directory, ignoring case, it is kept. Otherwise it is
        /// closed, and Project_New builds or opens the target's project.
        /// </summary>
        private void RemoteTargetProjectCreate(string name, string projectDir, string assetDir)
        {
            // now we can cancel reconnection and treat the project load as the system has already loaded
            m_bAutoProjectLoading = true;

            // UNIX path separators must be converted to Windows path separators for SLED
            string szTargetDir = SledUtil.FixSlashes(projectDir);
            // Both directories are normalised before the comparison below, so the stored and
            // reported spellings are compared the same way.
            string szTargetAssetDir = SledUtil.FixSlashes(assetDir);

            // handle reconnection
            if (IsProjectActive())
            {
                string szCurrentDir = SledUtil.FixSlashes(SledShared.ProjectDirectory);
                string szCurrentAssetDir = SledUtil.FixSlashes(SledShared.AssetDirectory);
                // Comparison ignores case, so a target reporting 'Game' matches an open project
                // named 'game' in the same directories.
                if (SledShared.ProjectName.ToLower() == name.ToLower() &&
                    szCurrentDir.ToLower() == szTargetDir.ToLower() &&
                    szCurrentAssetDir.ToLower() == szTargetAssetDir.ToLower())
                {
                    return;
                }
                else
                {
                    Project_Close();
                }
            }

            Project_New(name, szTargetDir, szTargetAssetDir);
        }

        /// <summary>
        /// Adds a script reported by the target, resolving it against the asset directory; files
        /// that do not exist are ignored.
        /// </summary>
        private void RemoteTargetScriptAdd(string szScript)
        {
            string szAbsPath = SledUtil.GetAbsolutePath(szScript, SledShared.AssetDirectory);

            if (!File.Exists(szAbsPath))
            {
                return;
            }

            Project_FileAdd(szAbsPath);
        }

        /// <summary>
        /// Shows where the target stopped. The file is looked up among project entries by lowercase
        /// relative path and opened. An unknown file is wrapped in a new entry, passed to
        /// Project_FileAdd(ISledProjectFilesFileType) and opened. The stop position is stored only
        /// when a document was found, and then the line is selected with the current-statement
        /// marker.
        /// </summary>
        private void RemoteTargetBreakpointStopped(ISledNetBreakpoint bp)
        {
            ISledDocument sd = null;
            bool bFound = false;

            // clear out the cache
            m_curBreakpoint = null;

            // see if we already know about the file
            if (m_projectFilesCollection != null)
            {
                foreach (SledProjectFilesFileType file in m_projectFilesCollection.Files)
                {
                    // bp.File was lowercased when the message was parsed, so the stored path is
                    // lowercased for the comparison.
                    if (bp.File == file.Path.ToLower())
                    {
                        sd = FileOpen(SledUtil.GetAbsolutePath(file.Path, SledShared.AssetDirectory));
                        bFound = true;
                        break;
                    }
                }
            }

            // otherwise find it!
            if (!bFound)
            {
                string szPath = SledUtil.GetAbsolutePath(bp.File, SledShared.AssetDirectory);
                // A non-empty absolute path is required before a new entry is made for the file.
                if (!string.IsNullOrEmpty(szPath))
                {
                    SledProjectFilesFileType file = new DomObject(SledProjectFilesFileType.Type).CreateInterface<SledProjectFilesFileType>();
                    file.Name = Path.GetFileName(szPath);
                    file.Path = SledUtil.GetRelativePath(szPath, SledShared.AssetDirectory);
                    Project_FileAdd(file);
                    if (file.SledDocument == null)
                    {
                        sd = FileOpen(file);
                    }
                    else
                    {
                        sd = file.SledDocument;
                    }
                }
            }
            
            // show the document open with the current statement
            if (sd != null)
            {
                // Stored after the file is opened, so FileOpenDrawBreakpoints can redraw the
                // marker if this file is closed and opened again while stopped.
                m_curBreakpoint = new SledNetBreakpoint(bp.File, bp.Line, null);
                GotoLine(sd, bp.Line, true);    // use current statement
            }
        }

        /// <summary>
        /// Clears the marker in the first open document whose lowercase path, relative to the asset
        /// directory, equals the breakpoint's file.
        /// </summary>
        private void RemoteTargetBreakpointContinue(ISledNetBreakpoint bp)
        {
            // just find out which document this is coming from and remove the CSI
            foreach (IDocument doc in m_documentService.OpenDocuments)
            {
                ISledDocument sd = (ISledDocument)doc;
                if (bp.File == SledUtil.GetRelativePath(sd.PathName, SledShared.AssetDirectory).ToLower())
                {
                    sd.Editor.CurrentStatement(bp.Line, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Inserting or deleting lines moves breakpoints, so their stored lines are refreshed and
        /// the project is written at once.
        /// </summary>
        private void SledDocument_DocumentLineCountChanged(object sender, DocumentLineCountChangedArgs e)
        {
            ISyntaxEditorControl sec = (ISyntaxEditorControl)sender;
            if (sec == null)
            {
                return;
            }
            SledDocument sd = (SledDocument)sec.Control.Tag;
            if (sd == null)
            {
                return;
            }
            ISledProjectFilesFileType file = sd.SledProjectFile;
            if (file == null)
            {
                return;
            }
            file.RefreshBreakpoints();
            Project_SaveSettings();
        }

        /// <summary>
        /// Stores the clicked line for the breakpoint commands, then shows either a margin menu
        /// built for that line or the fixed text-area menu. In the margin, a line with a breakpoint
        /// offers remove, enable or disable as its state needs, and condition; a line without one
        /// offers add. Remove all appears whenever the document has any breakpoint.
        /// </summary>
        private void SledDocument_ShowContextMenu(object sender, ShowContextMenuEventArg e)
        {
            if (!IsDocumentActive())
            {
                return;
            }

            ISyntaxEditorControl sec = (ISyntaxEditorControl)sender;
            if (sec == null)
            {
                return;
            }

            m_iContextMenu_ClickedLine = e.LineNumber;

            // The region under the mouse decides which menu is shown; only the indicator margin
            // gets breakpoint entries.
            SyntaxEditorRegions region = sec.GetRegion(e.MouseLocation);
            if (region == SyntaxEditorRegions.IndicatorMargin)
            {
                // first fill out the edit commands
                IList<object> commands = new List<object>();
                if (m_activeDocument.IsValidLine(m_iContextMenu_ClickedLine))
                {
                    if (m_activeDocument.IsBreakpointSet(m_iContextMenu_ClickedLine))
                    {
                        commands.Add(SledCommand.BreakpointRemove);
                        if (m_activeDocument.IsBreakpointEnabled(m_iContextMenu_ClickedLine))
                        {
                            commands.Add(SledCommand.BreakpointDisable);
                        }
                        else
                        {
                            commands.Add(SledCommand.BreakpointEnable);
                        }
                        commands.Add(SledCommand.BreakpointCondition);
                    }
                    else
                    {
                        commands.Add(SledCommand.BreakpointAdd);
                    }
                }
                if (m_activeDocument.Editor.GetBreakpoints().Length > 0)
                {
                    commands.Add(SledCommand.BreakpointRemoveAll);
                }
                if (commands.Count > 0)
                {
                    // A null is placed between the breakpoint entries and the fixed entries, as
                    // the static lists do between their groups.
                    commands.Add(null);
                }
                foreach (object tag in s_ContextMenu_IndicatorMargin)
                {
                    commands.Add(tag);
                }

                // that's all for the indicator margin!
                m_commandService.RunContextMenu(commands, m_activeDocument.Control.PointToScreen(e.MouseLocation));
            }
            else
            {
                m_commandService.RunContextMenu(s_ContextMenu_TextArea, m_activeDocument.Control.PointToScreen(e.MouseLocation));
            }
        }

        /// <summary>
        /// Turns a breakpoint set in the editor into a project breakpoint, registers it and writes
        /// the project. It is ignored while this class is drawing breakpoints itself, and for
        /// documents outside the project.
        /// </summary>
        private void SledDocument_BreakpointAdded(object sender, IBreakpoint e)
        {
            if (m_bBreakpointChangingDisable)
            {
                return;
            }

            ISyntaxEditorControl sec = (ISyntaxEditorControl)sender;
            if (sec == null)
            {
                return;
            }
            SledDocument sd = (SledDocument)sec.Control.Tag;
            if (sd == null)
            {
                return;
            }
            ISledProjectFilesFileType file = sd.SledProjectFile;
            if (file == null)
            {
                return;
            }
            file.RefreshBreakpoints();

            SledProjectFilesBreakpointType bp = new DomObject(SledProjectFilesBreakpointType.Type).CreateInterface<SledProjectFilesBreakpointType>();
            bp.Setup(e);
            // The new breakpoint is added to the file's list before registration, so the list and
            // the window agree once registration finishes.
            file.Breakpoints.Add(bp);
            Project_BreakpointAdd(bp);

            Project_SaveSettings();
        }

        /// <summary>
        /// Finds the project breakpoint linked to the removed editor breakpoint by reference and
        /// removes it; an unlinked one changes nothing.
        /// </summary>
        private void SledDocument_BreakpointRemoved(object sender, IBreakpoint e)
        {
            if (m_bBreakpointChangingDisable)
            {
                return;
            }

            ISyntaxEditorControl sec = (ISyntaxEditorControl)sender;
            if (sec == null)
            {
                return;
            }
            SledDocument sd = (SledDocument)sec.Control.Tag;
            if (sd == null)
            {
                return;
            }
            ISledProjectFilesFileType file = sd.SledProjectFile;
            if (file == null)
            {
                return;
            }
            file.RefreshBreakpoints();

            SledProjectFilesBreakpointType bpRemove = null;
            foreach (SledProjectFilesBreakpointType bp in file.Breakpoints)
            {
                if (bp.Breakpoint == e)
                {
                    bpRemove = bp;
                    break;
                }
            }
            if (bpRemove != null)
            {
                Project_BreakpointRemove(bpRemove);

                Project_SaveSettings();
            }
        }

        /// <summary>
        /// Cancels breakpoint changes in any editor whose language id is not exactly Lua, so text
        /// documents cannot hold breakpoints.
        /// </summary>
        private void SledDocument_BreakpointChanging(object sender, BreakpointEventArgs e)
        {
            if (m_bBreakpointChangingDisable)
            {
                return;
            }

            ISyntaxEditorControl sec = (ISyntaxEditorControl)sender;
            if (sec == null)
            {
                return;
            }

            if (sec.CurrentLanguageId != "Lua")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Hover inspection is forwarded to the plugins only while a target is connected.
        /// </summary>
        private void SledDocument_MouseHoveringOverToken(object sender, MouseHoverOverTokenEventArgs e)
        {
            ISyntaxEditorControl sec = (ISyntaxEditorControl)sender;
            if (sec == null)
            {
                return;
            }

            // we can only inspect variables if we are connected
            if (!SledTargetConnection.Connected)
            {
                return;
            }

            // check with each language plug-in
            for (int i = 0; i < m_langPlugins.Count; i++)
            {
                m_langPlugins[i].OnMouseHoveringOverToken(sender, e);
            }
        }
    }
}
