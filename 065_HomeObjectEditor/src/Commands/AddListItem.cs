/*
 * Undoable command that adds a new item to an object list through the object's CreateListItem. It
 * is undone by running a DeleteItem command that skips the confirmation prompt. Every Do creates a
 * fresh item, so a redo after Undo adds a new instance rather than the removed one.
 */
using System.Windows.Forms;
using Home.Object;
using Pridaren.Utilities;
using Pridaren.Dom;
using Pridaren.Editors.Controls;

namespace Home.ObjectEditor.Commands
{
    class AddListItem : ObjectEditorCommand
    {
        private IObjectDef m_currentObject;
        private ObjectList m_currentObjectList;
        private object m_newListItem;


        public AddListItem(IObjectDef currentObject, ObjectList currentObjectList)
            : base(ApplicationLocalisation.Instance.GetPhrase("AddListItemFull"))
        {
            m_currentObject = currentObject;
            m_currentObjectList = currentObjectList;
        }

        public override void Do()
        {
            // Only the list is checked here; m_currentObject is used without a null check.
            if (m_currentObjectList != null)
            {
                m_newListItem = m_currentObject.CreateListItem(m_currentObjectList);
                // A null result from CreateListItem leaves m_success false and skips the refresh.
                if (m_newListItem != null)
                {
                    ObjectEditorApplication.Editor.Refresh();
                    m_success = true;
                }
            }
        }

        public override void Undo()
        {
            // Undo only acts on items that are IParentable, because DeleteItem needs the item's
            // parent.
            if (m_newListItem != null && m_newListItem is IParentable)
            {
                var delCmd = new DeleteItem((IParentable)m_newListItem, false);
                delCmd.Do();

                // Clears the property grid when it was showing the removed item as the selected
                // list or bag.
                if (ObjectEditorApplication.Editor.SelectedObjectList == m_newListItem || ObjectEditorApplication.Editor.SelectedObjectBag == m_newListItem)
                {
                    ObjectEditorApplication.Editor.PropertyGrid.ClearSelection();
                }
                ObjectEditorApplication.Editor.Refresh();
            }
            m_success = false;
        }
    }

}
