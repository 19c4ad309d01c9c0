/*
 * Records a replacement of one slot in a generic list: Do writes the new item at the stored index,
 * and Undo writes the old item back at that same index.
 */
using Pridaren.Editors.Commands;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that represents one item being changed in a list.
    /// </summary>
    public class ChangeItemCommand<T> : Command
    {
        public ChangeItemCommand(string commandName, System.Collections.Generic.IList<T> list, int index, T oldItem, T newItem)
            : base(commandName)
        {
            m_list = list;
            m_index = index;
            m_oldItem = oldItem;
            m_newItem = newItem;
        }

        public override void Do()
        {
            // The index is stored rather than recomputed, so Do and Undo assume no other edit has
            // shifted the list in between.
            m_list[m_index] = m_newItem;
        }

        public override void Undo()
        {
            m_list[m_index] = m_oldItem;
        }

        private System.Collections.Generic.IList<T> m_list;
        private int m_index;
        private T m_oldItem;
        private T m_newItem;
    }
}
