/*
 * Adds Group and Ungroup to the context menu for game documents. DoCommand is called with doing
 * false to decide whether a command applies, and with doing true to carry it out. Grouping creates
 * a new group in the game's object folder, places it at the centre of the selection's combined
 * bounds, and moves each selected game object under it. Ungrouping moves each member of the
 * selected groups back to that folder and deletes the groups.
 */
using System.Collections.Generic;

using Sce.Atf.Applications;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Games.Editors
{
    ///<summary>
    /// Class to register group name and debug menu groups behaviors </summary>
    public class GroupCommands : EditorCommandPlugin
    {
        protected override bool Init(PluginDictionary plugins)
        {
            if (!base.Init(plugins))
            {
                return false;
            }
            // Both commands appear only in the context menu.
            CommandServices.RegisterCommand(CommandService, StandardCommand.Group, CommandVisibility.ContextMenu, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.Ungroup, CommandVisibility.ContextMenu, this);
            return true;
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            IGameDocument doc = editor.Context as IGameDocument;
            if (doc == null)
            {
                // Both commands, for the check and for the action alike, are unavailable outside
                // game documents or when nothing is selected.
                return false;
            }
            ICollection<Pridaren.Collections.Path<DomObject>> selection = editor.LogicalSelection;
            if (selection.Count == 0)
            {
                return false;
            }

            bool retval = true;
            IGame game = doc.Game;
            switch ((StandardCommand)commandTag)
            {
                case StandardCommand.Group:
                    // With doing false, Group falls through with retval true, so it is enabled for
                    // any non-empty selection in a game document.
                    if (doing)
                    {
                        IGameObjectFolder folder = game.GetFolder<IGameObjectFolder>();
                        IGameObjectGroup group = game.CreateGroup();
                        // If the game provides no folder or cannot create a group, nothing changes
                        // but true is still returned.
                        if (folder != null && group != null)
                        {
                            Box box = null;
                            List<IGameObject> objs = new List<IGameObject>();
                            foreach (Pridaren.Collections.Path<DomObject> path in selection)
                            {
                                // Selected items that are not game objects are skipped: they are
                                // neither moved nor counted in the bounds.
                                IGameObject obj = path.Last.CreateInterface<IGameObject>();
                                if (obj != null)
                                {
                                    objs.Add(obj);
                                    Viewers.IBoundable boundable = obj.As<Viewers.IBoundable>();
                                    if (boundable != null)
                                    {
                                        Box objBox = boundable.BoundingBox;
                                        if (objBox != null)
                                        {
                                            // The first non-null box starts the union and each
                                            // later one extends it. Objects without bounds leave
                                            // it unchanged.
                                            if (box == null)
                                            {
                                                box = objBox;
                                            }
                                            else
                                            {
                                                box.Extend(objBox);
                                            }
                                        }
                                    }
                                }
                            }
                            Viewers.IRenderableNode node = group.As<Viewers.IRenderableNode>();
                            if (node != null && box != null)
                            {
                                // Example: two objects with boxes spanning x 0..2 and x 4..6 give
                                // a union of 0..6, so the group is placed at centroid x = 3.
                                node.Translation = box.Centroid;
                            }
                            // The group joins the folder before any object moves. Each object is
                            // then detached from its current parent and added to the group.
                            folder.GameObjects.Add(group);
                            foreach (IGameObject obj in objs)
                            {
                                obj.InternalObject.Parent.RemoveChild(obj.InternalObject);

                                group.GameObjects.Add(obj);
                            }
                        }
                    }
                    break;
                case StandardCommand.Ungroup:
                    // Ungroup is offered only when every selected item is a group. The first
                    // non-group sets retval false and ends the check.
                    if (!doing)
                    {
                        foreach (Pridaren.Collections.Path<DomObject> path in selection)
                        {
                            IGameObjectGroup group = path.Last.CreateInterface<IGameObjectGroup>();
                            if (group == null)
                            {
                                retval = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The selection is copied to an array so the loop does not walk the live
                        // selection while groups are removed from the document.
                        Pridaren.Collections.Path<DomObject>[] paths = new Pridaren.Collections.Path<DomObject>[selection.Count];
                        selection.CopyTo(paths, 0);
                        foreach (Pridaren.Collections.Path<DomObject> path in paths)
                        {
                            IGameObjectGroup group = path.Last.CreateInterface<IGameObjectGroup>();
                            Ungroup(game, group);
                        }
                        // Cleared because the selected groups no longer exist in the document.
                        editor.Context.Selection.Clear();
                    }
                    break;
            }

            return retval;
        }

        private void Ungroup(IGame game, IGameObjectGroup group)
        {
            // Members are copied out first, since the loop removes them from group.GameObjects.
            IGameObject[] objects = new IGameObject[group.GameObjects.Count];
            group.GameObjects.CopyTo(objects, 0);

            foreach (IGameObject obj in objects)
            {
                group.GameObjects.Remove(obj);
                // Members go to the game's object folder, not to the group's former parent.
                game.GetFolder<IGameObjectFolder>().GameObjects.Add(obj);
            }
            // The emptied group is removed only after all of its members have been moved out.
            group.InternalObject.Parent.RemoveChild(group.InternalObject);
        }

        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            var tags = new List<object>();
            // Both tags are returned whatever was clicked. Whether each one applies is decided in
            // DoCommand.
            tags.Add(StandardCommand.Group);
            tags.Add(StandardCommand.Ungroup);
            return tags;
        }
        
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            // Tags other than Group and Ungroup get an empty name.
            string text = "";
            switch ((StandardCommand)commandTag)
            {
                case StandardCommand.Group:
                    text = Localization.Group;
                    break;
                case StandardCommand.Ungroup:
                    text = Localization.Ungroup;
                    break;
            }

            return text;
        }
    }
}
