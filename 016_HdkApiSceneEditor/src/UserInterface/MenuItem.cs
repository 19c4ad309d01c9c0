/*
 * Holds a script-defined menu command: its display settings and the events that decide whether it
 * is enabled and what it does. After a Menu registers it, RegisterCallBacks stores the editor
 * command info and subscribes to the script command's DoCommand and CanDoCommand notifications.
 * Those handlers forward to the public CanExecute and Execute events, toggling the item's check
 * mark first when it is toggleable.
 */
using System;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.Editors.Services;

using Home.Scripting.Attributes;
using Home.Editors;

namespace HdkApi.SceneEditor.UserInterface
{
    [HdkClassDoc("MenuItem", "MenuItem represents an item within a Menu in the Scene Editor UI, it provides access to properties about the menu item such as what icon it uses and whether it has a button associated with it, for a menu item to be visible it must be added to a Menu through AddMenuItem, to create a new MenuItem call MenuManager.CreateMenuItem")]
    [HDKLibrary("UserInterface")]
    [HdkExample("ui_example.py")]
    [HdkTest("Tests/UI_test.py")]
    [HdkVersion("1.55")]
    [HdkAuthor("ui_author@studio.example")]
    [HdkSeeAlso(typeof(MenuManager), typeof(Menu))]
    [HdkAccess(HdkAccessType.External)]
    public class MenuItem
    {
        /// <summary>
        /// The id comes from MenuManager and later becomes the command id under which the item is
        /// registered.
        /// </summary>
        internal MenuItem(string displayText, string menuItemId)
        {
            DisplayText = displayText;
            m_menuItemId = menuItemId;
        }

        /// <summary>
        /// Must run before the command can fire, since Toggle dereferences the stored CommandInfo.
        /// </summary>
        internal void RegisterCallBacks(EditorScriptCommand sceneScriptCommand, CommandInfo commandInfo)
        {
            m_commandInfo = commandInfo;
            m_sceneScriptCommand = sceneScriptCommand;
            m_sceneScriptCommand.DoCommand += EditorScriptCommand_DoCommand;
            m_sceneScriptCommand.CanDoCommand += EditorScriptCommand_CanDoCommand;
        }

        internal string MenuItemId { get { return m_menuItemId; } }

        /// <summary>
        /// With no CanExecute subscriber, CanDo keeps whatever value the editor set before raising
        /// the event.
        /// </summary>
        private void EditorScriptCommand_CanDoCommand(object sender, CanDoEventArgs e)
        {
            if (CanExecute != null)
            {
                e.CanDo = CanExecute();
            }
        }

        /// <summary>
        /// Runs only when Execute has subscribers, so an item with no handler never toggles its
        /// check mark.
        /// </summary>
        private void EditorScriptCommand_DoCommand(object sender, System.EventArgs e)
        {
            if (Execute != null)
            {
                //toggle this commands check box first
                Toggle();

                Execute(sender, e);
            }                
        }

        /// <summary>
        /// Flips the check mark on the editor's menu entry; for example, a toggleable item shown
        /// unchecked becomes checked on its first execution, before the Execute handlers run.
        /// </summary>
        private void Toggle()
        {
            if (Toggleable)
                m_commandInfo.MenuItem.Checked = !m_commandInfo.MenuItem.Checked;
        }

        [HdkPropertyDoc("DisplayText", "The text which is displayed for the menu item")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public string DisplayText
        {
            get{return m_displayText;}
            set{m_displayText = value;}
        }

        [HdkPropertyDoc("Description", "The menu item description")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [HdkPropertyDoc("IconPath", "The path to the menu item's icon, or None if an icon is not required")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public string IconPath
        {
            get { return m_iconPath; }
            set { m_iconPath = value; }
        }

        [HdkPropertyDoc("Shortcut", "The menu item's keyboard shortcut, or Keys.None if no shortcut is required")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public Keys Shortcut
        {
            get { return m_shortcut; }
            set { m_shortcut = value; }
        }

        [HdkPropertyDoc("Toggleable", "Whether the menu item can be toggled on and off")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public bool Toggleable
        {
            get { return m_toggleable; }
            set { m_toggleable = value; }
        }

        [HdkPropertyDoc("HasToolbarButton", "Whether the menu item should also have a button on the Scene Editor toolbar")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public bool HasToolbarButton
        {
            get { return m_hasToolbarButton; }
            set { m_hasToolbarButton = value; }
        }

        [HdkEventDoc("Execute", "Event called when the MenuItem is executed (clicked/ shortcut pressed)")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public event EventHandler Execute;

        [HdkEventDoc("CanExecute", "Event called to determine whether a MenuItem is enabled and can be executed")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        public event CanExecuteHandler CanExecute;

        /// <summary>
        /// Script handlers return false to disable the item; with several subscribers, only the
        /// last handler's result is used.
        /// </summary>
        [HdkDelegateDoc("CanExecuteHandler", "Delegate used with the CanExecute event")]
        [HdkVersion("1.55")]
        [HdkAccess(HdkAccessType.External)]
        [return: HdkReturnValueDoc("bool", "Return False to disable the menu item")]
        public delegate bool CanExecuteHandler();

        private EditorScriptCommand m_sceneScriptCommand;
        private CommandInfo m_commandInfo;

        private string m_displayText;
        private string m_description;
        private bool m_toggleable;
        private string m_iconPath;
        private Keys m_shortcut;
        private bool m_hasToolbarButton;
        private string m_menuItemId;
    }
}
