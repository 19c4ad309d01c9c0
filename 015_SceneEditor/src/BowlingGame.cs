using System;
using System.Collections.Generic;
using Pridaren.Dom;

namespace SceneEditor
{
	/// <summary>
	/// Represents the BowlingGame object.
	/// </summary>
	public class BowlingGame : HubGame
	{
		/// <summary>
		/// BowlingGame object complexType.
		/// </summary>
		[DomComplexType("bowlingGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		[DomMetaElement("seat", "bowlingGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement SeatElement;

		protected override void OnAfterAttach()
		{
			// Creates or fetches the seat four times with names "Seat 0" to "Seat 3"; if
			// GetOrCreateChild returns the existing seat, only one exists.
			for (int i = 0; i < 4; i++)
			{
				DomObject seat = InternalObject.GetOrCreateChild(SeatElement);
				seat.SetAttributeIfDefault(seat.Type.GetAttribute("name"), "Seat " + i.ToString());
			}
			// Unlike the other games, player counts are always overwritten with 2 to 4 players and
			// 4 slots.
			InternalObject.SetAttribute(MinPlayers, 2);
			InternalObject.SetAttribute(MaxPlayers, 4);
			InternalObject.SetAttribute(NumPlayerSlots, 4);
		}

		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> result = new List<DomObject>();
			result.AddRange(InternalObject.GetChildren(SeatElement));
			return result;
		}
	}
}
