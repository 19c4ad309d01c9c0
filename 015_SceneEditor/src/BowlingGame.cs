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
			// Fetches seat i, or creates it when missing, so there are four seats named "Seat 0"
			// to "Seat 3" (a seat's name already set is kept).
			for (int i = 0; i < 4; i++)
			{
				if (InternalObject.GetChildren(SeatElement).Count <= i)
				{
					InternalObject.AddChild(SeatElement, InternalObject.CreateChild(SeatElement));
				}
				DomObject seat = InternalObject.GetChildren(SeatElement)[i];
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
