using Pridaren.Editors.Selection;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A change of selection: Undo restores the old items, Do the items the selection held when
    /// the command was made.
    /// </summary>
    public class SetSelectionCommand<T> : Command
    {
        public SetSelectionCommand(Multiselection<T> selection, T[] oldSelection, Multiselection<T> newSelection)
            : base("Select")
        {
            m_selection = selection;
            m_oldSelection = oldSelection;
            m_newSelection = newSelection.GetSnapshot();
        }

        public override void Do()
        {
            m_selection.SetRange(m_newSelection);
        }

        public override void Undo()
        {
            m_selection.SetRange(m_oldSelection);
        }

        private readonly Multiselection<T> m_selection;
        private readonly T[] m_oldSelection;
        private readonly T[] m_newSelection;
    }
}
