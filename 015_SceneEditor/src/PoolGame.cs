using System;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;

namespace SceneEditor
{
	/// <summary>
	/// Contains data for a Pool game
	/// </summary>
	public class PoolGame : HubGame
	{
		[DomComplexType("poolGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomComplexType Type = null;

		/// <summary>
		/// Called after this object has been attached to a DomObject
		/// </summary>
		protected override void OnAfterAttach()
		{
			// set the default number of minimum players - needed for the default beginGame trigger
			InternalObject.SetAttributeIfDefault( MinPlayers, 2 );

			// set the default number of maximum players
			InternalObject.SetAttributeIfDefault( MaxPlayers, 2 );

			// set the default number of player slots
			InternalObject.SetAttributeIfDefault( NumPlayerSlots, 2 );
		}
	}
}
