/*
 * Undoable removal of a child from its parent: Do removes it and Undo reinserts it under the same
 * meta element.
 */
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    public class RemoveChildCommand : Command
    {
        public RemoveChildCommand(string commandName, DomObject parent, DomMetaElement metaElement, int index, DomObject child)
            : base(commandName)
        {
            m_parent = parent;
            m_metaElement = metaElement;
            // Undo reinserts the child at this index, so it should be the child's position before
            // removal.
            m_index = index;
            m_child = child;
        }

        public override void Do()
        {
            this.m_parent.RemoveChild(this.m_child, this.m_metaElement);
        }

        public override void Undo()
        {
            this.m_parent.InsertChild(this.m_metaElement, m_index, m_child);
        }

        private DomObject m_parent;
        private DomMetaElement m_metaElement;
        private int m_index;
        private DomObject m_child;
    }
}
