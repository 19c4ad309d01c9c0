using System.ComponentModel;
using System.Threading;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// What a property grid edits: the selected objects and the property descriptors they have in
    /// common. Value changes made through the grid run through DoLogicalCommand.</summary>
    public abstract class PropertyEditingContext
    {
        protected PropertyEditingContext(object[] selection)
        {
            m_selection = selection ?? new object[0];
        }

        /// <summary>Gets the edited objects</summary>
        public object[] Selection
        {
            get { return m_selection; }
        }

        /// <summary>Gets the last edited object, or null</summary>
        public object LastSelected
        {
            get { return m_selection.Length > 0 ? m_selection[m_selection.Length - 1] : null; }
        }

        /// <summary>Gets the descriptors of the properties that all edited objects have</summary>
        public abstract PropertyDescriptorCollection GetProperties();

        /// <summary>Runs a change of the edited objects (as one undoable step, where the context records them)</summary>
        public virtual void DoLogicalCommand(ThreadStart command, string commandName)
        {
            command();
        }

        private readonly object[] m_selection;
    }
}
