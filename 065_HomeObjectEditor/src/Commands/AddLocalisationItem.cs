/*
 * Undoable command that adds a localised item to the current object. The first Do creates the item
 * with CreateLocalisedItem and keeps the instance. Later Do calls add that same instance back, so
 * any edits made to it survive an undo and redo. Undo removes the item and clears the property
 * grid if the grid was showing it.
 */
using System.Windows.Forms;
using Home.Object;
using Pridaren.Utilities;
using Pridaren.Dom;
using Pridaren.Editors.Controls;

namespace Home.ObjectEditor.Commands
{
    class AddLocalisationItem : ObjectEditorCommand
    {
        private IObjectDef m_currentObject;
        private ObjectLocalisedItem m_newLocalisedItem;

        public AddLocalisationItem(IObjectDef currentObject)
            : base(ApplicationLocalisation.Instance.GetPhrase("AddLocalisedItem"))
        {
            this.m_currentObject = currentObject;
        }

        public override void Do()
        {
            if (m_currentObject != null)
            {
                // Redo path: a stored item means Do already ran once, so the same item is added
                // again instead of creating one.
                if (m_newLocalisedItem != null)
                {
                    m_currentObject.AddLocalisedItem(m_newLocalisedItem);
                    ObjectEditorApplication.Editor.Refresh();
                    m_success = true;
                }
                else
                {
                    m_newLocalisedItem = m_currentObject.CreateLocalisedItem(null);
                    m_currentObject.AddLocalisedItem(m_newLocalisedItem);
                    ObjectEditorApplication.Editor.Refresh();
                    m_success = true;
                }
            }
        }

        public override void Undo()
        {
            // Nothing is removed unless Do has created an item, but m_success is cleared in every
            // case.
            if (m_currentObject != null && m_newLocalisedItem != null)
            {
				m_currentObject.RemoveLocalisedItem( m_newLocalisedItem );
                // The grid is cleared only when the removed item was the one on display, leaving
                // other selections alone.
                if (ObjectEditorApplication.Editor.SelectedLocalisationItem == m_newLocalisedItem)
                {
                    ObjectEditorApplication.Editor.PropertyGrid.ClearSelection();
                }
                ObjectEditorApplication.Editor.Refresh();
            }
            m_success = false;
        }
    }
}
