/*
 * Undoable change of one attribute on a DomObject, holding both the old and new values so Do and
 * Undo each set one of them.
 */
using System;
using Pridaren.Collections;
using Sce.Atf;
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    public class SetAttributeCommand : Command
    {
        public SetAttributeCommand(string commandName, DomObject domObject, DomMetaAttribute metaAttribute, object oldValue, object newValue)
            : base(commandName)
        {
            m_domObject = domObject;
            m_metaAttribute = metaAttribute;
            m_oldValue = oldValue;
            m_newValue = newValue;
        }

        public override void Do()
        {
            this.m_domObject.SetAttribute(this.m_metaAttribute, this.m_newValue);
        }

        public override void Undo()
        {
            this.m_domObject.SetAttribute(this.m_metaAttribute, this.m_oldValue);
        }

        protected override object CombineKey
        {
            // The key pairs the command type with the object and the attribute, so only edits to
            // the same attribute of the same object share a key.
            get { return new Pair<Type, Pair<DomObject, DomMetaAttribute>>(typeof(SetAttributeCommand), new Pair<DomObject, DomMetaAttribute>(m_domObject, m_metaAttribute)); }
        }

        protected override void Combine(Command command)
        {
            SetAttributeCommand sacommand = (SetAttributeCommand)command;
            // Only the later new value is taken and the old value stays, so after a merge one Undo
            // returns to the value from before the first edit.
            this.m_newValue = sacommand.m_newValue;
        }

        private DomObject m_domObject;
        private DomMetaAttribute m_metaAttribute;
        private object m_oldValue;
        private object m_newValue;
    }
}
