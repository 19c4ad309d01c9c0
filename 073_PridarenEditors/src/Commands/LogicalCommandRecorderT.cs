using System;
using System.Threading;
using Pridaren.Editors.Selection;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A logical command recorder bound to one selection, so each logical command restores that
    /// selection on undo. Each logical command raises CommandBegan before its action runs,
    /// CommandEnding after it (a handler may still reject it with InvalidCommandException), and
    /// CommandCancelled when it is rolled back.
    /// </summary>
    public class LogicalCommandRecorder<T> : LogicalCommandRecorder
    {
        public LogicalCommandRecorder(Multiselection<T> selection) : this(selection, true) { }

        /// <param name="recordAny">False records only inside DoLogicalCommand.</param>
        public LogicalCommandRecorder(Multiselection<T> selection, bool recordAny)
            : base(new CommandQueue(), recordAny)
        {
            m_selection = selection;
        }

        public event EventHandler CommandBegan;
        public event EventHandler CommandEnding;
        public event EventHandler CommandCancelled;

        public Multiselection<T> Selection { get { return m_selection; } }

        /// <summary>
        /// True while a recorded command runs (the queue undoes or redoes it): the Dom changes it
        /// makes are not recorded again. Changes made inside a logical command are recorded.</summary>
        public bool IsRecordingCommand { get { return CommandQueue.IsUndoingOrRedoing; } }

        public new Command DoLogicalCommand(ThreadStart command, string commandName)
        {
            Command queued;
            bool ended = false;
            m_depth++;
            try
            {
                queued = DoLogicalCommand(() =>
                {
                    Raise(CommandBegan);
                    command();
                    Raise(CommandEnding);
                    ended = true;
                }, commandName, m_selection);
            }
            catch
            {
                if (!ended)
                    Raise(CommandCancelled);
                throw;
            }
            finally
            {
                m_depth--;
            }
            // An InvalidCommandException was caught and rolled back by the base.
            if (!ended)
                Raise(CommandCancelled);
            return queued;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private readonly Multiselection<T> m_selection;
        private int m_depth;
    }
}
