using System.Collections.Generic;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that represents one item being removed from to a list.
    /// </summary>
    public class RemoveItemCommand<T> : Command
    {
        /// <summary>
        /// The index and item must describe the list before the removal, so Undo can put the item
        /// back at the same position.
        /// </summary>
        public RemoveItemCommand(string commandName, IList<T> list, int index, T item)
            : base(commandName)
        {
            _list = list;
            _index = index;
            _item = item;
        }

        public override void Do()
        {
            // Removes by index, not by value, so the list has to be in the same state it was in
            // when the command was recorded.
            _list.RemoveAt(_index);
        }

        public override void Undo()
        {
            // Undo of one removal is only correct if every later command on this list has already
            // been undone.
            _list.Insert(_index, _item);
        }

        private IList<T> _list;
        private int _index;
        private T _item;
    }
}
