/*
 * Creates script menus and menu items and keeps the created menus in a dictionary keyed by display
 * name. The static constructor looks up the command service and script command client plugins and
 * throws if either is missing, so any failure surfaces on first use of the class. CreateMenu
 * checks that the menu text is unique, registers it under a generated id and wraps it in a Menu.
 * CreateMenuItem only builds an item with a generated id and registers nothing, so the item
 * appears only after a Menu adds it.
 */
using System;
using System.Collections.Generic;
using Home.Editors;
using Home.ObjectEditor;
using Sce.Atf;
using Pridaren.Editors.Services;
using Pridaren.Editors.Plugins;
using Home.Scripting.Attributes;
using CommandService = Pridaren.Editors.Host.CommandService;

namespace HdkApi.ObjectEditor.UserInterface
{
    [HdkClassDoc("MenuManager", 
@"MenuManager is used to add new menus and menu items to the Object Editor UI, to add a new menu call CreateMenu, to add a new menu item call CreateMenuItem and then pass the returned MenuItem to a menu's AddMenuItem function")]
    [HdkAccess(HdkAccessType.Full)]
    [HdkVersion("1.60")]
    [HDKLibrary("UserInterface")]
    [HdkExample("ui_example.py")]
    [HdkTest("Tests/UI_test.py")]
    [HdkSeeAlso(typeof(Menu), typeof(MenuItem))]
    [HdkAuthor("hdk.author@tools.example")]
    public static class MenuManager
    {
        /// <summary>
        /// Base strings passed to the shared UniqueNamer to produce menu and command ids, so a
        /// script never has to choose an id itself.
        /// </summary>
        private const string m_scriptMenuId = "ScriptMenuId";
        private const string m_scriptCommandId = "ScriptCommandId";

        private static readonly CommandService m_commandService;
        private static readonly ScriptCommandClient m_commandClient;
        private static readonly UniqueNamer m_uniqueNamer;
        /// <summary>
        /// Holds only menus created through CreateMenu. The editor's built-in menus never enter it,
        /// so GetMenu cannot return them.
        /// </summary>
        private static Dictionary<string, Menu> m_menus;

        static MenuManager()
        {
            m_menus = new Dictionary<string, Menu>();
            m_commandService = ObjectEditorApplication.Editor.Plugins.GetPlugin<CommandService>();
            m_uniqueNamer = new UniqueNamer();
            // An exception thrown here surfaces to callers as a TypeInitializationException, and
            // every later use of MenuManager fails the same way.
            if (m_commandService == null)
            {
                throw new Exception("Unable to find plugin ICommandService");
            }

            m_commandClient = ObjectEditorApplication.Editor.Plugins.GetPlugin<ScriptCommandClient>();
            if (m_commandClient == null)
            {
                throw new Exception("Unable to find plugin ScriptCommandClient");
            }
        }

        [HdkMethodDoc("CreateMenu",
@"Adds a new menu to the top left corner of the Object Editor UI, the new menu will not appear until a menu item has been added to it (see: Menu.AddMenuItem)")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        [return: HdkReturnValueDoc("Menu", "The new menu which was created")]
        public static Menu CreateMenu([HdkParameterDoc("name", "The name of the menu to create")] string name)
        {
            // Uniqueness is checked against the command service's menu texts, which include menus
            // not created here. A clash throws before an id is generated or anything is
            // registered.
            bool uniqueName = m_commandService.IsMenuTextUnique(name);

            if (uniqueName == false)
            {
                string error = string.Format("Failed to register menu {0}, a menu with this name already exists", name);
                throw new Exception(error);
            }

            string id = m_uniqueNamer.Name(m_scriptMenuId);

            MenuInfo menu = CommandServices.RegisterMenu(m_commandService, id, name, string.Empty);

            Menu newMenu = new Menu(menu);
            // Keyed by the display name, not by the generated id. That matches how GetMenu looks
            // menus up.
            m_menus.Add(name, newMenu);

            return newMenu;
        }

        [HdkMethodDoc("GetMenu", 
@"Gets an existing menu with the specified name, returns None if no menu with that name can be found, only custom menus can be retrieved, the Object Editor's core menus such as 'help' can not be accessed")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.60")]
        [return: HdkReturnValueDoc("Menu", "A menu with the specified name, or None if that menu does not exist")]
        public static Menu GetMenu(
            [HdkParameterDoc("name", "The name of the menu to get or create")] string name)
        {
            // Lookup is by exact key using the dictionary's default comparer, so the name must
            // match the text given to CreateMenu. A null name throws rather than returning null.
            if (m_menus.ContainsKey(name))
            {
                return m_menus[name];
            }
            return null;
        }

        [HdkMethodDoc("CreateMenuItem",
@"Creates a new menu item, the menu item must be added to a menu before it appears in the Object Editor UI (see: Menu.AddMenuItem)")]
        [HdkVersion("1.60")]
        [HdkAccess(HdkAccessType.Full)]
        [return: HdkReturnValueDoc("MenuItem", "The new menu item which was created")]
        public static MenuItem CreateMenuItem(
            [HdkParameterDoc("displayText", "The display text which will be shown for the menu item")] string displayText)
        {
            // Each call draws a new id from the shared namer, so two items with the same display
            // text still get separate commands.
            string id = m_uniqueNamer.Name(m_scriptCommandId);

            return new MenuItem(displayText, id);
        }
    }
}
