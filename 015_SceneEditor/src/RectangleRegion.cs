/*
 * Binds the rectangleRegionType schema type to an interface class with no behaviour beyond that
 * binding.
 */
namespace SceneEditor
{
	using System;

	using Pridaren;
	using Pridaren.Dom;

	public class RectangleRegion : DomObjectInterface
	{
		[DomComplexType( "rectangleRegionType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;


		//---------------------------------------------------------------------

		#region Custom Code

		#endregion
	}
}
