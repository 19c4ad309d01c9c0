/*
 * Registers script-created menu items as editor commands under one menu. Each item's icon is
 * registered first and its shortcut is checked for clashes; the item then becomes a command tagged
 * for the menu and optionally the toolbar. A fresh EditorScriptCommand is bound to the item's id
 * in the script command client and wired to the item's callbacks, and finally the menu is
 * refreshed so the new entry appears.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Sce.Atf;
using Sce.Atf.Applications;

using Home.Scripting.Attributes;
using Home.Editors;

using Pridaren.Games.Editors;
using Pridaren.Editors.Services;

using CommandService = Pridaren.Editors.Host.CommandService;

using LevelEditorApplication = SceneEditor.LevelEditorApplication;

namespace HdkApi.SceneEditor.UserInterface
{
    [HdkClassDoc("Menu", "Menu represents a menu in the Scene Editor UI, new items can be added to the menu by calling the AddMenuItem function, a new Menu can be created through MenuManager.CreateMenu")]
    [HDKLibrary("UserInterface")]
    [HdkExample("ui_example.py")]
    [HdkTest("Tests/UI_test.py")]
    [HdkVersion("1.55")]
    [HdkAuthor("ui_author@studio.example")]
    [HdkSeeAlso(typeof(MenuManager), typeof(MenuItem))]
    [HdkAccess(HdkAccessType.External)]
    public class Menu
    {
        internal Menu(MenuInfo menuInfo)
        {
            m_menuInfo = menuInfo;

            // These fields are static, so every new Menu overwrites them with the current plugin
            // instances shared by all menus.
            m_commandService = LevelEditorApplication.Plugins.GetPlugin<CommandService>();
            m_imageService = LevelEditorApplication.Plugins.GetPlugin<IImageService>();
            m_commandClient = LevelEditorApplication.Plugins.GetPlugin<ScriptCommandClient>();
        }

        /// <summary>
        /// The icon must be registered before the command that names it, and a shortcut clash
        /// throws before anything is registered.
        /// </summary>
        private void RegisterItem(MenuItem menuItem)
        {
            RegisterIcon(menuItem.IconPath);         
            CheckShortcut(menuItem.DisplayText, menuItem.Shortcut);

            CommandVisibility tag = CommandVisibility.Menu;
            if (menuItem.HasToolbarButton)
                tag = tag | CommandVisibility.Toolbar;

            //register the command with the ui using the auto created script command id from the MenuItem
            CommandInfo commandInfo =
                CommandServices.RegisterCommand(
                m_commandService,
                menuItem.MenuItemId,
                m_menuInfo.MenuTag,
                null,
                menuItem.DisplayText,
                menuItem.Description,
                menuItem.Shortcut,
                menuItem.IconPath,
                tag,
                m_commandClient);

            //register the script callbacks with the new command
            EditorScriptCommand script = new EditorScriptCommand();
            m_commandClient.RegisterCommand(menuItem.MenuItemId, script);
            menuItem.RegisterCallBacks(script, commandInfo);

            //refresh the menu so the new command appears in it
            MenuInfo refreshedMenu = m_commandService.GetMenuInfo(m_menuInfo.MenuTag);
            if (refreshedMenu != null)
                m_commandService.UpdateMenu(refreshedMenu);
        }

        /// <summary>
        /// Loads the icon from disk only when the image service does not already hold an image for
        /// this path; an empty or null path skips the icon entirely.
        /// </summary>
        private void RegisterIcon(string iconPath)
        {
            if (!string.IsNullOrEmpty(iconPath))
            {
                Image icon = m_imageService.GetImage(iconPath);
                if (icon == null)
                {
                    string fullPath = Path.GetFullPath(iconPath);
                    Bitmap img = new Bitmap(fullPath);
                    m_imageService.RegisterImage(iconPath, img);
                }
            }
        }

        private void CheckShortcut(string itemText, Keys itemShortcut)
        {
            if (itemShortcut != Keys.None)
            {
                // Compared as text against the shortcuts already in use, so a combination such as
                // Control with S is matched by its enum name string.
                string keyString = itemShortcut.ToString();
                if (m_commandService.CommandShortcuts.Contains(keyString))
                {
                    string errorMessage = string.Format("Failed to register UI item {0} to menu {1}, the keyboard shortcut {2} is already in use.", itemText, m_menuInfo.MenuTag, keyString);
                    throw new Exception(errorMessage);
                }
            }
        }

        [HdkVersion("1.55")]
        [HdkMethodDoc("AddMenuItem", "Add a new item to the menu")]
        [HdkAccess(HdkAccessType.External)]
        [HdkAuthor("ui_author@studio.example")]
        public void AddMenuItem([HdkParameterDoc("menuItem", "The item to add to the menu")]
        MenuItem menuItem)
        {
            RegisterItem(menuItem);
        }

        private static CommandService m_commandService;
        private static ScriptCommandClient m_commandClient;
        private static IImageService m_imageService;

        /// <summary>
        /// Identifies this menu through its MenuTag for command registration, error messages and
        /// refreshes.
        /// </summary>
        private readonly MenuInfo m_menuInfo;
    }

}
