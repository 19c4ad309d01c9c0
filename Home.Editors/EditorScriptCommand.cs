using System;

namespace Home.Editors
{
    /// <summary>
    /// The handlers that a script attaches to one of its commands; the editors' ScriptCommandClient
    /// asks it whether the command can run and runs it.
    /// </summary>
    public class EditorScriptCommand
    {
        public event EventHandler DoCommand;

        public event EventHandler<CanDoEventArgs> CanDoCommand;

        /// <summary>True with no CanDoCommand handler; else CanDo as the handlers leave it.</summary>
        internal bool CanExecuteCommand()
        {
            if (CanDoCommand == null)
                return true;
            CanDoEventArgs args = new CanDoEventArgs();
            CanDoCommand(this, args);
            return args.CanDo;
        }

        internal void ExecuteCommand()
        {
            if (DoCommand != null)
                DoCommand(this, EventArgs.Empty);
        }
    }

    /// <summary>Whether a script command can run; true until a handler says otherwise.</summary>
    public class CanDoEventArgs : EventArgs
    {
        public bool CanDo = true;
    }
}
