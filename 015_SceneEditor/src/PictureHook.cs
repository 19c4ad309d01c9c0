using System;
using System.Collections.Generic;
using System.Linq;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace SceneEditor
{
	/// <summary>
	/// A scene object
	/// </summary>
	public class PictureHook : DomObjectInterface, IHierarchical
	{
		[DomComplexType("pictureHookType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomComplexType Type = null;

		[DomMetaElement("camera", "pictureHookType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomMetaElement CameraElement = null;

		/// <summary>
		/// Called after this object has been attached to a DomObject
		/// </summary>
		protected override void OnAfterAttach()
		{
			// create the camera child
			bool cameraExisted = InternalObject.GetChildren( CameraElement ).Any();
			DomObject camera = InternalObject.GetOrCreateChild( CameraElement );
			// Only a default name is set, so a name the user chose is kept on reload.
			camera.SetAttributeIfDefault( camera.Type.GetAttribute( "name" ), "Camera" );

			// set default location for the camera
			IRenderableNode renderCameraNode = camera.CreateInterface<IRenderableNode>();
			// Translation and rotation are assigned only when the camera is newly created, so a
			// camera moved earlier keeps its placement.
			if ( !cameraExisted )
			{
				renderCameraNode.Translation = new Vec3F( 4.0f, 0.0f, 2.5f );
				// 1.047 radians is about 60 degrees.
				renderCameraNode.Rotation = new Vec3F( 0.0f, 1.047f, 0.0f ); // 60deg on y
			}
		}

		/// <summary>
		/// Returns the children of the object as IEnumerable.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<Pridaren.Dom.DomObject> GetChildren()
		{
			List<DomObject> children = new List<DomObject>( );

			// Only the camera children are exposed in the hierarchy.
			children.AddRange( InternalObject.GetChildren( CameraElement ) );

			return children;
		}
	}

}
