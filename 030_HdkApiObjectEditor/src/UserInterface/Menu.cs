/*
 * Wraps one registered editor menu and turns script-created MenuItem objects into commands on it.
 * For each item, AddMenuItem first loads the icon if needed and rejects a shortcut that is already
 * in use. It then registers a command under the item's id and the menu's tag. It pairs that
 * command with a new EditorScriptCommand in the script command client, so that clicks and enable
 * checks reach the MenuItem's events. Finally it refreshes the menu so the new entry appears.
 */
using System;
using System.Windows.Forms;
using Home.Editors;
using Home.ObjectEditor;
using Sce.Atf.Applications;
using Pridaren.Editors.Services;
using Pridaren.Editors.Plugins;
using CommandService = Pridaren.Editors.Host.CommandService;

using Home.Scripting.Attributes;

namespace HdkApi.ObjectEditor.UserInterface
{
    [HDKLibrary("UserInterface")]
    [HdkClassDoc("Menu",
@"Menu represents a menu in the Object Editor UI, new items can be added to the menu by calling the AddMenuItem function, a new Menu can be created through MenuManager.CreateMenu")]
    [HdkAccess(HdkAccessType.Full)]
    [HdkAuthor("hdk.author@tools.example")]
    [HdkVersion("1.60")]
    [HdkExample("ui_example.py")]
    [HdkTest("Tests/UI_test.py")]
    [HdkSeeAlso(typeof(MenuManager), typeof(MenuItem))]
    public class Menu
    {
        /// <summary>
        /// Static, so every Menu shares these service references. Each constructor call fetches
        /// them again from the plugin list and overwrites the values left by earlier instances.
        /// </summary>
        private static CommandService m_commandService;
        private static ScriptCommandClient m_commandClient;
        private static IImageService m_imageService;
        private readonly MenuInfo m_menuInfo;

        internal Menu(MenuInfo menuInfo)
        {
            m_menuInfo = menuInfo;
            m_commandService = ObjectEditorApplication.Editor.Plugins.GetPlugin<CommandService>();
            m_imageService = ObjectEditorApplication.Editor.Plugins.GetPlugin<IImageService>();
            m_commandClient = ObjectEditorApplication.Editor.Plugins.GetPlugin<ScriptCommandClient>();
        }

        /// <summary>
        /// The icon and shortcut steps run before any registration, so a duplicate shortcut throws
        /// before a command exists for the item. The item's properties are read only here, so
        /// changes made after AddMenuItem are not registered.
        /// </summary>
        private void RegisterItem(MenuItem menuItem)
        {
            RegisterIcon(menuItem.IconPath);
            CheckShortcut(menuItem.DisplayText, menuItem.Shortcut);

            // Items appear only in the menu unless HasToolbarButton is set, in which case
            // visibility is widened to All so a toolbar button is added too.
            CommandVisibility commandVisibility = CommandVisibility.Menu;
            if (menuItem.HasToolbarButton)
            {
                commandVisibility = CommandVisibility.All;
            }

            CommandInfo menuCommandInfo = CommandServices.RegisterCommand(
                m_commandService,                 // service (ICommandService)
                menuItem.MenuItemId,              // command id
                m_menuInfo.MenuTag,               // menu tag
                null,                             // group id
                menuItem.DisplayText,             // menu text
                menuItem.Description,             // description
                menuItem.Shortcut,                // shortcut
                menuItem.IconPath,                // icon
                commandVisibility,                // visibility
                m_commandClient);                 // the client command handler

            // add a handler to the UI item
            var sceneScriptCommand = new EditorScriptCommand();
            // The command client is keyed by the same MenuItemId as the registered command, which
            // connects the handler to the command. RegisterCallBacks then hands the MenuItem both
            // objects so it can answer DoCommand and CanDoCommand.
            m_commandClient.RegisterCommand(menuItem.MenuItemId, sceneScriptCommand);
            menuItem.RegisterCallBacks(sceneScriptCommand, menuCommandInfo);

            // update the menu
            var menuInfo = m_commandService.GetMenuInfo(m_menuInfo.MenuTag);
            // The menu is refreshed only if the service still knows the tag. Otherwise the item is
            // registered but no update is requested.
            if (menuInfo != null)
            {
                m_commandService.UpdateMenu(menuInfo);
            }
        }

        private void RegisterIcon(string iconPath)
        {
            if (string.IsNullOrEmpty(iconPath) == false)
            {
                var icon = m_imageService.GetImage(iconPath);
                // Images are keyed by the path string exactly as given. A relative path is
                // resolved against the process's current directory only when the image is first
                // loaded, and later items with the same path reuse the registered bitmap.
                if (icon == null)
                {
                    string fullPath = System.IO.Path.GetFullPath(iconPath);
                    var bitmap = new System.Drawing.Bitmap(fullPath);

                    m_imageService.RegisterImage(iconPath, bitmap);
                }
            }
        }

        private void CheckShortcut(string itemText, Keys itemShortcut)
        {
            if (itemShortcut != Keys.None)
            {
                string shortcutString = itemShortcut.ToString();
                // The shortcut is compared by its Keys enum string form against the service's
                // CommandShortcuts. Keys.None skips the check entirely, so any number of items can
                // have no shortcut.
                if (m_commandService.CommandShortcuts.Contains(shortcutString))
                {
                    string error = string.Format("Failed to register UI item {0} to menu {1}, the keyboard shortcut {2} is already in use.", itemText, m_menuInfo.MenuTag, shortcutString);
                    throw new Exception(error);
                }
            }
        }

        [HdkMethodDoc("AddMenuItem", "Add a new item to the menu")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        [HdkAuthor("hdk.author@tools.example")]
        public void AddMenuItem(
            [HdkParameterDoc("menuItem", "The item to add to the menu")] MenuItem menuItem)
        {
            RegisterItem(menuItem);
        }
    }
}
