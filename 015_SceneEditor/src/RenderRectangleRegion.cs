/*
 * Renders a flat, optionally textured rectangle marker for region objects and reports its bounds.
 * Attach refuses video screens, caches the region, renderable-node and game-object interfaces, and
 * loads a texture named by a texture annotation on the DOM type. Traverse queues a solid pass,
 * textured when a handle is held, and an optional wireframe pass, and Render draws a unit quad
 * under the node matrix. SetTexture and ClearTexture control the handle that Traverse consults.
 */
namespace SceneEditor
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using Pridaren;
	using Pridaren.Collections;
	using Pridaren.VectorMath;
	using Pridaren.Dom;
	using Pridaren.Dom.Rendering;
	using Pridaren.Dom.Internal;
	using Pridaren.Games.Editors;
	using Pridaren.Games.Viewers;
	using Pridaren.Graphics;
	using Pridaren.Graphics.OpenGL;
	using Pridaren.Dom.Editors;
	using Tao.OpenGl;

	public class RenderRectangleRegion : RenderObject, IBoundable, IVisible
	{
		#region Fields

		/// <summary>
		/// Thickness given to the flat quad's bounding box: 0.01, or ±0.005 in Y.
		/// </summary>
		float m_height = 0.01f;

		private Vec4F m_wireframeColor = new Vec4F( 1, 1, 1, 1 );

		private Vec4F m_solidColor = new Vec4F( 1, 0, 1, 1 );

		protected RenderState m_renderState = new RenderState();
		/// <summary>
		/// Texture handle from TextureManager; -1 means none, and Traverse textures the solid pass
		/// only when it is 0 or more.
		/// </summary>
		protected int m_textureName = -1;
		#endregion Fields
		
		#region Members

		private RectangleRegion m_region;

		private IRenderableNode m_node;

		private IBoundable m_boundable;
		#endregion Members

		#region RenderObject methods

		protected override bool CanAttach( Pridaren.Dom.DomObject domObject )
		{
			// This code ensures that we didn't attach to a video screen
			if( domObject.CanCreateInterface<VideoScreen>() )
			{
				return false;
			}

			m_region = this.As< RectangleRegion >();
			m_node = this.As<IRenderableNode>();
			m_boundable = this.As<IGameObject>() as IBoundable;

			if( m_node == null )
			{
				return false;
			}

			m_node.TransformationType |= TransformationTypes.Rotation; 
			m_node.TransformationType &= ~TransformationTypes.Scale; 
			
			string textureFile = ( ( Pridaren.Dom.Internal.DomAnnotated )domObject.Type ).FindAnnotation( "sceneeditor", "texture" );
			if( textureFile != null )
			{
				// try to get the full path
				textureFile = System.IO.Path.Combine( Application.StartupPath, textureFile );
				Uri sd = new Uri( textureFile );

				// attach the texture
				this.SetTexture( sd.LocalPath );
			}

			// Attach succeeds only when the object also exposes RectangleRegion; a missing or
			// unloadable texture does not block it.
			return ( m_region != null && m_node != null );
		}

		public override Pridaren.Dom.Rendering.TraverseState Traverse( System.Collections.Generic.Stack< Pridaren.Dom.Rendering.SceneNode > graphPath, Pridaren.Dom.Rendering.IRenderAction renderAction, Pridaren.Graphics.Camera camera, System.Collections.Generic.ICollection< Pridaren.Dom.Rendering.TraverseNode > traverseList )
		{
			RenderState renderState = renderAction.RenderState;

			bool solid = ( ( int )renderState.RenderMode & ( int )RenderMode.Solid ) != 0;
			bool wire = ( ( int )renderState.RenderMode & ( int )RenderMode.Wireframe ) != 0;

			bool bothSolidWire = ( ( ( int )this.RenderState.RenderMode & ( int )RenderMode.Solid ) != 0 )
				&& ( ( ( int )this.RenderState.RenderMode & ( int )RenderMode.Wireframe ) != 0 );
			bool wireOnly = ( ( ( int )this.RenderState.RenderMode & ( int )RenderMode.Solid ) == 0 )
				&& ( ( ( int )this.RenderState.RenderMode & ( int )RenderMode.Wireframe ) != 0 );

			// Add solid render pass
			if( solid )
			{
				RenderState newState = new RenderState( renderState );
				// Textures are stripped first and re-enabled below only when a texture handle is
				// held, which is then bound into the pass state.
				newState.RenderMode &= ~( RenderMode.Textures | RenderMode.Wireframe | RenderMode.BackFaceCulling );
				if( ( ( int )this.RenderState.RenderMode & unchecked( ( int )RenderMode.DepthWrite ) ) == 0 )
					newState.RenderMode &= ~( RenderMode.DepthWrite );

				newState.SolidColor = m_solidColor;

				if( m_textureName >= 0 )
				{
					newState.TextureName = m_textureName;
					newState.RenderMode |= RenderMode.Textures;
				}
				
				TraverseNode traverseNode = new Pridaren.Dom.Rendering.TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, newState );
				traverseNode.WorldSpaceBoundingBox = this.BoundingBox;
				traverseList.Add( traverseNode );
			}
			if( wire || wireOnly || bothSolidWire )
			{
				RenderState newState = new RenderState( renderState );
				newState.RenderMode &= ~( RenderMode.Solid | RenderMode.ColourBlended | RenderMode.Textures | RenderMode.FrontFaceCulling | RenderMode.DepthWrite );
				// If the incoming state already carries Wireframe, the pass keeps that state's
				// wireframe colour; otherwise, as when only this object's own state asks for
				// wireframe, it switches to wireframe with back-face culling and m_wireframeColor.
				if( !wire )
				{
					newState.RenderMode |= RenderMode.BackFaceCulling | RenderMode.Wireframe;
					newState.WireframeColor = m_wireframeColor;
				}
				TraverseNode traverseNode = new Pridaren.Dom.Rendering.TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, newState );
				traverseNode.WorldSpaceBoundingBox = this.BoundingBox;
				traverseList.Add( traverseNode );
			}
            return renderAction.TraverseState;
		}

		protected override void Render( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
			if( !this.Visible ) return;
			Matrix4F nodeTransform = action.TopMatrix;

			// Turn on polygon offset for wireframe
			Gl.glPolygonOffset( -1, -1);
			// GL_POLYGON_OFFSET_FILL applies the -1, -1 depth offset to filled polygons, pulling
			// the quad toward the viewer so it wins depth tests against a coplanar surface; it is
			// disabled again after drawing.
			Gl.glEnable( Gl.GL_POLYGON_OFFSET_FILL );

			Gl.glPushMatrix();
			Gl.glMultMatrixf( nodeTransform.M );

			// A 1 x 1 quad in the y = 0 plane centred on the origin; texture u grows as x
			// decreases and v as z increases, so corner (0.5, 0, 0.5) takes (0, 1).
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2f( 0, 1 );
				Gl.glVertex3f( 0.5f, 0.0f,  0.5f );
				Gl.glTexCoord2f( 0, 0 );
				Gl.glVertex3f( 0.5f, 0.0f, -0.5f );
				Gl.glTexCoord2f( 1, 0 );
				Gl.glVertex3f(-0.5f, 0.0f, -0.5f );
				Gl.glTexCoord2f( 1, 1 );
				Gl.glVertex3f(-0.5f, 0.0f,  0.5f );
			Gl.glEnd();
			Gl.glPopMatrix();

			Gl.glDisable( Gl.GL_POLYGON_OFFSET_FILL );
		}
		#endregion RenderObject methods

		#region IBoundable methods

		public Box CalculateBoundingBox()
		{
			// The box spans 2 x 0.01 x 2 units, twice the drawn quad's width and depth, before the
			// node transform carries it into world space.
			Box bounds = new Box( new Vec3F( -1, -(m_height * 0.5f), -1 ), new Vec3F( 1, (m_height * 0.5f), 1 ) );
			bounds.Transform( m_node.Transform );

			return bounds;
		}

		public Box BoundingBox {
			get { return m_boundable.BoundingBox; }
			set { m_boundable.BoundingBox = value; }
		}

		public void BindBoundingBox( IList<DomObject> constraint )
		{
			m_boundable.BindBoundingBox( constraint );
		}

		public void UnbindBoundingBox( IList<DomObject> constraint )
		{
			m_boundable.UnbindBoundingBox( constraint );
		}

		public void BindInputDataSet( IList<DomObject> constraint ) 
		{
			m_boundable.BindInputDataSet( constraint );
		}

		#endregion IBoundable methods

		#region IVisible methods

		public bool Visible {
			get { return m_boundable.Visible; }
			set { m_boundable.Visible = value; }
		}

		#endregion IVisible methods

		#region Texture methods
		public void ClearTexture()
		{
			// With -1 stored, Traverse stops adding texturing to the solid pass.
			m_textureName = -1;
		}

		public bool SetTexture( string filename )
		{
			// A missing file leaves m_textureName untouched, so the result then reflects any
			// earlier texture; false means no handle is held.
			if( System.IO.File.Exists( filename ) )
			{
				m_textureName = TextureManager.Instance.GetTextureName( filename );
			}
			if( m_textureName == -1 )
			{
				return false;
			}
			return true;
		}

		#endregion Texture methods

		#region Properties

		public Vec4F WireframeColor {
			get { return m_wireframeColor; }
			set { m_wireframeColor = value; }
		}

		public Vec4F SolidColor {
			get { return m_solidColor; }
			set { m_solidColor = value; }
		}

		public RenderState RenderState {
			get { return m_renderState; }
		}

		#endregion Properties

	}
}
