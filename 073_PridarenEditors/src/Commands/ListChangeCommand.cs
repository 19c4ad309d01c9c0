/*
 * Non-generic form of the replace command for any IList: Do stores the new element at the fixed
 * index, and Undo puts the old element back there. Elements are held as object, so value types are
 * boxed.
 */
using System.Collections;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that represents one item being replaced in an IList.
    /// </summary>
    public class ListChangeCommand : Command
    {
        public ListChangeCommand(string commandName, IList list, object oldElement, object newElement, int index)
            : base(commandName)
        {
            _list = list;
            _oldElement = oldElement;
            _newElement = newElement;
            _index = index;
        }

        public override void Do()
        {
            _list[_index] = _newElement;
        }

        public override void Undo()
        {
            _list[_index] = _oldElement;
        }

        private IList _list;
        private object _oldElement;
        private object _newElement;
        private int _index;
    }
}
