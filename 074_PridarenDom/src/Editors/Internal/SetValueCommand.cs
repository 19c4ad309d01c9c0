using Pridaren.Dom.Internal;
using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors.Internal
{
	/// <summary>
	/// Command to set a ValueAttribute to a new value.
	/// </summary>
	public class SetValueCommand : Pridaren.Editors.Commands.Command
	{
		/// <summary>
		/// The command keeps references to the object and both values; Do and Undo only assign
		/// them, so the values are not copied here.
		/// </summary>
		private DomObject m_domObject;
		private object m_oldValue;
		private object m_newValue;

		/// <summary>
		/// Create a SetValueCommand.
		/// </summary>
		/// <param name="commandName">Display name of this command.</param>
		/// <param name="domObject">The DomObject whose value attribute is to change.</param>
		/// <param name="oldValue">The old value of the attribute.</param>
		/// <param name="newValue">The new value of the attribute.</param>
		public SetValueCommand(
				string commandName,
				DomObject domObject,
				object oldValue,
				object newValue)
			: base(commandName)
		{
			m_domObject = domObject;
			m_oldValue = oldValue;
			m_newValue = newValue;
		}

		/// <summary>
		/// Change the value of the attribute.
		/// </summary>
		public override void Do()
		{
			// Do and Undo can be repeated in any order because each one assigns a fixed captured
			// value rather than applying a delta.
			m_domObject.Value = m_newValue;
		}

		/// <summary>
		/// Change the value back to how it was.
		/// </summary>
		public override void Undo()
		{
			m_domObject.Value = m_oldValue;
		}
	}
}
