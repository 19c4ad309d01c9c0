/*
 * Records an insertion into a non-generic IList: Do inserts the element at the stored index, which
 * shifts later items up by one, and Undo removes at that index. Undo reverses Do only if nothing
 * changed the list in between.
 */
using System.Collections;
using Pridaren.Editors.Commands;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that represents one item being inserted into an IList.
    /// </summary>
    public class ListInsertCommand : Command
    {
        public ListInsertCommand(string commandName, IList list, object element, int index)
            : base(commandName)
        {
            m_list = list;
            m_element = element;
            m_index = index;
        }

        public override void Do()
        {
            m_list.Insert(m_index, m_element);
        }

        public override void Undo()
        {
            m_list.RemoveAt(m_index);
        }

        private IList m_list;
        private object m_element;
        private int m_index;
    }
}
