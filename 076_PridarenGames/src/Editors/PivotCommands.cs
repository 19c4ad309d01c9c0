/*
 * Adds a Center Pivot command, shown on the Edit menu and as a button and offered in every context
 * menu. It moves the rotation pivot of each selected renderable node to the centre of the node's
 * bounding box, expressed in the node's own space. DoCommand first checks that every selected item
 * is a renderable node, and only then, when doing, changes them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Commands for editing the rotation pivot of renderable nodes</summary>
    public class PivotCommands : EditorCommandPlugin
    {

        #region ===  IInitializable Members  ===

        protected override bool Init(PluginDictionary plugins)
        {
            bool result = base.Init(plugins);
            // The command is registered only when the base plugin initialized, and the base result
            // is returned either way.
            if (result)
            {
                CommandServices.RegisterCommand(
                    CommandService,
                    Command.CenterPivot,
                    StandardMenu.Edit,
                    CommandGroup,
                    Localization.CenterPivot,
                    Localization.CenterPivot,
                    Keys.None,
                    Resources.Centroid,
                    CommandVisibility.Buttons | CommandVisibility.Menu,
                    this);
            }

            return result;
        }

        #endregion

        #region ===  IContextMenuCommandProvider Members  ===

        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            // The same tag is returned for any target or clicked object; DoCommand decides whether
            // the command is enabled.
            return new List<object>() { Command.CenterPivot, };
        }

        #endregion

        #region ===  CommandPlugin overrides  ===

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            Command cmd = (Command)commandTag;

            if (cmd == Command.CenterPivot)
            {
                // A first pass over the whole selection. If any selected object can't expose
                // IRenderableNode, the command reports false and no node is changed, so a mixed
                // selection is all-or-nothing.
                foreach (Path<DomObject> path in editor.Context.Selection)
                {
                    IRenderableNode node = path.Last.CreateInterface<IRenderableNode>();
                    if (node == null)
                        return false;
                }

                if (doing)
                {
                    foreach (Path<DomObject> path in editor.Context.Selection)
                    {
                        IRenderableNode node = path.Last.CreateInterface<IRenderableNode>();
                        CenterPivot(node);
                    }
                }
            }

            // With an empty selection the loops do nothing and the command reports false.
            return editor.Context.Selection.Count > 0;
        }

        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            string name = string.Empty;

            Command cmd = (Command)commandTag;
            if (cmd == Command.CenterPivot)
            {
                name = Localization.CenterPivot;
            }

            return name;
        }

        void CenterPivot(IRenderableNode node)
        {
            Matrix4F invMat = new Matrix4F();
            // Passing the bounding box through the inverse transform expresses it in the node's
            // local frame before its centre is taken.
            invMat.Invert(node.Transform);
            Box box = node.BoundingBox;
            box.Transform(invMat);
            // Centre of the box: a min of (0, 0, 0) and a max of (2, 4, 6) give a pivot of (1, 2,
            // 3).
            Vec3F newPivot = (box.Min + box.Max) * 0.5f;
            node.RotatePivot = newPivot;
        }

        #endregion

        #region ===  private variables & methods  ===

        private static string CommandGroup = "PrivotCommands";

        private static object[] s_commands = new object[]
        {
            Command.CenterPivot,
        };

        enum Command
        {
            CenterPivot,
        }

        #endregion
    }
}
