using System;
using Pridaren.Dom.Internal;
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors.Internal
{
	/// <summary>
	/// Command to insert a child into a parent.
	/// </summary>
	public class InsertChildCommand : Pridaren.Editors.Commands.Command
	{
		private DomObject m_parent;
		private DomMetaElement m_metaElement;
		private int m_index;
		private DomObject m_child;

		/// <summary>
		/// Create an add child command.
		/// </summary>
		/// <param name="commandName">Display name of this command.</param>
		/// <param name="parent">The DomObject where the child is being inserted.</param>
		/// <param name="metaElement">The Dom element where to insert the new object.</param>
		/// <param name="index">The index where the child will be inserted.</param>
		/// <param name="child">The child being inserted.</param>
		public InsertChildCommand(
					string commandName,
					DomObject parent,
					DomMetaElement metaElement,
					int index,
					DomObject child)
			: base(commandName)
		{
			m_parent = parent;
			m_metaElement = metaElement;
			m_index = index;
			m_child = child;
			// A child with no meta element is rejected at construction, so a command that cannot
			// be applied never reaches the history.
			if (m_child.MetaElement == null)
			{
				throw new System.InvalidOperationException("");
			}
		}

		/// <summary>
		/// Insert the child into the parent.
		/// </summary>
		public override void Do()
		{
			// Inserts at the captured index; redo depends on the parent's child list being in the
			// same state as when the command was created.
			m_parent.InsertChild(m_metaElement, m_index, m_child);
		}

		/// <summary>
		/// Remove the child from the parent.
		/// </summary>
		public override void Undo()
		{
			// Undo removes the child by reference, so it does not depend on the child still being
			// at the stored index.
			m_parent.RemoveChild(m_child, m_metaElement);
		}
	}
}
