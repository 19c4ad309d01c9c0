using System.Threading;
using Pridaren.Editors.Selection;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A logical command recorder bound to one selection, so each logical command restores that
    /// selection on undo.
    /// </summary>
    public class LogicalCommandRecorder<T> : LogicalCommandRecorder
    {
        public LogicalCommandRecorder(Multiselection<T> selection) : this(new CommandQueue(), selection) { }

        public LogicalCommandRecorder(CommandQueue commandQueue, Multiselection<T> selection)
            : base(commandQueue)
        {
            m_selection = selection;
        }

        public Multiselection<T> Selection { get { return m_selection; } }

        public new void DoLogicalCommand(ThreadStart command, string commandName)
        {
            DoLogicalCommand(command, commandName, m_selection);
        }

        private readonly Multiselection<T> m_selection;
    }
}
