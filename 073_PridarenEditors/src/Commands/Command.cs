namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// One undoable change, named for the Undo/Redo menu items. Do applies (or re-applies) it and
    /// Undo reverses it.
    /// </summary>
    public abstract partial class Command
    {
        protected Command(string name)
        {
            m_name = name;
        }

        public string Name { get { return m_name; } }

        public abstract void Do();

        public abstract void Undo();

        public override string ToString() { return m_name; }

        private readonly string m_name;
    }
}
