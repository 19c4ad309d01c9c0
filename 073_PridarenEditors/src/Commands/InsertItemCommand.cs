/*
 * Records an insertion into a generic list: Do inserts the item at the stored index, and Undo
 * removes whatever sits at that index, which is the inserted item only if the list is unchanged
 * since Do.
 */
using System.Collections.Generic;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that represents one item being inserted into a list.
    /// </summary>
    public class InsertItemCommand<T> : Command
    {
        public InsertItemCommand(string commandName, IList<T> list, int index, T item)
            : base(commandName)
        {
            _list = list;
            _index = index;
            _item = item;
        }

        public override void Do()
        {
            _list.Insert(_index, _item);
        }

        public override void Undo()
        {
            _list.RemoveAt(_index);
        }

        private IList<T> _list;
        private int _index;
        private T _item;
    }
}
