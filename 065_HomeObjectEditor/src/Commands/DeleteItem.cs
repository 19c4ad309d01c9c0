/*
 * Undoable delete for a component, resource, localised item, bag or list. Components, resources
 * and localised items are removed from the editor's current object. Bags and lists are removed
 * from their parent list. Undo pastes the item back under the parent captured at construction.
 * When the paste succeeds it keeps the pasted copy as m_selected, so a later redo deletes that
 * copy. Only the first Do can ask the user for confirmation.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Object;
using Pridaren.Utilities;
using Pridaren.Dom;

namespace Home.ObjectEditor.Commands
{
	class DeleteItem : ObjectEditorCommand
	{
		private IParentable m_selected;
		private IParentable m_parent;

		private bool m_askIfSure = true;


		public DeleteItem( IParentable selected, bool askIfSure )
			: base( ApplicationLocalisation.Instance.GetPhrase( "DeleteItem" ) )
		{
			m_selected = selected;
			// The parent is captured before any removal so that Undo knows where to paste the item
			// back.
			m_parent = m_selected.Parent;
			m_askIfSure = askIfSure;
		}

		public override void Do()
		{
			var objectCommands = ObjectEditorApplication.Editor.Plugins.GetPlugin< ObjectCommands >();

			if ( m_selected is ObjectComponent )
			{
				// Declining the prompt returns with m_success still false, and the item stays in
				// place.
				if ( m_askIfSure && MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase( "AreYouSureDelete" ), "", MessageBoxButtons.OKCancel ) != DialogResult.OK )
				{
					return;
				}


				ObjectComponent objectComponent = (ObjectComponent)m_selected;

				ObjectEditorApplication.Editor.CurrentObject.RemoveComponent( objectComponent );
				// Selection is cleared because the removed item can no longer be shown in the
				// editor.
				ObjectEditorApplication.Editor.SelectItem( null );
				ObjectEditorApplication.Editor.Refresh();
				m_success = true;
			}
			else if ( m_selected is ObjectResource )
			{
				if ( m_askIfSure && MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase( "AreYouSureDelete" ), "", MessageBoxButtons.OKCancel ) != DialogResult.OK )
				{
					return;
				}


				ObjectResource objectResource = (ObjectResource)m_selected;
				ObjectEditorApplication.Editor.CurrentObject.RemoveResource( objectResource );
				ObjectEditorApplication.Editor.SelectItem( null );
				ObjectEditorApplication.Editor.Refresh();
				m_success = true;
			}
			else if ( m_selected is ObjectLocalisedItem )
			{
				if ( m_askIfSure && MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase( "AreYouSureDelete" ), "", MessageBoxButtons.OKCancel ) != DialogResult.OK )
				{
					return;
				}


				ObjectLocalisedItem localisedItem = (ObjectLocalisedItem)m_selected;
				ObjectEditorApplication.Editor.CurrentObject.RemoveLocalisedItem( localisedItem );
				ObjectEditorApplication.Editor.SelectItem( null );
				ObjectEditorApplication.Editor.Refresh();
				m_success = true;
			}
			else if ( m_selected is ObjectBag )
			{
				if ( m_askIfSure && MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase( "AreYouSureDelete" ), "", MessageBoxButtons.OKCancel ) != DialogResult.OK )
				{
					return;
				}

				ObjectBag objectBag = (ObjectBag)m_selected;
				ObjectList parentList = objectBag.Parent as ObjectList;
				// A false result from Remove leaves m_success false and the selection unchanged.
				if ( parentList.Remove(objectBag ) )
				{
					ObjectEditorApplication.Editor.SelectItem( null );
					ObjectEditorApplication.Editor.Refresh();
					m_success = true;
				}
			}
			else if ( m_selected is ObjectList )
			{
				if ( m_askIfSure && MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase( "AreYouSureDelete" ), "", MessageBoxButtons.OKCancel ) != DialogResult.OK )
				{
					return;
				}


				ObjectList objectList = (ObjectList)m_selected;
				ObjectList parentList = objectList.Parent as ObjectList;

				if ( parentList.Remove(objectList) )
				{
					ObjectEditorApplication.Editor.SelectItem( null );
					ObjectEditorApplication.Editor.Refresh();
					m_success = true;
				}
			}

			// After a successful delete the prompt is turned off, so a redo after Undo deletes
			// without asking.
			if ( m_success )
			{
				m_askIfSure = false;
			}
		}

		public override void Undo()
		{
			// PasteItem puts a copy under the stored parent rather than the original instance.
			var pasteCommand = new PasteItem( m_parent, m_selected );
			pasteCommand.Do();

			if ( pasteCommand.Success )
			{
				// The copy replaces m_selected so that a redo removes the item that is actually in
				// the tree.
				m_selected = pasteCommand.Copied;
			}

			m_success = false;
		}
	}
}
