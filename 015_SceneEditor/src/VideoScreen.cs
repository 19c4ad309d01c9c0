/*
 * Defines the video screen DOM interface: attribute and point metadata, four corner points created
 * on attach, and read-only views of its audio and trigger settings. RenderVideoScreen reads
 * Points, ApplyToGeometry, TriggerRadius and ReferenceTransform each frame. Its bounds and the
 * hierarchy both use the emitter children that GetChildren returns. Name edits are undone with a
 * message box.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using System.Windows.Forms;
using Pridaren.Dom.Editors;

namespace SceneEditor
{
	public class VideoScreen : DomObjectInterface, IHierarchical
	{
		[DomComplexType( "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;

		[DomMetaElement( "point", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaElement PointElement;

		[DomMetaAttribute( "falloff_start", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute FallOffStartAttribute;

		[DomMetaAttribute( "falloff_end", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute FallOffEndAttribute;

		[DomMetaAttribute( "trigger_radius", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute TriggerRadiusAttribute;

		[DomMetaAttribute( "volume", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute VolumeAttribute;

		[DomMetaAttribute( "render_sound", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute RenderSoundAttribute;

		[DomMetaAttribute( "screenId", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute ScreenIdAttribute;

		[DomMetaAttribute( "editor", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute EditorAttribute;

		[DomMetaAttribute( "apply_to_geometry", "videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute ApplyToGeometryAttribute;

		/// <summary>
		/// Set while the old name is being restored.
		/// </summary>
		bool m_changingName = false;

		private Matrix4F m_referenceTransform =
			new Matrix4F();

		/// <summary>
		/// Tops up the point children to four. Each point whose index is still at its default gets
		/// a corner of a unit square centred on the origin in the XZ plane, plus that index; points
		/// with an index already set keep their position. For example, a new screen gets point 2 at
		/// (-0.5, 0, -0.5).
		/// </summary>
		protected override void OnAfterAttach()
		{
			Vec3F[] vertices =
			{
				new Vec3F( -0.5f,		0, 0.5f ),
				new Vec3F( 0.5f, 0, 0.5f ),
				new Vec3F( -0.5f,		0, -0.5f ),
				new Vec3F( 0.5f,	0, -0.5f )
			};
			for( int i = 0; i < 4; i++ )
			{
				if( InternalObject.GetChildren( PointElement ).Count <= i )
				{
					InternalObject.AddChild( PointElement, InternalObject.CreateChild( PointElement ) );
				}
				DomObject point = InternalObject.GetChildren( PointElement )[i];
				DomMetaAttribute indexAttr = point.Type.GetAttribute( "index" );
				if( point.IsAttributeSetToDefault( indexAttr ) )
				{
					DomObjectUtil.SetVector( point, vertices[i] );
					point.SetAttributeIfDefault( indexAttr, i );
				}
			}
			InternalObject.SetAttribute( EditorAttribute, "sceneeditor" );
		}

		public bool ShowSoundVolume
		{
			get
			{
				return (bool)InternalObject.GetAttribute( RenderSoundAttribute );
			}
		}

		public bool ApplyToGeometry
		{
			get
			{
				return (bool)InternalObject.GetAttribute( ApplyToGeometryAttribute );
			}
		}

		public IList<DomObject> Points
		{
			get
			{
				IList<DomObject> p = InternalObject.GetChildren( "point" );
				// Anything other than exactly four point children yields an empty list. The
				// renderer then falls back to its default quad, and its centre falls back to the
				// origin.
				if( p.Count == 4 )
				{
					return p;
				}
				else
				{
					return new List<DomObject>( 0 );
				}
			}
		}

		public float TriggerRadius
		{
			get
			{
				return (float)InternalObject.GetAttribute( TriggerRadiusAttribute );
			}
		}

		/// <summary>
		/// The flag lets the restoring SetAttribute pass through to the base handler instead of
		/// showing the message and reverting again. The flag is cleared after any change that
		/// reaches the base.
		/// </summary>
		protected override void OnAttributeChanged( AttributeEventArgs e )
		{
			if( e.MetaAttribute.Name == "name" && !m_changingName )
			{
				MessageBox.Show( "Export process is dependent on Screen name so it is read only in the Scene Editor. Please edit at export time." );
				m_changingName = true;
				e.DomObject.SetAttribute( "name", e.OldValue );
				return;
			}
			base.OnAttributeChanged( e );
			m_changingName = false;
		}

		/// <summary>
		/// The renderer multiplies this in before the node's matrix when drawing the quad from the
		/// points.
		/// </summary>
		public Matrix4F ReferenceTransform
		{
			get
			{
				return m_referenceTransform;
			}
		}

		/// <summary>
		/// Exposes only emitter children to the hierarchy, the same set the renderer folds into its
		/// bounds and checks before drawing falloff spheres.
		/// </summary>
		public override IEnumerable<Pridaren.Dom.DomObject> GetChildren()
		{
			return this.InternalObject.GetChildren( "emitter" );
		}
	}
}
