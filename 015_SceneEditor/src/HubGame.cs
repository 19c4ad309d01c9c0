/*
 * DOM interface for objects of the hub game schema type. Its attribute-tagged static fields bind
 * the type, its trigger child element, and its player-count and game-launching attributes.
 * Attaching makes sure a trigger child exists and carries a name. As IHierarchical, it exposes
 * only that trigger as a child.
 */
using System.Collections.Generic;

using Pridaren.Dom;

using SceneInterfaces;
using Pridaren.Dom.Editors;

namespace SceneEditor
{
	public class HubGame : DomObjectInterface, IHierarchical
	{
		/// <summary>
		/// The Dom complex type for hub game.
		/// </summary>
		[DomComplexType("hubGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomComplexType Type;
        
        [DomMetaElement("trigger", "hubGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement TriggerElement;

        [DomMetaAttribute("min_players", "hubGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute MinPlayers;

        [DomMetaAttribute("max_players", "hubGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute MaxPlayers;

        [DomMetaAttribute("num_player_slots", "hubGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute NumPlayerSlots;

        [DomMetaAttribute("used_for_game_launching", "hubGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute UsedForGameLaunching;

        protected override bool CanAttach(DomObject obj)
        {
            // The trigger is created if it is absent before the base attach check runs.
            // SetAttributeIfDefault writes "Trigger" only while the name is still at its default,
            // so a name already given is kept.
            DomObject triggerElement = InternalObject.GetOrCreateChild(TriggerElement);
            triggerElement.SetAttributeIfDefault(triggerElement.Type.GetAttribute("name"), "Trigger");

            return base.CanAttach(obj);
        }

        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> objects = new List<DomObject>();

            // Return the trigger, if present
            var result = InternalObject.GetChild("trigger");
            if (result != null)
            {
                objects.Add(result);
            }
            return objects;
        }
	}

}
