/*
 * Binds two scene-editor schema types, lightType and modelType, to interface classes whose static
 * fields the DOM attributes fill with the complex type and its elements and attributes. Light's
 * attach check requests its texture_mask child before deferring to the base check. Model's attach
 * check queries the editor's path helpers and then returns true, and Model hands child insertions
 * on to the base handler.
 */
namespace SceneEditor.Graphics
{
	using System;

	using Pridaren;
	using Pridaren.Dom;
	using SceneEditor;

	/// <summary>
	/// Adapter over a lightType DOM object; the static metadata fields identify the colour,
	/// attenuation start, end and power, spot field-of-view and spot-shadow attributes for code
	/// that reads or writes them.
	/// </summary>
	public class Light : DomObjectInterface
	{
		[DomComplexType( "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;

		[DomMetaElement( "texture_mask", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaElement TextureElement;

		[DomMetaAttribute( "colour", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute ColourElement;

		[DomMetaAttribute( "attentuation_start", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute AttentuationStart;

		[DomMetaAttribute( "attenuation_end", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute AttentuationEnd;

		[DomMetaAttribute( "attenuation_power", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute AttentuationPower;

		[DomMetaAttribute( "spotfov", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute SpotFieldOfView;

		[DomMetaAttribute( "spotshadow", "lightType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute SpotShadow;


		//---------------------------------------------------------------------

		#region Custom Code

		protected override bool CanAttach( DomObject domObject )
		{
			// Runs on every attach attempt, before the base decision, so the texture_mask child is
			// requested through GetOrCreateChild even when the base check then refuses the object.
			this.InternalObject.GetOrCreateChild( TextureElement );
			return base.CanAttach( domObject );
		}

		#endregion
	}
}

namespace SceneEditor.Graphics
{
	using System;

	using Pridaren;
	using Pridaren.Dom;
	using SceneEditor;

	public class Model : DomObjectInterface
	{
		[DomComplexType( "modelType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;

		[DomMetaElement( "geometry", "modelType", @"http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaElement GeometryElement;


		//---------------------------------------------------------------------

		#region Custom Code
		protected override bool CanAttach( DomObject domObject )
		{
			PathUtilities.GetActiveDocument( false );
			PathUtilities.GetActiveDocument( true );
			PathUtilities.GetBuildFolder();
			PathUtilities.GetDevelopersSelf();
			PathUtilities.GetResourceRoot();

			return true;
		}

		protected override void OnChildInserted( ChildEventArgs e )
		{
			System.Xml.XmlNode type = ((Pridaren.Dom.Internal.DomAnnotated)Type).FindAnnotation( "pridaren.dom.editors.display" );

			base.OnChildInserted( e );
		}
		#endregion
	}
}
