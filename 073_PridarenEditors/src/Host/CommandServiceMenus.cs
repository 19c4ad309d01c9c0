using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>What the script APIs ask of the menus: whether a menu's text is free, a registered
    /// menu, the shortcuts in use, a command's menu item, and refreshing one menu's items.</summary>
    public partial class CommandService
    {
        public bool IsMenuTextUnique(string menuText)
        {
            foreach (ToolStripMenuItem menu in m_menus.Values)
                if (menu.Text.Replace("&", "") == menuText.Replace("&", ""))
                    return false;
            return true;
        }

        /// <summary>The menu registered under the tag, null when there is none.</summary>
        public MenuInfo GetMenuInfo(object menuTag)
        {
            ToolStripMenuItem menu;
            return m_menus.TryGetValue(menuTag, out menu) ? new MenuInfo(menuTag, menu.Text, menu.ToolTipText) : null;
        }

        public void UpdateMenu(MenuInfo menuInfo)
        {
            UpdateMenu(GetMenu(menuInfo.MenuTag).DropDownItems);
        }

        /// <summary>The shortcut of each menu item as Keys names it, e.g. "S, Control".</summary>
        public List<string> CommandShortcuts
        {
            get
            {
                var shortcuts = new List<string>();
                AddShortcuts(m_menuStrip.Items, shortcuts);
                return shortcuts;
            }
        }

        private static void AddShortcuts(ToolStripItemCollection items, List<string> shortcuts)
        {
            foreach (ToolStripItem item in items)
            {
                var menuItem = item as ToolStripMenuItem;
                if (menuItem == null)
                    continue;
                if (menuItem.ShortcutKeys != Keys.None)
                    shortcuts.Add(menuItem.ShortcutKeys.ToString());
                AddShortcuts(menuItem.DropDownItems, shortcuts);
            }
        }

        /// <summary>The menu item that runs the command, null when it has none.</summary>
        public ToolStripMenuItem GetMenuItem(object commandTag)
        {
            Registration info;
            return m_commands.TryGetValue(commandTag, out info) ? FindItem(m_menuStrip.Items, info) : null;
        }

        private static ToolStripMenuItem FindItem(ToolStripItemCollection items, Registration info)
        {
            foreach (ToolStripItem item in items)
            {
                var menuItem = item as ToolStripMenuItem;
                if (menuItem == null)
                    continue;
                if (menuItem.Tag == info)
                    return menuItem;
                ToolStripMenuItem found = FindItem(menuItem.DropDownItems, info);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
