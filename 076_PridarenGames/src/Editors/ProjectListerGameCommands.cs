/*
 * Adds an Expand All button command for the project lister, registered with no menu or group. It
 * is offered in the context menu when a game or game-object folder is clicked, and running it
 * calls ExpandAll on the lister.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Game-oriented project list commands</summary>
    public class ProjectListerGameCommands : EditorCommandPlugin
    {

        #region ===  IInitializable Members  ===

        protected override bool Init(PluginDictionary plugins)
        {
            // A failed base initialization stops here, before the command is registered.
            if (!base.Init(plugins))
                return false;

            CommandServices.RegisterCommand(
                CommandService,
                Command.ExpandAll,
                null,
                null,
                Localization.ExpandAll,
                Localization.ExpandAllDesc,
                Keys.None,
                null,
                CommandVisibility.Buttons,
                this);

            return true;
        }

        #endregion

        #region ===  ICommandClient Members  ===

        public override void ActivateTarget(CommandContext target)
        {
            // Activation from any other kind of target is ignored, so only project listers reach
            // the base handling.
            if (target is ProjectLister)
                base.ActivateTarget(target);
        }

        #endregion

        #region ===  IContextMenuCommandProvider Members  ===

        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            DomEditor editor = target as DomEditor;
            if (editor != null)
            {
                DomObject domObj = clicked as DomObject;
                if (domObj != null)
                {
                    // Only DOM objects that can expose a game folder or game interface get the
                    // command. Any other target or clicked item gets the shared empty list.
                    if (domObj.CanCreateInterface<IGameObjectFolder>()
                        || domObj.CanCreateInterface<IGame>())
                        return new object[] { Command.ExpandAll };
                }
            }

            return EmptyCommandList;
        }

        #endregion

        #region ===  CommandPlugin overrides  ===

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // The tag isn't examined: the command is enabled whenever the editor is a
            // ProjectLister, and with doing false it only reports that.
            bool canDo = false;
            ProjectLister projList = editor as ProjectLister;
            if (projList != null)
            {
                canDo = true;
                if (doing)
                {
                    projList.ExpandAll();
                }
            }

            return canDo;
        }

        #endregion

        #region ===  private variables & methods  ===

        enum Command
        {
            ExpandAll,
        }

        #endregion
    }
}
