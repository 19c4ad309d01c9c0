/*
 * Sets how the active design control draws. ActivateTarget keeps the last IRenderableView.
 * DoCommand edits that view's active control's RenderState and repaints it. UpdateCommand reads
 * the same flags back into check marks. The Solid and Wireframe bits pick one of three shadings;
 * Textured, Lit and CullBackFace are toggled on their own.
 */
using System.Windows.Forms;

using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Graphics;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// The View menu's render modes (smooth, wireframe, outlined, textured, lighting, back faces):
    /// each turns its flags on or off in the active design control's render state; Cycle Modes
    /// steps through smooth, wireframe and outlined.</summary>
    public class RenderCommands : EditorCommandPlugin
    {
        protected enum Command
        {
            Smooth,
            Wireframe,
            Outlined,
            Textured,
            Lighting,
            BackFace,
            CycleRenderModes,
        }

        private enum CommandGroup
        {
            Render
        }

        protected override bool Init(PluginDictionary plugins)
        {
            bool ok = base.Init(plugins);
            if (ok)
            {
                Register(Command.Smooth, Localization.Smooth, ViewerIcon.Smooth);
                Register(Command.Wireframe, Localization.Wireframe, ViewerIcon.Wireframe);
                Register(Command.Outlined, Localization.Outlined, ViewerIcon.Outlined);
                Register(Command.Textured, Localization.Textured, ViewerIcon.Textured);
                Register(Command.Lighting, Localization.Lighting, ViewerIcon.Light);
                Register(Command.BackFace, Localization.RenderBackFaces, ViewerIcon.Backface);
                // Cycle Modes is shown only in the menu and has no image.
                CommandServices.RegisterCommand(CommandService, Command.CycleRenderModes, StandardMenu.View, CommandGroup.Render, Localization.CycleRenderModes, Localization.CycleRenderModes, Keys.None, null, CommandVisibility.Menu, this);
            }
            return ok;
        }

        private void Register(Command command, string text, string image)
        {
            CommandServices.RegisterCommand(CommandService, command, StandardMenu.View, CommandGroup.Render, text, text, Keys.None, image, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
        }

        public override void ActivateTarget(CommandContext target)
        {
            IRenderableView view = target as IRenderableView;
            // Targets that are not views leave the last view in place.
            if (view != null)
                m_view = view;
            base.ActivateTarget(target);
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // Without a view or an active control, every command reports false.
            if (m_view == null || m_view.ActiveControl == null || !(commandTag is Command))
                return false;
            if (doing)
            {
                DesignControl control = m_view.ActiveControl;
                RenderState state = control.RenderState;
                Command command = (Command)commandTag;
                if (command == Command.CycleRenderModes)
                {
                    // smooth -> wireframe -> outlined (smooth and wireframe) -> smooth
                    RenderMode shading = state.RenderMode & (RenderMode.Solid | RenderMode.Wireframe);
                    command = shading == RenderMode.Solid ? Command.Wireframe
                        : shading == RenderMode.Wireframe ? Command.Outlined : Command.Smooth;
                }
                switch (command)
                {
                    case Command.Smooth:
                        // Clears both wireframe flags and sets Solid, so Smooth leaves no outline.
                        state.RenderMode = (state.RenderMode & ~(RenderMode.Wireframe | RenderMode.WireframeColor)) | RenderMode.Solid;
                        break;
                    case Command.Wireframe:
                        // Drops Solid and sets the flags RenderModes.DrawWireframe combines.
                        state.RenderMode = (state.RenderMode & ~RenderMode.Solid) | RenderModes.DrawWireframe;
                        break;
                    case Command.Outlined:
                        // Only adds flags, so any flags already set stay on.
                        state.RenderMode |= RenderMode.Solid | RenderModes.DrawWireframe;
                        break;
                    default:
                        // XOR flips the one flag, so running the command twice restores the state.
                        state.RenderMode ^= GetFlag(command);
                        break;
                }
                // The control is repainted so the new state shows at once.
                control.Invalidate();
            }
            return true;
        }

        protected override void UpdateCommand(object commandTag, CommandState state, DomEditor editor)
        {
            if (m_view == null || m_view.ActiveControl == null || !(commandTag is Command))
                return;
            RenderMode mode = m_view.ActiveControl.RenderState.RenderMode;
            switch ((Command)commandTag)
            {
                case Command.Smooth:
                    // With neither Solid nor Wireframe set, none of the three shading entries is
                    // checked.
                    state.Check = (mode & (RenderMode.Solid | RenderMode.Wireframe)) == RenderMode.Solid;
                    break;
                case Command.Wireframe:
                    state.Check = (mode & (RenderMode.Solid | RenderMode.Wireframe)) == RenderMode.Wireframe;
                    break;
                case Command.Outlined:
                    state.Check = (mode & (RenderMode.Solid | RenderMode.Wireframe)) == (RenderMode.Solid | RenderMode.Wireframe);
                    break;
                // Cycle Modes has no check state of its own.
                case Command.CycleRenderModes:
                    break;
                default:
                    state.Check = (mode & GetFlag((Command)commandTag)) != 0;
                    break;
            }
        }

        private static RenderMode GetFlag(Command command)
        {
            switch (command)
            {
                case Command.Textured: return RenderMode.Textured;
                case Command.Lighting: return RenderMode.Lit;
                // The default arm covers BackFace, the only other command that reaches here.
                default: return RenderMode.CullBackFace;
            }
        }

        private IRenderableView m_view;
    }
}
