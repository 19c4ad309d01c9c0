/*
 * Binds the seatType schema type to an interface class; it adds no behaviour beyond that binding.
 */
namespace SceneEditor
{
	using System;

	using Pridaren;
	using Pridaren.Dom;

	public class Seat : DomObjectInterface
	{
		[DomComplexType("seatType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomComplexType Type;

		//---------------------------------------------------------------------

		#region Custom Code
		#endregion

	}
}
