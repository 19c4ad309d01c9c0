/*
 * Undoable property assignment on an IPropertyOwner: Do sets the new value and Undo sets the old
 * one, and each then notifies the optional IPropertyManager. Consecutive commands on the same
 * property can merge, so a chain of edits undoes in one step.
 */
using System;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Commands;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// Implementes a command for changing the properties of a type.
    /// </summary>
    public class SetPropertyCommand : Command, ICombinableCommand
    {
        public SetPropertyCommand(string commandName, IPropertyOwner owner, string propertyName, object oldValue, object newValue)
            : this(commandName, null, owner, propertyName, oldValue, newValue)
        {
        }

        public SetPropertyCommand(string commandName, IPropertyManager manager, IPropertyOwner owner, string propertyName, object oldValue, object newValue)
            : base(commandName)
        {
            // A null manager is accepted and only skips the notification step.
            if (owner == null)
                throw new ArgumentException("owner");
            
            if (propertyName == null)
                throw new ArgumentException("propertyName");

            m_manager = manager;
            m_owner = owner;
            m_propertyName = propertyName;
            m_oldValue = oldValue;
            m_newValue = newValue;
        }

        public override void Do()
        {
            m_owner.SetProperty(m_propertyName, m_newValue);

            // The manager is notified after the owner changes, so listeners see the owner already
            // holding the new value.
            if (m_manager != null)
                m_manager.OnPropertySet(new PropertySetEventArgs(m_owner, m_propertyName, m_oldValue, m_newValue));
        }

        public override void Undo()
        {
            m_owner.SetProperty(m_propertyName, m_oldValue);

            if (m_manager != null)
                m_manager.OnPropertySet(new PropertySetEventArgs(m_owner, m_propertyName, m_newValue, m_oldValue));
        }

        public bool CanCombine(Command nextCommand)
        {
            SetPropertyCommand command = nextCommand as SetPropertyCommand;
            // The owner is compared by reference and the name by string equality, so the values
            // themselves do not affect whether commands merge.
            return (command != null && m_owner == command.m_owner && m_propertyName == command.m_propertyName);
        }

        public Command Combine(Command nextCommand)
        {
            SetPropertyCommand command = nextCommand as SetPropertyCommand;
            // This command changes in place, and only the later new value carries over, so Undo
            // still restores the first old value. For example, edits from 1 to 2 and then 2 to 3
            // merge into a single edit from 1 to 3. Callers check CanCombine before calling this.
            m_newValue = command.m_newValue;
            return this;
        }

        private IPropertyManager m_manager;
        private IPropertyOwner m_owner;
        private string m_propertyName;
        private object m_oldValue;
        private object m_newValue;
    }
}
