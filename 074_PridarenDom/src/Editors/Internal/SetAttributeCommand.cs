using Pridaren.Dom.Internal;
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors.Internal
{
	/// <summary>
	/// Command to set an attribute to a new value.
	/// </summary>
	public class SetAttributeCommand : Pridaren.Editors.Commands.Command
	{
		/// <summary>
		/// The meta attribute is captured with the values so that Undo writes the old value back
		/// into the same attribute slot.
		/// </summary>
		private DomObject m_domObject;
		private DomMetaAttribute m_metaAttribute;
		private object m_oldValue;
		private object m_newValue;

		/// <summary>
		/// Create a SetAttribute command.
		/// </summary>
		/// <param name="commandName">Display name of this command.</param>
		/// <param name="domObject">The DomObject whose attribute is to change.</param>
		/// <param name="metaAttribute">The DomMetaAttribute whose value is to change.</param>
		/// <param name="oldValue">The old value of the attribute.</param>
		/// <param name="newValue">The new value of the attribute.</param>
		public SetAttributeCommand(
				string commandName,
				DomObject domObject,
				DomMetaAttribute metaAttribute,
				object oldValue,
				object newValue)
			: base(commandName)
		{
			m_domObject = domObject;
			m_metaAttribute = metaAttribute;
			m_oldValue = oldValue;
			m_newValue = newValue;
		}

		/// <summary>
		/// Change the value of the attribute.
		/// </summary>
		public override void Do()
		{
			// Setting the attribute raises the repository's change events again, so a recorder
			// that is still recording would record this command's own redo.
			m_domObject.SetAttribute(m_metaAttribute, m_newValue);
		}

		/// <summary>
		/// Change the value back to how it was.
		/// </summary>
		public override void Undo()
		{
			// Undo writes the captured old value straight back, so it matches whatever value the
			// attribute held when the command was created.
			m_domObject.SetAttribute(m_metaAttribute, m_oldValue);
		}
	}
}
