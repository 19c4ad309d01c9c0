using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Counts the commands that changed one collection (done minus undone) and remembers the count
    /// at which it was last saved, so the collection is dirty exactly when the count has moved
    /// away from it (or it was marked dirty).</summary>
    public class CommandCount
    {
        /// <summary>Gets the number of commands done and not undone</summary>
        public int Current
        {
            get { return m_current; }
        }

        /// <summary>Gets or sets whether the collection differs from its saved state; false marks the current count as saved</summary>
        public bool Dirty
        {
            get { return m_forcedDirty || m_current != m_saved; }
            set
            {
                m_forcedDirty = value;
                if (!value)
                    m_saved = m_current;
            }
        }

        /// <summary>Gets whether an undone command can be counted off</summary>
        public bool CanDecrement
        {
            get { return m_current > 0; }
        }

        public void Increment()
        {
            m_current++;
        }

        public void Decrement()
        {
            m_current--;
        }

        /// <summary>Starts counting afresh from a saved, clean state</summary>
        public void Reset()
        {
            m_current = 0;
            m_saved = 0;
            m_forcedDirty = false;
        }

        /// <summary>Undoes commands of the queue until the collection is back at its saved count</summary>
        public void Revert(CommandQueue commandQueue)
        {
            while (m_current > m_saved && commandQueue.CanUndo)
                commandQueue.Undo();
            m_forcedDirty = false;
        }

        private int m_current;
        private int m_saved;
        private bool m_forcedDirty;
    }
}
