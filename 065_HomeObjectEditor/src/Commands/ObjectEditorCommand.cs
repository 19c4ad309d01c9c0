/*
 * Base for the editor's undoable commands; it adds a Success flag that each command sets when Do
 * takes effect and clears in Undo.
 */
using Pridaren.Editors.Commands;
using Home.Object;
using Pridaren.Utilities;
using Pridaren.Dom;

namespace Home.ObjectEditor.Commands
{
	public abstract class ObjectEditorCommand : Pridaren.Editors.Commands.Command
	{
		protected bool m_success;
		public bool Success { get { return m_success; } }

		public ObjectEditorCommand( string name ) : base( name )
		{
		}
	}
}
