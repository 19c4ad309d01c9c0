using Pridaren.Dom.Internal;
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors.Internal
{
	/// <summary>
	/// Command to remove a child from a parent.
	/// </summary>
	public class RemoveChildCommand : Pridaren.Editors.Commands.Command
	{
		/// <summary>
		/// The index is used only by Undo, which inserts the child back at the position it was
		/// removed from.
		/// </summary>
		private DomObject m_parent;
		private DomMetaElement m_metaElement;
		private int m_index;
		private DomObject m_child;

		/// <summary>
		/// Create a remove child command.
		/// </summary>
		/// <param name="commandName">Display name of this command.</param>
		/// <param name="parent">The DomObject whose child is being removed.</param>
		/// <param name="metaElement">The Dom element where to remove the object.</param>
		/// <param name="index">The index where the child will be removed.</param>
		/// <param name="child">The child being removed.</param>
		public RemoveChildCommand(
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
		}

		/// <summary>
		/// Remove the child from the parent.
		/// </summary>
		public override void Do()
		{
			// Removal finds the child by reference within the meta element, so Do does not use the
			// stored index.
			m_parent.RemoveChild(m_child, m_metaElement);
		}

		/// <summary>
		/// Insert the child back into the parent.
		/// </summary>
		public override void Undo()
		{
			// The index is valid only if later commands in the history have been undone first;
			// otherwise the position may have shifted.
			m_parent.InsertChild(m_metaElement, m_index, m_child);
		}
	}
}
