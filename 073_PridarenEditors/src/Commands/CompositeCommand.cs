using System.Collections.Generic;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// Commands done together as one: Do runs them in order, Undo in reverse order.
    /// </summary>
    public class CompositeCommand : Command
    {
        public CompositeCommand(string name, IEnumerable<Command> commands)
            : base(name)
        {
            m_commands = new List<Command>(commands);
        }

        public IList<Command> Commands { get { return m_commands; } }

        public override void Do()
        {
            foreach (Command command in m_commands)
                command.Do();
        }

        public override void Undo()
        {
            for (int i = m_commands.Count - 1; i >= 0; i--)
                m_commands[i].Undo();
        }

        /// <summary>
        /// A composite of the same name in which each command is merged into the one before it
        /// where that one is an ICombinableCommand that can take it.
        /// </summary>
        public Command Optimize()
        {
            var merged = new List<Command>();
            foreach (Command command in m_commands)
            {
                var last = merged.Count > 0 ? merged[merged.Count - 1] as ICombinableCommand : null;
                if (last != null && last.CanCombine(command))
                    merged[merged.Count - 1] = last.Combine(command);
                else
                    merged.Add(command);
            }
            return new CompositeCommand(Name, merged);
        }

        private readonly List<Command> m_commands;
    }
}
