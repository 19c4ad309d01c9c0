using System;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;

namespace SceneEditor
{
    /// <summary>
    /// Class with event handlers to be attache to the command class
    /// </summary>
    public class SceneScriptCommand
    {
        /// <summary>
        /// DoCommand event
        /// </summary>
        public event EventHandler DoCommand;

        /// <summary>
        /// CanDoCommand event
        /// </summary>
        public event EventHandler<CanDoSceneEventArgs> CanDoCommand;

        /// <summary>
        /// Returns true if the CanDoCommand event isn't registered to, otherwise it
        /// fires the event with the parameter CanDo as true and returns
        /// the result of the event
        /// </summary>
        internal bool CanExecuteCommand()
        {
            if (CanDoCommand != null)
            {
                // A fresh args object per query means one query's answer never leaks into the
                // next.
                CanDoSceneEventArgs args = new CanDoSceneEventArgs();
                // With several handlers attached, each runs in turn on the same args, so the last
                // one to write CanDo decides.
                CanDoCommand(this, args);
                return args.CanDo;
            }

            // No handler attached means the command counts as always available.
            return true;
        }

        /// <summary>
        /// Calls DoCommand event if attached to
        /// </summary>
        internal void ExecuteCommand()
        {
            // Does nothing when no handler is attached, so triggering an unhandled command is
            // harmless.
            if (DoCommand != null)
            {
                DoCommand(this, EventArgs.Empty);
            }
        }
    }
}
