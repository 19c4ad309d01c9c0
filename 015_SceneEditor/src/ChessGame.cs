using System;
using Pridaren.Dom;

namespace SceneEditor
{
	/// <summary>
	/// Represents the ChessGame object.
	/// </summary>
	public class ChessGame : HubGame
	{
		/// <summary>
		/// ChessGame object complexType.
		/// </summary>
		[DomComplexType("chessGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		/// <summary>
		/// Default to two players and two slots, kept if already set.
		/// </summary>
		protected override void OnAfterAttach()
		{
			InternalObject.SetAttributeIfDefault(MinPlayers, 2);
			InternalObject.SetAttributeIfDefault(MaxPlayers, 2);
			InternalObject.SetAttributeIfDefault(NumPlayerSlots, 2);
		}
	}
}
