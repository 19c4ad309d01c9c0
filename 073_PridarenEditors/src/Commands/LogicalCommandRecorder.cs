/*
 * Groups editor commands into undoable units and feeds them to a CommandQueue. Record sends a
 * command straight to the queue, or into a temporary list while DoLogicalCommand is running its
 * action. DoLogicalCommand then wraps that list, plus a selection change if there is one, into one
 * optimized CompositeCommand and queues it. If the action throws, every command recorded so far is
 * undone in reverse order. An InvalidCommandException is also reported through the InvalidCommand
 * event. The temporary list field is the shared state between these methods and is non-null only
 * while an action runs.
 */
namespace Pridaren.Editors.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Pridaren.Editors.Selection;

    public class LogicalCommandRecorder
    {
        public LogicalCommandRecorder() : this(new CommandQueue())
        {
        }

        public LogicalCommandRecorder(CommandQueue commandQueue) : this(commandQueue, true)
        {
        }

        /// <summary>
        /// With recordAny false, commands recorded outside a logical command are dropped, so only
        /// commands issued inside DoLogicalCommand reach the queue.
        /// </summary>
        public LogicalCommandRecorder(CommandQueue commandQueue, bool recordAny)
        {
            this.m_commandQueue = commandQueue;
            this.m_recordAny = recordAny;
        }

        public CommandQueue CommandQueue
        {
            get
            {
                return this.m_commandQueue;
            }
        }

        /// <summary>
        /// False while the queue is undoing or redoing, so commands replayed by undo or redo are
        /// not recorded a second time. Otherwise it is true if recordAny is set or a logical
        /// command is in progress.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return (!CommandQueue.IsUndoingOrRedoing
                        && (this.m_recordAny || (this.m_logicalCommand != null)));
            }
        }

        public void Record(Command command)
        {
            if (this.IsRecording)
            {
                // Inside a logical command the command is buffered so it becomes part of the
                // composite; otherwise it is queued on its own.
                if (this.m_logicalCommand != null)
                {
                    this.m_logicalCommand.Add(command);
                }
                else
                {
                    this.m_commandQueue.Add(command);
                }
            }
        }

        public event EventHandler<InvalidCommandEventArgs> InvalidCommand
        {
            // Synchronized accessors lock this instance, so concurrent subscribe and unsubscribe
            // calls combine delegates one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_InvalidCommand += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_InvalidCommand -= value;
            }
        }

        /// <summary>
        /// Same as the generic overload with no selection, so no selection change is ever added to
        /// the composite.
        /// </summary>
        public Command DoLogicalCommand(ThreadStart command, string commandName)
        {
            return this.DoLogicalCommand<object>(command, commandName, null);
        }

        /// <summary>Does the command and records it (queued, or buffered inside a logical command).</summary>
        public void RecordAndDo(Command command)
        {
            // Do runs before Record, so a command whose Do throws is never recorded.
            command.Do();
            Record(command);
        }

        /// <summary>
        /// Snapshots the selection, runs the action, and queues everything it recorded as one
        /// optimized composite. An action that records nothing and leaves the selection unchanged
        /// queues nothing. Gives the queued command, or null.
        /// </summary>
        public Command DoLogicalCommand<T>(ThreadStart command, string commandName, Multiselection<T> selection)
        {
            Command queued = null;
            try
            {
                // Setting the list switches Record into buffering mode for as long as the action
                // runs.
                this.m_logicalCommand = new List<Command>();
                T[] oldselection = null;
                if (selection != null)
                {
                    oldselection = selection.GetSnapshot();
                }
                command();
                // The snapshot taken before the action is compared with the live selection. A
                // change is recorded as a SetSelectionCommand, appended after the action's own
                // commands.
                if ((selection != null) && !this.Equals(selection, oldselection))
                {
                    this.m_logicalCommand.Add(new SetSelectionCommand<T>(selection, oldselection, selection));
                }
                if (this.m_logicalCommand.Count > 0)
                {
                    var compositeCommand = new CompositeCommand(commandName, this.m_logicalCommand);
                    Command optimized = compositeCommand.Optimize();
                    this.m_commandQueue.Add(optimized);
                    queued = optimized;
                }
                // Cleared before finally runs, so on success RollbackInvalidCommand finds null and
                // undoes nothing.
                this.m_logicalCommand = null;
            }
            catch (InvalidCommandException exp)
            {
                if (exp != null)
                {
                    this.OnInvalidCommand(this, new InvalidCommandEventArgs(exp));
                }
            }
            finally
            {
                // After an exception the list is still set, so this undoes what the action already
                // did. An InvalidCommandException is swallowed and the method returns null; any
                // other exception keeps propagating after the rollback.
                this.RollbackInvalidCommand();
            }
            return queued;
        }

        protected virtual void OnInvalidCommand(object sender, InvalidCommandEventArgs e)
        {
            if (this.m_InvalidCommand != null)
            {
                this.m_InvalidCommand(this, e);
            }
        }

        /// <summary>
        /// Order-sensitive comparison, so the same items in a different order count as a changed
        /// selection. Example: snapshot [a, b] against live [b, a] returns false at index 0.
        /// </summary>
        private bool Equals<T>(Multiselection<T> selection, T[] oldSelection)
        {
            if (selection.Count != oldSelection.Length)
            {
                return false;
            }
            for (int i = 0; i < oldSelection.Length; i++)
            {
                if (!selection[i].Equals(oldSelection[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private void RollbackInvalidCommand()
        {
            if (this.m_logicalCommand != null)
            {
                // Walks backward so the last command done is the first undone.
                for (int i = this.m_logicalCommand.Count - 1; i >= 0; i--)
                {
                    this.m_logicalCommand[i].Undo();
                }
                this.m_logicalCommand = null;
            }
        }

        private EventHandler<InvalidCommandEventArgs> m_InvalidCommand;
        private CommandQueue m_commandQueue;
        private List<Command> m_logicalCommand;
        private bool m_recordAny;
    }
}
