/*
 * Adds a Mode menu with one command per scene editor mode and keeps one mode current. Init builds
 * the modes and registers each one under its name, which also serves as the command tag.
 * UpdateCommand checks the entry that matches the current mode, and DoCommand switches modes
 * through ChangeMode. ChangeMode deactivates the old mode before activating the new one, then
 * redraws every viewport.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Dom.Rendering;

namespace SceneEditor.Modes
{
    class SceneEditorModePlugin : EditorCommandPlugin
    {

        enum Group
        {
            ModeGroup = 0,
        }

        enum Menu
        {
            ModeMenu = 0,
        }

        private SceneEditorMode m_currentMode;

        private Dictionary<string, SceneEditorMode> m_modes = new Dictionary<string, SceneEditorMode>();

        protected override bool Init(Pridaren.Editors.Plugins.PluginDictionary plugins)
        {
            base.Init(plugins);

            LoadModes();

            CommandService.RegisterMenu(Menu.ModeMenu, "Mode", "Mode Menu");

            foreach (var mode in m_modes.Values)
            {
                // Register menu command.
                CommandService.RegisterCommand(mode.Name, Menu.ModeMenu, Group.ModeGroup,
                    mode.Name, mode.Name, Keys.None, "", CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            }

            return true;
        }

        protected override void UpdateCommand(object commandTag, CommandState state, DomEditor editor)
        {
            if (commandTag.ToString() == this.CurrentMode.Name)
            {
                state.Check = true;
            }
            else
            {
                state.Check = false;
            }

            base.UpdateCommand(commandTag, state, editor);
        }

        private bool LoadModes()
        {
            m_modes.Add("Design Mode", SceneEditorModeFactory.CreateMode("Design Mode"));
            m_modes.Add("Audio Mode", SceneEditorModeFactory.CreateMode("Audio Mode"));

            // The current mode is assigned directly, so Design Mode's OnActivate is not run here,
            // and the first switch begins by calling its OnDeactivate.
            m_currentMode = m_modes["Design Mode"];

            return true;
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // When doing is false, the call only asks whether the command is available, and every
            // mode command answers true. Choosing the mode that is already current returns false
            // and changes nothing.
            if (doing)
            {
                if (commandTag.ToString() == this.CurrentMode.Name)
                {
                    return false;
                }

                ChangeMode(commandTag.ToString());
            }

            return true;
        }

        public void ChangeMode(String newMode)
        {
            // A name with no registered mode is ignored, and the current mode stays active.
            if (m_modes.ContainsKey(newMode))
            {
                m_currentMode.OnDeactivate();
                m_currentMode = m_modes[newMode];
                m_currentMode.OnActivate();

                // hack for refreshing the viewports
                DesignView view = LevelEditorApplication.Plugins.GetPlugin<DesignView>();
                // Every viewport of the design view is refreshed after the switch, so the
                // viewports redraw once the palette and selection changes are in place.
                IEnumerable<DesignControl> viewports = view.GetControls();
                foreach(DesignControl d in viewports)
                {
                    d.Refresh();
                }
            }
        }

        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            return commandTag.ToString();
        }

        public SceneEditorMode CurrentMode
        {
            get { return m_currentMode; }
        }

    }
}
