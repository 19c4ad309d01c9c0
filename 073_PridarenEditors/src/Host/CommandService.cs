/*
 * Turns command registrations into menu items and toolbar buttons and sends their clicks to client
 * objects. Each command tag maps to one Registration holding its text and the clients that
 * registered it, and every item built for the tag carries that Registration as its Tag, which is
 * how clicks, state refreshes and removal find the item again. Top-level menus are made on first
 * use and ranked by MenuOrder, and items inside a menu are kept in groups with separators between
 * them. GetClient decides which client runs or describes a command. Menu items refresh when their
 * top-level menu drops down, toolbar buttons on each Application.Idle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>
    /// Builds the main menu and toolbar from the registered commands. Menu items are enabled,
    /// renamed and checked through their client each time their menu opens; toolbar buttons
    /// whenever the application is idle. A tag registered by several clients goes to the active
    /// client first, then to the first that can do it.
    /// </summary>
    public partial class CommandService : PluginBase, ICommandService
    {
        /// <summary>
        /// Toolbar buttons get their enabled and checked state only through this Idle handler, so
        /// they change the next time the message loop goes idle, not at once.
        /// </summary>
        public CommandService(MenuStrip menuStrip, ToolStrip toolStrip)
        {
            m_menuStrip = menuStrip;
            m_toolStrip = toolStrip;
            MenuInfo.Edit.ToolStrip = toolStrip;
            Application.Idle += (s, e) => UpdateToolbar();
        }

        /// <summary>
        /// Makes the top-level menu if the tag is new, then sets its caption and tooltip; later
        /// calls with the same tag retitle that same menu.
        /// </summary>
        public void RegisterMenu(object menuTag, string menuText, string description)
        {
            ToolStripMenuItem menu = GetMenu(menuTag);
            menu.Text = menuText;
            menu.ToolTipText = description;
        }

        /// <summary>
        /// Only StandardCommand values found in the standard table are accepted, and anything else,
        /// null included, throws ArgumentException. The table gives menu, group, text and shortcut;
        /// the description is the text without ampersands, e.g. "Save &amp;As..." becomes "Save
        /// As...".
        /// </summary>
        public void RegisterCommand(object commandTag, CommandVisibility visibility, ICommandClient client)
        {
            StandardInfo info;
            if (!(commandTag is StandardCommand) || !s_standard.TryGetValue((StandardCommand)commandTag, out info))
                throw new ArgumentException("Not a standard command: " + commandTag, "commandTag");
            RegisterCommand(commandTag, info.Menu, info.Group, info.Text, info.Text.Replace("&", ""),
                info.Shortcut, null, visibility, client);
        }

        public void RegisterCommand(object commandTag, object menuTag, object groupTag, string menuText,
            string description, ICommandClient client)
        {
            // Menu-only registration with no shortcut and no image.
            RegisterCommand(commandTag, menuTag, groupTag, menuText, description, Keys.None, null,
                CommandVisibility.Menu, client);
        }

        public void RegisterCommand(object commandTag, object menuTag, object groupTag, string menuText,
            string description, Keys shortcut, object image, CommandVisibility visibility, ICommandClient client)
        {
            Registration info;
            // A tag is built into the UI once: a later registration only adds its client if that
            // client is not already listed, and its text, menu, group, shortcut, image and
            // visibility are ignored.
            if (m_commands.TryGetValue(commandTag, out info))
            {
                // Another client for a command already shown: it is offered the command too.
                if (!info.Clients.Contains(client))
                    info.Clients.Add(client);
                return;
            }
            // This Registration becomes the Tag of every item created below, so later lookups
            // compare against it by reference.
            info = new Registration { Tag = commandTag, Text = menuText };
            info.Clients.Add(client);
            m_commands.Add(commandTag, info);

            // Resolved once and shared by the menu item and the toolbar button.
            Image picture = GetImage(image);
            // Without a menu tag nothing goes into a menu, even when Menu visibility is asked for.
            if ((visibility & CommandVisibility.Menu) != 0 && menuTag != null)
            {
                // Slashes make submenus: "Align/Lefts" builds or reuses an "Align" submenu and
                // puts a "Lefts" item in it; only the first submenu level is placed by group,
                // deeper ones are appended in order.
                string[] path = menuText.Split('/');
                ToolStripMenuItem menu = GetMenu(menuTag), parent = menu;
                for (int i = 0; i < path.Length - 1; i++)
                    parent = GetSubmenu(parent, groupTag, path[i], parent == menu);
                var item = new ToolStripMenuItem(path[path.Length - 1], picture) { Tag = info, ToolTipText = description };
                // Shift with a letter or digit is no shortcut (as .NET's IsValidShortcut says; Mono's takes it, and text boxes then lose those capitals)
                Keys key = shortcut & Keys.KeyCode;
                // A shortcut failing these checks is simply not assigned and the item is still
                // added; e.g. Control|Shift|S is kept, while Shift|A is dropped because its only
                // modifier is Shift and A lies between D0 and Z.
                if (shortcut != Keys.None && ToolStripManager.IsValidShortcut(shortcut) && !((shortcut & Keys.Modifiers) == Keys.Shift && key >= Keys.D0 && key <= Keys.Z))
                    item.ShortcutKeys = shortcut;
                // The client is chosen at click time through GetClient, not fixed at registration.
                item.Click += (s, e) => DoCommand(info);
                // Items directly under the top-level menu join their group; items inside a submenu
                // go after that submenu's existing items.
                if (parent == menu)
                    AddToGroup(menu, groupTag, item);
                else
                    parent.DropDownItems.Add(item);
            }
            // Toolbar placement does not depend on the menu tag.
            if ((visibility & CommandVisibility.Toolbar) != 0)
            {
                // A button shows its picture alone when there is one, otherwise the text with
                // slashes turned into spaces, e.g. "Align/Lefts" shows as "Align Lefts".
                var button = new ToolStripButton(picture == null ? menuText.Replace("/", " ") : null, picture)
                {
                    Tag = info,
                    ToolTipText = description,
                    DisplayStyle = picture == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.Image,
                };
                button.Click += (s, e) => DoCommand(info);
                // Buttons are appended, so toolbar order is registration order.
                m_toolStrip.Items.Add(button);
            }
        }

        /// <summary>
        /// Unknown tags and unlisted clients change nothing. Items are removed only when the last
        /// client leaves; submenus, separators and top-level menus that become empty are left where
        /// they are.
        /// </summary>
        public void UnregisterCommand(object commandTag, ICommandClient client)
        {
            Registration info;
            if (!m_commands.TryGetValue(commandTag, out info))
                return;
            info.Clients.Remove(client);
            if (info.Clients.Count > 0)
                return;
            m_commands.Remove(commandTag);
            RemoveItems(m_menuStrip.Items, info);
            RemoveItems(m_toolStrip.Items, info);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift items still to be visited, and descends into
        /// every drop-down item, so matches at any submenu depth are found.
        /// </summary>
        private static void RemoveItems(ToolStripItemCollection items, Registration info)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].Tag == info)
                    items.RemoveAt(i);
                else if (items[i] is ToolStripDropDownItem)
                    RemoveItems(((ToolStripDropDownItem)items[i]).DropDownItems, info);
            }
        }

        /// <summary>
        /// Builds a new context menu from the tags in order and skips tags that are not registered.
        /// A null or PopupSeparator tag adds a separator only when the menu is not empty and does
        /// not already end in one, so separators never lead or come in pairs, though one can trail.
        /// </summary>
        public void RunContextMenu(IEnumerable<object> commandTags, Point screenPoint)
        {
            var menu = new ContextMenuStrip();
            foreach (object tag in commandTags)
            {
                Registration info;
                if (tag == null || Equals(tag, CommandContext.PopupControlTags.PopupSeparator))
                {
                    if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
                        menu.Items.Add(new ToolStripSeparator());
                }
                else if (m_commands.TryGetValue(tag, out info))
                {
                    // The caption is the last path segment of the registered text, e.g.
                    // "Align/Lefts" gives "Lefts"; Update runs at once because no DropDownOpening
                    // refresh happens for this menu.
                    var item = new ToolStripMenuItem(info.Text.Substring(info.Text.LastIndexOf('/') + 1)) { Tag = info };
                    item.Click += (s, e) => DoCommand(info);
                    Update(info, item);
                    menu.Items.Add(item);
                }
            }
            // An empty menu is not shown.
            if (menu.Items.Count > 0)
                menu.Show(screenPoint);
        }

        /// <summary>
        /// Null clears the preference, so GetClient falls back to the first capable client.
        /// </summary>
        public void SetActiveClient(ICommandClient client)
        {
            m_activeClient = client;
        }

        /// <summary>Runs the command with the given tag as its menu item would; false when no client can.</summary>
        public bool DoCommand(object commandTag)
        {
            // A null tag makes the dictionary lookup throw ArgumentNullException.
            Registration info;
            return m_commands.TryGetValue(commandTag, out info) && DoCommand(info);
        }

        /// <summary>
        /// Returns false and runs nothing when no registered client says it can do the command.
        /// </summary>
        private bool DoCommand(Registration info)
        {
            ICommandClient client = GetClient(info);
            if (client == null)
                return false;
            client.DoCommand(info.Tag);
            return true;
        }

        /// <summary>
        /// Example: clients A then B registered the tag and B is active; if B can do it, B is used,
        /// otherwise A is asked first, then B again. A set active client that never registered the
        /// tag is ignored.
        /// </summary>
        private ICommandClient GetClient(Registration info)
        {
            if (m_activeClient != null && info.Clients.Contains(m_activeClient) && m_activeClient.CanDoCommand(info.Tag))
                return m_activeClient;
            foreach (ICommandClient client in info.Clients)
                if (client.CanDoCommand(info.Tag))
                    return client;
            return null;
        }

        /// <summary>Sets the item's enabled state, text and check from the command's client.</summary>
        private void Update(Registration info, ToolStripItem item)
        {
            ICommandClient client = GetClient(info);
            // With no capable client the item is disabled and keeps its previous text and check.
            item.Enabled = client != null;
            if (client == null)
                return;
            // The state starts from the current caption, unchecked, so a client that leaves it
            // unchanged keeps the caption and clears the check.
            var state = new CommandState(item.Text, false);
            client.UpdateCommand(info.Tag, state);
            var menuItem = item as ToolStripMenuItem;
            if (menuItem != null)
            {
                menuItem.Text = state.Text;
                menuItem.Checked = state.Check;
            }
            // Buttons take only the check; their text or image stays as built.
            var button = item as ToolStripButton;
            if (button != null)
                button.Checked = state.Check;
        }

        /// <summary>
        /// Items without a Registration tag, such as ones other code adds to the toolbar, are left
        /// alone.
        /// </summary>
        private void UpdateToolbar()
        {
            foreach (ToolStripItem item in m_toolStrip.Items)
            {
                var info = item.Tag as Registration;
                if (info != null)
                    Update(info, item);
            }
        }

        /// <summary>
        /// Recurses only into menu items without a Registration, which are submenus, so every
        /// command item under the opened menu is refreshed; separators are skipped.
        /// </summary>
        private void UpdateMenu(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                var menuItem = item as ToolStripMenuItem;
                if (menuItem == null)
                    continue;
                var info = menuItem.Tag as Registration;
                if (info != null)
                    Update(info, menuItem);
                else
                    UpdateMenu(menuItem.DropDownItems);
            }
        }

        /// <summary>The top-level menu for the tag, made on first use: standard menus in their order, others before Window.</summary>
        private ToolStripMenuItem GetMenu(object menuTag)
        {
            ToolStripMenuItem menu;
            if (m_menus.TryGetValue(menuTag, out menu))
                return menu;
            // A standard menu shows an ampersand before its enum name, e.g. StandardMenu.File
            // gives "&File"; any other tag shows its ToString.
            menu = new ToolStripMenuItem(menuTag is StandardMenu ? "&" + menuTag : menuTag.ToString()) { Tag = menuTag };
            menu.DropDownOpening += (s, e) => UpdateMenu(menu.DropDownItems);
            // Inserts after every existing menu whose MenuOrder is at most this order, so equal
            // ranks keep creation order; a new custom menu takes Window's value as its order,
            // while MenuOrder ranks custom menus already in the strip one below Window.
            int order = menuTag is StandardMenu ? (int)menuTag : (int)StandardMenu.Window;
            int index = 0;
            while (index < m_menuStrip.Items.Count && MenuOrder(m_menuStrip.Items[index].Tag) <= order)
                index++;
            m_menuStrip.Items.Insert(index, menu);
            // Keyed by the tag's own equality, so equal tags share one menu.
            m_menus.Add(menuTag, menu);
            return menu;
        }

        private static int MenuOrder(object menuTag)
        {
            return menuTag is StandardMenu ? (int)menuTag : (int)StandardMenu.Window - 1;
        }

        /// <summary>The submenu of that name among the items, made when missing.</summary>
        private ToolStripMenuItem GetSubmenu(ToolStripMenuItem menu, object groupTag, string text, bool top)
        {
            // Only untagged menu items count as submenus, so a command item with the same caption
            // is never reused; the group is used only when a new submenu is placed at the top
            // level.
            foreach (ToolStripItem item in menu.DropDownItems)
                if (item is ToolStripMenuItem && item.Text == text && item.Tag == null)
                    return (ToolStripMenuItem)item;
            var submenu = new ToolStripMenuItem(text);
            if (top)
                AddToGroup(menu, groupTag, submenu);
            else
                menu.DropDownItems.Add(submenu);
            return submenu;
        }

        /// <summary>
        /// Adds the item after the last item of its group in the menu; a new group goes at the end,
        /// behind a separator.
        /// </summary>
        private void AddToGroup(ToolStripMenuItem menu, object groupTag, ToolStripItem item)
        {
            // All null group tags share this one key, so ungrouped items form a single group.
            object key = groupTag ?? string.Empty;
            ToolStripItemCollection items = menu.DropDownItems;
            int last = -1;
            // Example: the items are Undo and Redo in Edit, a separator, then Cut in EditOther;
            // adding Copy in EditOther finds Cut at index 3 and inserts at 4, while adding Select
            // All in a new group appends a separator and then the item.
            for (int i = 0; i < items.Count; i++)
            {
                object group;
                // Items this method did not place, separators included, have no entry and belong
                // to no group.
                if (m_itemGroups.TryGetValue(items[i], out group) && Equals(group, key))
                    last = i;
            }
            if (last >= 0)
                items.Insert(last + 1, item);
            else
            {
                if (items.Count > 0)
                    items.Add(new ToolStripSeparator());
                items.Add(item);
            }
            // Recorded after the insert so the next item of the same group lands behind this one.
            m_itemGroups[item] = key;
        }

        /// <summary>
        /// Returns null for an empty name, for a name when Plugins is null or holds no
        /// IImageService, and for any object that is neither a string nor an Image.
        /// </summary>
        private Image GetImage(object image)
        {
            var name = image as string;
            if (!string.IsNullOrEmpty(name) && Plugins != null)
            {
                IImageService images = Plugins.TryGetPlugin<IImageService>();
                return images != null ? images.GetImage(name) : null;
            }
            return image as Image;
        }

        /// <summary>
        /// One per command tag: Text is the registered menu text with its slash path, and Clients
        /// keeps registration order, the order GetClient falls back through.
        /// </summary>
        private class Registration
        {
            public object Tag;
            public string Text;
            public readonly List<ICommandClient> Clients = new List<ICommandClient>();
        }

        /// <summary>
        /// Menu, group, caption and shortcut used when a standard command is registered by tag
        /// alone.
        /// </summary>
        private struct StandardInfo
        {
            public StandardInfo(StandardMenu menu, StandardCommandGroup group, string text, Keys shortcut)
            {
                Menu = menu;
                Group = group;
                Text = text;
                Shortcut = shortcut;
            }

            public readonly StandardMenu Menu;
            public readonly StandardCommandGroup Group;
            public readonly string Text;
            public readonly Keys Shortcut;
        }

        /// <summary>
        /// Only commands listed here can use the short RegisterCommand overload; any other
        /// StandardCommand value is rejected there.
        /// </summary>
        private static readonly Dictionary<StandardCommand, StandardInfo> s_standard = new Dictionary<StandardCommand, StandardInfo>
        {
            { StandardCommand.FileSave, new StandardInfo(StandardMenu.File, StandardCommandGroup.File, "&Save", Keys.Control | Keys.S) },
            { StandardCommand.FileSaveAs, new StandardInfo(StandardMenu.File, StandardCommandGroup.File, "Save &As...", Keys.None) },
            { StandardCommand.FileSaveAll, new StandardInfo(StandardMenu.File, StandardCommandGroup.File, "Save A&ll", Keys.Control | Keys.Shift | Keys.S) },
            { StandardCommand.FileClose, new StandardInfo(StandardMenu.File, StandardCommandGroup.File, "&Close", Keys.None) },
            { StandardCommand.EditUndo, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.Edit, "&Undo", Keys.Control | Keys.Z) },
            { StandardCommand.EditRedo, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.Edit, "&Redo", Keys.Control | Keys.Y) },
            { StandardCommand.EditCut, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "Cu&t", Keys.Control | Keys.X) },
            { StandardCommand.EditCopy, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "&Copy", Keys.Control | Keys.C) },
            { StandardCommand.EditPaste, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "&Paste", Keys.Control | Keys.V) },
            { StandardCommand.EditDelete, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "&Delete", Keys.Delete) },
            { StandardCommand.EditSelectAll, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditSelectAll, "Select &All", Keys.Control | Keys.A) },
            { StandardCommand.EditDeselectAll, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditSelectAll, "D&eselect All", Keys.None) },
            { StandardCommand.EditInvertSelection, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditSelectAll, "&Invert Selection", Keys.None) },
            { StandardCommand.EditLock, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "&Lock", Keys.None) },
            { StandardCommand.EditUnlock, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "U&nlock", Keys.None) },
            { StandardCommand.Group, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "&Group", Keys.Control | Keys.G) },
            { StandardCommand.Ungroup, new StandardInfo(StandardMenu.Edit, StandardCommandGroup.EditOther, "U&ngroup", Keys.Control | Keys.Shift | Keys.G) },
            { StandardCommand.FitAll, new StandardInfo(StandardMenu.View, StandardCommandGroup.EditOther, "&Fit All", Keys.None) },
            { StandardCommand.TransformAlignLeft, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Align &Lefts", Keys.None) },
            { StandardCommand.TransformAlignTop, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Align &Tops", Keys.None) },
            { StandardCommand.TransformAlignRight, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Align &Rights", Keys.None) },
            { StandardCommand.TransformAlignCenter, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Align &Centers", Keys.None) },
            { StandardCommand.TransformAlignBottom, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Align &Bottoms", Keys.None) },
            { StandardCommand.TransformAlignMiddle, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Align &Middles", Keys.None) },
            { StandardCommand.TransformSnapToGrid, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "&Snap to Grid", Keys.None) },
            { StandardCommand.TransformMatchWidth, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Make Same &Width", Keys.None) },
            { StandardCommand.TransformMatchHeight, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Make Same &Height", Keys.None) },
            { StandardCommand.TransformMatchSize, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Make Same Si&ze", Keys.None) },
            { StandardCommand.TransformSizeToGrid, new StandardInfo(StandardMenu.Modify, StandardCommandGroup.EditOther, "Size to &Grid", Keys.None) },
            { StandardCommand.WindowTileHorizontal, new StandardInfo(StandardMenu.Window, StandardCommandGroup.Window, "Tile &Horizontally", Keys.None) },
            { StandardCommand.WindowTileVertical, new StandardInfo(StandardMenu.Window, StandardCommandGroup.Window, "Tile &Vertically", Keys.None) },
            { StandardCommand.WindowTileOverlapping, new StandardInfo(StandardMenu.Window, StandardCommandGroup.Window, "&Cascade", Keys.None) },
            { StandardCommand.Help, new StandardInfo(StandardMenu.Help, StandardCommandGroup.Help, "&Help", Keys.F1) },
            { StandardCommand.Help_About, new StandardInfo(StandardMenu.Help, StandardCommandGroup.Help, "&About...", Keys.None) },
        };

        private readonly MenuStrip m_menuStrip;
        private readonly ToolStrip m_toolStrip;
        /// <summary>
        /// Every registered command by tag, looked up with the tags' own equality.
        /// </summary>
        private readonly Dictionary<object, Registration> m_commands = new Dictionary<object, Registration>();
        /// <summary>
        /// Top-level menus by menu tag, filled by GetMenu.
        /// </summary>
        private readonly Dictionary<object, ToolStripMenuItem> m_menus = new Dictionary<object, ToolStripMenuItem>();
        /// <summary>
        /// Group key of each item AddToGroup placed, used to find where the next item of that group
        /// goes.
        /// </summary>
        private readonly Dictionary<ToolStripItem, object> m_itemGroups = new Dictionary<ToolStripItem, object>();
        /// <summary>
        /// Preferred client for the commands it registered; null means no preference.
        /// </summary>
        private ICommandClient m_activeClient;
    }
}
