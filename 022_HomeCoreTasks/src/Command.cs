namespace Home.Core.Tasks
{
    /// <summary>
    /// The work of a task. Execute (also run again for redo) and Undo return the result handed to
    /// the task's listeners; Succeeded tells which listeners run.
    /// </summary>
    public abstract class Command
    {
        private bool m_succeeded;

        public bool Succeeded
        {
            get { return m_succeeded; }
            protected set { m_succeeded = value; }
        }

        /// <summary>
        /// Only commands that support undo go on the undo stack.
        /// </summary>
        public virtual bool SupportsUndo
        {
            get { return true; }
        }

        public abstract object Execute();

        public abstract object Undo();
    }
}
