using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// Interface to expose pipeline specific tools/interfaces for objects
	/// with ObjectSlots.
	/// </summary>
	public interface ISlotHandler : IDomObjectInterface
	{
		/// <summary>
		/// Each Can method tells whether the matching Add or Replace accepts domObject for that
		/// slot or reference.
		/// </summary>
		IEnumerable<ObjectSlot> GetSlots();

		bool CanAddSlot(ObjectSlot slot, DomObject domObject);

		void AddSlot(ObjectSlot slot, DomObject domObject);
		
		bool CanReplace(IDomObjectReference reference, DomObject domObject);

		void Replace(IDomObjectReference reference, DomObject domObject);
	}
}
