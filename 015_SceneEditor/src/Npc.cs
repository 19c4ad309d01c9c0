/*
 * Exposes an npcType object's speech children as its hierarchy and numbers each newly inserted
 * speech child by its position among them.
 */
namespace SceneEditor
{
	using System;
	using System.Collections.Generic;

	using Pridaren;
	using Pridaren.Dom;
	using Pridaren.Dom.Editors;

	public class Npc : DomObjectInterface, IHierarchical
	{
		[DomComplexType( "npcType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;

		[DomMetaElement( "speech", "npcType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaElement DialogueElement;


		//---------------------------------------------------------------------

		#region Custom Code
		public override IEnumerable<Pridaren.Dom.DomObject> GetChildren()
		{
			var gatheredChildren = new List<DomObject>();
			gatheredChildren.AddRange( this.InternalObject.GetChildren( DialogueElement ) );

			return gatheredChildren;
		}
		protected override void OnChildInserted( ChildEventArgs e )
		{
			// Only speech children get numbered; the index is the current speech count minus one,
			// so with three speech children in the list the new one is given index 2.
			if( e.NewChild.Type == DialogueElement.Type )
			{
				var gatheredChildren = new List<DomObject>();
				gatheredChildren.AddRange( this.InternalObject.GetChildren( DialogueElement ) );

				int count = gatheredChildren.Count;
				count--;
				e.NewChild.SetAttribute( "index", count );
			}
		}

		#endregion
	}
}
