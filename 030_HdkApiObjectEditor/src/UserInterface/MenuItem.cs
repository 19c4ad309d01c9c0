/*
 * Holds one script-defined menu entry and connects editor command callbacks to script events.
 * MenuManager creates the item with display text and a unique id, and the script sets the other
 * properties. When Menu.AddMenuItem registers the item, it passes in the EditorScriptCommand and
 * CommandInfo through RegisterCallBacks. After that, the editor's CanDoCommand asks CanExecute
 * whether the item is enabled. The editor's DoCommand flips the checked state for toggleable items
 * and then raises Execute.
 */
using System.Windows.Forms;

using Home.Editors;
using Pridaren.Editors.Services;
using Home.Scripting.Attributes;

namespace HdkApi.ObjectEditor.UserInterface
{
    [HDKLibrary("UserInterface")]
    [HdkClassDoc("MenuItem",
@"MenuItem represents an item within a Menu in the Object Editor UI, it provides access to properties about the menu item such as what icon it uses and whether it has a button associated with it, for a menu item to be visible it must be added to a Menu through AddMenuItem, to create a new MenuItem call MenuManager.CreateMenuItem")]
    [HdkAccess(HdkAccessType.Full)]
    [HdkAuthor("hdk.author@tools.example")]
    [HdkVersion("1.60")]
    [HdkSeeAlso(typeof(MenuManager), typeof(Menu))]
    [HdkTest("Tests/UI_test.py")]
    [HdkExample("ui_example.py")]
    public class MenuItem
    {
        /// <summary>
        /// Both stay null until RegisterCallBacks runs. Toggle relies on m_commandInfo, which is
        /// safe to reach only because the command events are wired in that same method.
        /// </summary>
        private EditorScriptCommand m_sceneScriptCommand;
        private CommandInfo m_commandInfo;

        private string m_displayText;
        private string m_description; 
        private bool m_toggleable;
        private string m_iconPath;
        private Keys m_shortcut;
        private bool m_hasToolbarButton;
        private string m_menuItemId;

        internal MenuItem(string displayText, string menuItemId)
        {
            m_displayText = displayText;
            m_menuItemId = menuItemId;
        }

        /// <summary>
        /// Calling this more than once adds the handlers to the command again, so DoCommand would
        /// run Execute once per registration.
        /// </summary>
        internal void RegisterCallBacks(EditorScriptCommand sceneScriptCommand, CommandInfo commandInfo)
        {
            m_commandInfo = commandInfo;
            m_sceneScriptCommand = sceneScriptCommand;
            m_sceneScriptCommand.DoCommand += EditorScriptCommand_DoCommand;
            m_sceneScriptCommand.CanDoCommand += EditorScriptCommand_CanDoCommand;
        }

        internal string MenuItemId
        {
            get { return m_menuItemId; }
        }

        private void EditorScriptCommand_CanDoCommand(object sender, CanDoEventArgs e)
        {
            // With no CanExecute subscriber, e.CanDo is left at whatever the editor supplied. With
            // several subscribers, only the last handler's return value counts.
            if (CanExecute != null)
            {
                e.CanDo = CanExecute();
            }
        }

        private void EditorScriptCommand_DoCommand(object sender, System.EventArgs e)
        {
            // Toggling happens before Execute, so handlers already see the new checked state. A
            // toggleable item with no Execute subscriber never flips its check mark.
            if (Execute != null)
            {
                Toggle();
                Execute(sender, e);
            }
        }

        private void Toggle()
        {
            if (Toggleable)
            {
                // Reads and inverts the check state of the menu item held by the registered
                // CommandInfo, so the state lives in the UI item and not in this class.
                m_commandInfo.MenuItem.Checked = !m_commandInfo.MenuItem.Checked;
            }
        }


        [HdkPropertyDoc("DisplayText", "The text which is displayed for the menu item")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public string DisplayText
        {
            // All of these setters only store the value. Menu.RegisterItem reads them once, when
            // the item is added.
            get { return m_displayText; }
            set { m_displayText = value; }
        }

        [HdkPropertyDoc("Description", "The menu item description")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [HdkPropertyDoc("IconPath", "The path to the menu item's icon, or None if an icon is not required")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public string IconPath
        {
            get { return m_iconPath; }
            set { m_iconPath = value; }
        }

        [HdkPropertyDoc("Shortcut", "The menu item's keyboard shortcut, or Keys.None if no shortcut is required")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public Keys Shortcut
        {
            get { return m_shortcut;}
            set { m_shortcut = value; }
        }

        [HdkPropertyDoc("Toggleable", "Whether the menu item can be toggled on and off")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public bool Toggleable
        {
            get { return m_toggleable; }
            set { m_toggleable = value; }
        }

        [HdkPropertyDoc("HasToolbarButton", "Whether the menu item should also have a button on the Object Editor toolbar")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public bool HasToolbarButton
        {
            get { return m_hasToolbarButton; }
            set { m_hasToolbarButton = value; }
        }

        [HdkEventDoc("Execute", "Event called when the MenuItem is executed (clicked/ shortcut pressed)")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public event System.EventHandler Execute;

        [HdkEventDoc("CanExecute", "Event called to determine whether a MenuItem is enabled and can be executed")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        public event CanExecuteHandler CanExecute;

        /// <summary>
        /// Takes no arguments and returns the enabled state, which the CanDoCommand handler assigns
        /// to e.CanDo.
        /// </summary>
        [HdkDelegateDoc("CanExecuteHandler", "Delegate used with the CanExecute event")]
        [return: HdkReturnValueDoc("bool", "Return False to disable the menu item")]
        [HdkAccess(HdkAccessType.Full)] 
        [HdkVersion("1.60")]
        public delegate bool CanExecuteHandler();
    }
}
