/*
 * Adds two statechart commands, one that adds a statechart to a state and one that deletes a
 * state's empty statecharts, to the editor menu and to the popup menu of states. Init registers
 * them with the command service. Each time DoCommand runs, it resolves the target state from the
 * last selected DOM path. It then either only reports whether the command applies (doing false) or
 * also carries it out (doing true).
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Editors.Selection;

namespace Pridaren.Controls.Statecharts
{
    public class StatechartCommands : EditorCommandPlugin
    {
        /// <summary>
        /// When base initialization fails, registration is skipped and false is returned.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            if (!base.Init(plugins))
            {
                return false;
            }
            base.CommandService.RegisterCommand(Command.AddStatechart, null, null,
                Localization.AddStatechart, Localization.Statechart, Keys.None, null,
                CommandVisibility.Menu, this);

            base.CommandService.RegisterCommand(Command.DeleteEmptyStatecharts, null, null,
                Localization.Statecharts, Localization.DeletesAllEmptyStatecharts, Keys.None, null,
                CommandVisibility.Menu, this);

            return true;
        }

        /// <summary>
        /// Offers both commands only when the clicked item is a DomObject that exposes IStateBase,
        /// and falls back to the base list for anything else.
        /// </summary>
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            DomObject domObject = clicked as DomObject;
            if (domObject != null)
            {
                IStateBase state = domObject.CreateInterface<IStateBase>();
                if (state != null)
                {
                    return new object[] {
                        Command.AddStatechart,
                        Command.DeleteEmptyStatecharts
                    };
                }
            }
            return base.GetPopupCommandTags(target, clicked);
        }

        /// <summary>
        /// Unknown tags give a null name.
        /// </summary>
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            string name = null;
            switch ((Command)commandTag)
            {
                case Command.AddStatechart: name = "Add Statechart"; break;
                case Command.DeleteEmptyStatecharts: name = "Delete Empty Statecharts"; break;
            }
            return name;
        }

        /// <summary>
        /// Returns false, meaning the command does not apply, when the editor's context is not a
        /// statechart document or when the last selected object is not a state that exposes IState.
        /// </summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            IStatechartDocument document = editor.Context as IStatechartDocument;
            if (document == null)
            {
                return false;
            }
            IStateBase state = null;
            Pridaren.Collections.Path<DomObject> path = editor.Context.Selection.LastSelected;
            if (path != null)
            {
                state = path.Last.CreateInterface<IStateBase>();
            }
            if (state == null)
            {
                return false;
            }
            IState target = state.As<IState>();
            if (target == null)
            {
                return false;
            }
            IList<IStatechart> statecharts = target.Statecharts;
            switch ((Command)commandTag)
            {
                case Command.AddStatechart:
                    if (doing)
                    {
                        // The new statechart is created through the document root and sized 32
                        // before it is appended to the state.
                        IStatechart statechart = document.Root.CreateStatechart();
                        statechart.Size = 32;
                        statecharts.Add(statechart);
                    }
                    return true;
                case Command.DeleteEmptyStatecharts:
                    // Deleting is unavailable when the state has no statecharts at all.
                    if (statecharts.Count == 0)
                    {
                        return false;
                    }
                    if (doing)
                    {
                        // The index moves on only when nothing was removed, so the item that
                        // shifts into slot i is also checked. Example: state counts [0, 3, 0]
                        // remove index 0, keep 3, then remove the last one, leaving [3].
                        for (int i = 0; i < statecharts.Count; )
                        {
                            if (statecharts[i].States.Count == 0)
                            {
                                statecharts.RemoveAt(i);
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                    return true;
                default:
                    return false;
            }
        }

        private enum Command
        {
            AddStatechart,
            DeleteEmptyStatecharts
        }
    }
}
