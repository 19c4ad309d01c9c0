using System;
using Pridaren.Dom;

namespace SceneEditor
{
	/// <summary>
	/// Represents the DraughtsGame object.
	/// </summary>
	public class DraughtsGame : HubGame
	{
		/// <summary>
		/// DraughtsGame object complexType.
		/// </summary>
		[DomComplexType("draughtsGameType", SceneEditorNamespace.Version_1_3_0)]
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
