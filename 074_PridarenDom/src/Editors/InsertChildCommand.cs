/*
 * Wraps one child insertion into a parent DomObject as an undoable command: Do inserts the child
 * at the stored index under the given meta element, and Undo removes that same child again.
 */
using System;

using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    public class InsertChildCommand : Command
    {
        public InsertChildCommand(string commandName, DomObject parent, DomMetaElement metaElement, int index, DomObject child)
            : base(commandName)
        {
            m_parent = parent;
            m_metaElement = metaElement;
            m_index = index;
            m_child = child;

            // The check runs at construction, so a child without a meta element is rejected before
            // the command can ever run.
            if (m_child.MetaElement == null)
            {
                throw new InvalidOperationException("A DomObject being inserted in a parent MUST have a DomMetaElement when using InsertChildCommand");
            }
        }

        public override void Do()
        {
            this.m_parent.InsertChild(this.m_metaElement, m_index, m_child);
        }

        public override void Undo()
        {
            this.m_parent.RemoveChild(this.m_child, this.m_metaElement);
        }

        private DomObject m_parent;
        private DomMetaElement m_metaElement;
        private int m_index;
        private DomObject m_child;
    }
}
