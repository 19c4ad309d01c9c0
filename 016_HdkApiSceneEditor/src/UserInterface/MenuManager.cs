/*
 * Creates script menus and menu items and keeps a name-to-menu lookup of the menus it created. The
 * static constructor finds the command service and script command client plugins and fails if
 * either is absent. Both menu ids and item ids come from one shared UniqueNamer, using separate
 * base strings. An item only reaches the UI once it is passed to a menu's AddMenuItem.
 */
using System;
using System.Collections.Generic;

using Sce.Atf;
using Pridaren.Editors.Services;

using Home.Scripting.Attributes;
using Home.Editors;

using Pridaren.Games.Editors;

using CommandService = Pridaren.Editors.Host.CommandService;

using LevelEditorApplication = SceneEditor.LevelEditorApplication;

namespace HdkApi.SceneEditor.UserInterface
{
    [HdkClassDoc("MenuManager", "MenuManager is used to add new menus and menu items to the Scene Editor UI, to add a new menu call CreateMenu, to add a new menu item call CreateMenuItem and then pass the returned MenuItem to a menu's AddMenuItem function")]
    [HDKLibrary("UserInterface")]
    [HdkExample("ui_example.py")]
    [HdkTest("Tests/UI_test.py")]
    [HdkVersion("1.55")]
    [HdkAuthor("ui_author@studio.example")]
    [HdkSeeAlso(typeof(Menu), typeof(MenuItem))]
    [HdkAccess(HdkAccessType.External)]
    public static class MenuManager
    {
        /// <summary>
        /// Throws when a plugin is missing; because this is a type initializer, the first call into
        /// MenuManager then fails with a type initialization exception.
        /// </summary>
        static MenuManager()
        {                      
            m_commandService = LevelEditorApplication.Plugins.GetPlugin<CommandService>();
            m_uniqueNamer = new UniqueNamer();

            if (m_commandService == null)
            {
                throw new Exception("Unable to find plugin ICommandService");
            }

            m_commandClient = LevelEditorApplication.Plugins.GetPlugin<ScriptCommandClient>();

            if (m_commandClient == null)
            {
                throw new Exception("Unable to find plugin ScriptCommandClient");
            }
        }

        [HdkVersion("1.55")]
        [HdkMethodDoc("CreateMenu", "Adds a new menu to the top left corner of the Scene Editor UI, the new menu will not appear until a menu item has been added to it (see: Menu.AddMenuItem)")]
        [HdkAccess(HdkAccessType.External)]
        [return: HdkReturnValueDoc("Menu", "The new menu which was created")]
        public static Menu CreateMenu([HdkParameterDoc("name", "The name of the menu to create")]
        string name)
        {
            // Checks the name against all menu texts known to the command service, not only script
            // menus, so a clash with a built-in menu is rejected too.
            bool uniqueMenuName = m_commandService.IsMenuTextUnique(name);
            if (!uniqueMenuName)
            {
                string errorMessage = string.Format("Failed to register menu {0}, a menu with this name already exists", name);
                throw new Exception(errorMessage);
            }

            // register the menu
            string menuId = m_uniqueNamer.Name(m_scriptMenuId);
            MenuInfo menuInfo = CommandServices.RegisterMenu(
                                    m_commandService,
                                    menuId,
                                    name,
                                    string.Empty);

            Menu menu = new Menu(menuInfo);
            // Keyed by display name, so GetMenu can find only menus created through this method.
            m_menus.Add(name, menu);

            return menu;
        }


        [HdkVersion("1.55")]
        [HdkMethodDoc("GetMenu", "Gets an existing menu with the specified name, returns None if no menu with that name can be found, only custom menus can be retrieved, the Scene Editor's core menus such as 'help' can not be accessed")]
        [HdkAccess(HdkAccessType.External)]
        [return: HdkReturnValueDoc("Menu", "A menu with the specified name, or None if that menu does not exist")]
        public static Menu GetMenu([HdkParameterDoc("name", "The name of the menu to get or create")]
        string name)
        {
            // Returns null for unknown names and for the editor's own menus.
            if (m_menus.ContainsKey(name))
            {
                return m_menus[name];
            }
            return null;
        }

        [HdkVersion("1.55")]
        [HdkMethodDoc("CreateMenuItem", "Creates a new menu item, the menu item must be added to a menu before it appears in the Scene Editor UI (see: Menu.AddMenuItem)")]
        [HdkAccess(HdkAccessType.External)]
        [return: HdkReturnValueDoc("MenuItem", "The new menu item which was created")]
        public static MenuItem CreateMenuItem([HdkParameterDoc("displayText", "The display text which will be shown for the menu item")]
        string displayText)
        {
            // Each call yields a new id, so two items with the same display text still get
            // distinct commands.
            string itemId = m_uniqueNamer.Name(m_scriptCommandId);
            return new MenuItem(displayText, itemId);
        }

        private const string m_scriptMenuId = "ScriptMenuId";
        private const string m_scriptCommandId = "ScriptCommandId";

        private static readonly CommandService m_commandService;
        private static readonly ScriptCommandClient m_commandClient;
        private static readonly UniqueNamer m_uniqueNamer;
        /// <summary>
        /// Filled only by CreateMenu; no entry is ever removed.
        /// </summary>
        private static Dictionary<string, Menu> m_menus = new Dictionary<string, Menu>();
    }



}
