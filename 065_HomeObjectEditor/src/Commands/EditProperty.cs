/*
 * Undoable property change made through the editor's property grid. It holds the old and new
 * value, so Do applies the new one and Undo puts back the old one. PasteProperty and
 * DeleteProperty reuse it under their own names, and DeleteProperty sets the new value to an empty
 * string. InvalidOperationException and NullReferenceException from the grid become a warning box
 * and a false result.
 */
using System;
using System.Windows.Forms;

using Home.Object;
using Pridaren.Utilities;
using Pridaren.Dom;


namespace Home.ObjectEditor.Commands
{
    class EditProperty : ObjectEditorCommand
    {

        protected object m_oldValue;
        protected object m_newValue;

        protected IParentable m_selected;
        protected string m_property;

        public EditProperty(IParentable selected, string selectedProperty, object oldValue, object newValue)
            : base(ApplicationLocalisation.Instance.GetPhrase("EditProperty"))
        {
            this.m_selected = selected;
            this.m_property = selectedProperty;
            this.m_newValue = newValue;
            this.m_oldValue = oldValue;
        }

        public EditProperty(string name, IParentable selected, string selectedProperty, object oldValue, object newValue)
            : base(name)
        {
            this.m_selected = selected;
            this.m_property = selectedProperty;
            this.m_newValue = newValue;
            this.m_oldValue = oldValue;
        }

        public override void Do()
        {
            // Both values are object, so != compares references. Two separately boxed 5s count as
            // different and are applied; only the same instance, or two nulls, skips the change.
            if (m_oldValue != m_newValue)
            {
                m_success = this.ChangePropertyValue(m_selected, m_property, m_newValue);
            }
            
        }

        public override void Undo()
        {
            // The result of restoring the old value is ignored, and the command is marked as not
            // in effect either way.
            this.ChangePropertyValue(m_selected, m_property, m_oldValue);
            m_success = false;
        }

        /// <summary>
        /// Returns true only when the grid call throws nothing. Other exception types are not
        /// caught and reach the caller.
        /// </summary>
        protected bool ChangePropertyValue(IParentable affectedObject, string affectedProperty, object newValue)
        {
            var objectEditor = ObjectEditorApplication.Editor;
            try
            {
                objectEditor.PropertyGrid.ChangePropertyValue(affectedObject, affectedProperty, newValue);
                return true;
            }
            catch (InvalidOperationException e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (NullReferenceException e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }
    }

    class PasteProperty : EditProperty
    {

        public PasteProperty(IParentable selected, string selectedProperty, object oldValue, object newValue)
            : base(ApplicationLocalisation.Instance.GetPhrase("PasteProperty"), selected, selectedProperty, oldValue, newValue)
        {
        }
    }

    class DeleteProperty : EditProperty
    {

        /// <summary>
        /// The empty string stands as the new value, so Do writes "" to the property and Undo
        /// restores oldValue.
        /// </summary>
        public DeleteProperty(IParentable selected, string selectedProperty, object oldValue)
            : base(ApplicationLocalisation.Instance.GetPhrase("DeleteProperty"), selected, selectedProperty, oldValue, "")
        {
        }
    }
}
