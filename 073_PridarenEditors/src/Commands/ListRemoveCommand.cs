/*
 * Records a removal from a non-generic IList: Do removes at the stored index, and Undo reinserts
 * the kept element there. The element must be captured before Do runs, because RemoveAt does not
 * return it.
 */
using System.Collections;
using Pridaren.Editors.Commands;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that represents one item being removed from to an IList.
    /// </summary>
    public class ListRemoveCommand : Command
    {
        public ListRemoveCommand(string commandName, IList list, object element, int index)
            : base(commandName)
        {
            _list = list;
            _element = element;
            _index = index;
        }

        public override void Do()
        {
            _list.RemoveAt(_index);
        }

        public override void Undo()
        {
            _list.Insert(_index, _element);
        }

        private IList _list;
        private object _element;
        private int _index;
    }
}
