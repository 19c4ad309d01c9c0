/*
 * Declares only the DOM type and attribute metadata for a screen data reference: material,
 * material map and whether it applies to geometry. It adds no accessors or behaviour of its own.
 */
using System;
using Pridaren.Dom;

namespace SceneEditor
{
	public class ScreenDataRef : DomObjectInterface
	{
		[DomComplexType( "screenDataRefType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;

		[DomMetaAttribute( "material", "screenDataRefType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute Material;

		[DomMetaAttribute( "material_map", "screenDataRefType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute MaterialMap;

		[DomMetaAttribute( "apply_to_geometry", "screenDataRefType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute ApplyToGeometry;
	}
}
