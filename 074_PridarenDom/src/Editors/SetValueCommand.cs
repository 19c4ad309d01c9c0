/*
 * Undoable change of a DomObject's Value, holding both the old and new values so Do and Undo each
 * assign one of them.
 */
using System;
using Pridaren.Collections;
using Sce.Atf;
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    public class SetValueCommand : Command
    {
        public SetValueCommand(string commandName, DomObject domObject, object oldValue, object newValue)
            : base(commandName)
        {
            m_domObject = domObject;
            m_oldValue = oldValue;
            m_newValue = newValue;
        }

        public override void Do()
        {
            this.m_domObject.Value = this.m_newValue;
        }

        public override void Undo()
        {
            this.m_domObject.Value = this.m_oldValue;
        }

        protected override object CombineKey
        {
            // The key is the command type plus the object, so only value edits to the same object
            // match.
            get { return new Pair<Type, DomObject>(typeof(SetValueCommand), m_domObject); }
        }

        protected override void Combine(Command command)
        {
            SetValueCommand svcommand = (SetValueCommand)command;
            // Taking just the later new value keeps the earliest old value for Undo.
            this.m_newValue = svcommand.m_newValue;
        }

        private DomObject m_domObject;
        private object m_oldValue;
        private object m_newValue;
    }
}
