using System;
using System.Collections.Generic;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// The undo history: commands already done are added to it, Undo and Redo walk it. The queue
    /// is dirty while its position differs from where it was last marked clean.
    /// </summary>
    public class CommandQueue
    {
        public event EventHandler CommandDone;
        public event EventHandler CommandUndone;
        public event EventHandler DirtyChanged;

        /// <summary>Records a command that has already been done; it drops any redo history.</summary>
        public void Add(Command command)
        {
            bool dirty = Dirty;
            m_commands.RemoveRange(m_current, m_commands.Count - m_current);
            if (m_clean > m_current)
                m_clean = -1;
            m_commands.Add(command);
            m_current++;
            Raise(CommandDone);
            RaiseIfDirtyChanged(dirty);
        }

        public bool CanUndo { get { return m_current > 0; } }

        public bool CanRedo { get { return m_current < m_commands.Count; } }

        public string UndoName { get { return CanUndo ? m_commands[m_current - 1].Name : string.Empty; } }

        public string RedoName { get { return CanRedo ? m_commands[m_current].Name : string.Empty; } }

        /// <summary>The command that Undo would reverse, or null.</summary>
        public Command LastDone { get { return CanUndo ? m_commands[m_current - 1] : null; } }

        /// <summary>True while Undo or Redo of a queue is running the command (queues run one at a time, on the UI thread).</summary>
        public static bool IsUndoingOrRedoing { get; private set; }

        public bool Dirty
        {
            get { return m_clean != m_current; }
            set
            {
                bool dirty = Dirty;
                m_clean = value ? -1 : m_current;
                RaiseIfDirtyChanged(dirty);
            }
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            bool dirty = Dirty;
            Run(m_commands[m_current - 1], false);
            m_current--;
            Raise(CommandUndone);
            RaiseIfDirtyChanged(dirty);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            bool dirty = Dirty;
            Run(m_commands[m_current], true);
            m_current++;
            Raise(CommandDone);
            RaiseIfDirtyChanged(dirty);
        }

        /// <summary>Forgets the history; the queue is clean afterwards.</summary>
        public void Clear()
        {
            bool dirty = Dirty;
            m_commands.Clear();
            m_current = m_clean = 0;
            RaiseIfDirtyChanged(dirty);
        }

        private void Run(Command command, bool doing)
        {
            bool wasRunning = IsUndoingOrRedoing;
            IsUndoingOrRedoing = true;
            try
            {
                if (doing)
                    command.Do();
                else
                    command.Undo();
            }
            finally
            {
                IsUndoingOrRedoing = wasRunning;
            }
        }

        private void RaiseIfDirtyChanged(bool wasDirty)
        {
            if (wasDirty != Dirty)
                Raise(DirtyChanged);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private readonly List<Command> m_commands = new List<Command>();
        private int m_current;
        private int m_clean;
    }
}
