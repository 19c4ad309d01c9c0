/*
 * Draws editor previews of hub games and computes their bounds, choosing the shape from a gameType
 * annotation on the DOM type. Attach caches the node and game-object interfaces, reads the
 * annotation into GameType and, for arcade games, wires up the screen, trigger and screen texture.
 * Traverse queues up to two draw entries, a solid pass and a wireframe pass, and Render dispatches
 * on GameType to a per-game drawing routine. CalculateBoundingBox combines the trigger, the game's
 * fixed footprint and any seats or screen.
 */
namespace SceneEditor
{
	using System;
	using System.Collections.Generic;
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

	public class RenderHubGame : RenderObject, IBoundable, IVisible
	{
		#region Fields

		/// <summary>
		/// Colour given to the wireframe pass when the incoming state has no wireframe flag of its
		/// own; opaque white.
		/// </summary>
		private Vec4F m_wireframeColor = new Vec4F( 1,1,1,1 );

		/// <summary>
		/// Colour set on the solid pass: white at half alpha.
		/// </summary>
		private Vec4F m_solidColor = new Vec4F( 1,1,1,0.5f );

		/// <summary>
		/// Object-level modes that Traverse reads to decide whether a wireframe pass is added and
		/// whether the solid pass may write depth.
		/// </summary>
		protected RenderState m_renderState = new RenderState();

		/// <summary>
		/// Preview sizes in local units, centred on X: the chess square is 2 x 0.313 = 0.626 per
		/// side, the bowling lane 1.0668 wide by 18.288 long, and the pool table 1.27 wide, 2.54
		/// long and 0.831 deep.
		/// </summary>
		private const float ms_kChessHeight = 0;
		private const float ms_kChessHalfWidth = 0.313f;

		private const float ms_kBowlingHalfLength = 9.144f;

		private const float ms_kBowlingHalfWidth = 0.5334f;

		private const float ms_kPoolHalfWidth = 0.635f;
		private const float ms_kPoolHalfLength = 1.27f;
		private const float ms_kPoolHeight = 0.831f;

		private string m_gameType;

		private IBoundable m_boundable;
		private IRenderableNode m_node;

		#endregion Fields

		#region RenderObject methods

		protected override bool CanAttach( DomObject domObject )
		{
			m_node = this.As<IRenderableNode>();
			// m_node is used here without a null check, so the object must expose IRenderableNode.
			m_node.TransformationType &= ~TransformationTypes.UniformScale;

			m_boundable = this.As<IGameObject>() as IBoundable;
			// GameType drives both Render and CalculateBoundingBox; if the annotation is absent or
			// names an unlisted game, Render draws nothing and the bounds come from the trigger
			// alone.
			this.GameType = ( ( Pridaren.Dom.Internal.DomAnnotated )domObject.Type ).FindAnnotation( "sceneeditor", "gameType" );

			//attach the video screen to the game
			if( this.GameType == "Arcade" )
			{
				// An arcade game is refused when either the screen or the trigger child is
				// missing; other game types skip these checks.
				DomObject screen = this.InternalObject.GetChild( "screen" );

				if( screen == null )
					return false;

				IRenderableNode screenNode = screen.CreateInterface<IRenderableNode>();

				DomObject trigger = this.InternalObject.GetChild( "trigger" );
				if( trigger == null )
				{
					return false;
				}
				screenNode = trigger.CreateInterface< IRenderableNode >();
				screenNode.Translation = new Vec3F( 0, 0, 0 );
				//if it can set its texture,
				if( this.InternalObject.CanCreateInterface<ArcadeGame>() )
				{
					// add the texture to the render object.
					DomObject texture = this.InternalObject.GetChild( "screen_texture" );
					// The texture is assigned only when both the ArcadeGame interface and a
					// screen_texture child exist; otherwise attach still succeeds without one.
					if( texture != null )
					{
						ArcadeGame aGame = this.InternalObject.CreateInterface<ArcadeGame>();
						aGame.assignTexture( texture );
					}
				}
			}

			return true;
		}

		public override Pridaren.Dom.Rendering.TraverseState Traverse( System.Collections.Generic.Stack< Pridaren.Dom.Rendering.SceneNode > graphPath, Pridaren.Dom.Rendering.IRenderAction renderAction, Pridaren.Graphics.Camera camera, System.Collections.Generic.ICollection< Pridaren.Dom.Rendering.TraverseNode > traverseList )
		{
			RenderState renderState = renderAction.RenderState;

			// solid and wire come from the incoming traversal state, while bothSolidWire and
			// wireOnly come from this object's own RenderState.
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
				// The solid pass strips texturing, wireframe and back-face culling from a copy of
				// the incoming state, and keeps depth writes only if this object's own state has
				// them.
				newState.RenderMode &= ~( RenderMode.Textures | RenderMode.Wireframe | RenderMode.BackFaceCulling );
				if( ( ( int )this.RenderState.RenderMode & unchecked( ( int )RenderMode.DepthWrite ) ) == 0 )
					newState.RenderMode &= ~( RenderMode.DepthWrite );

				newState.SolidColor = m_solidColor;
				TraverseNode traverseNode = new Pridaren.Dom.Rendering.TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, newState );
				traverseNode.WorldSpaceBoundingBox = this.BoundingBox;
				traverseList.Add( traverseNode );
			}
			// Example: incoming mode Solid only and own mode Solid|Wireframe queue two entries,
			// the second switched to wireframe with back-face culling and m_wireframeColor; with
			// Wireframe already in the incoming mode, the second entry keeps that state's
			// wireframe colour.
			if( wire || wireOnly || bothSolidWire )
			{
				RenderState newState = new RenderState( renderState );
				// The wire pass never writes depth and drops solid fill, blending, textures and
				// front-face culling.
				newState.RenderMode &= ~( RenderMode.Solid | RenderMode.ColourBlended | RenderMode.Textures | RenderMode.FrontFaceCulling | RenderMode.DepthWrite );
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

			// Chess and Draughts share one square; any other value, including null, matches no
			// case and draws nothing.
			switch( GameType )
			{
				case "Bowling":
					RenderBowlingGame( graphPath, state, action, camera );
					break;
				case "Pool":
					RenderPoolGame( graphPath, state, action, camera );
					break;
				case "Arcade":
					RenderArcadeGame( graphPath, state, action, camera );
					break;
				case "Chess":
				case "Draughts":
					RenderChessGame( graphPath, state, action, camera );
					break;
			}
		}
		#endregion RenderObject methods

		#region Gameplay Previews
		private void RenderBowlingGame( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
			Matrix4F nodeTransform = action.TopMatrix;
			Gl.glPushMatrix();
			Gl.glMultMatrixf( nodeTransform.M );

			// One quad in the y = 0 plane, 2 x 0.5334 wide, running from z = 0 to z = 2 x 9.144 =
			// 18.288, so the lane starts at the node origin and extends along +Z.
			Gl.glBegin( Gl.GL_QUADS );
			Gl.glVertex3f( -ms_kBowlingHalfWidth, 0.0f, 0.0f );
			Gl.glVertex3f( -ms_kBowlingHalfWidth, 0.0f, 2.0f * ms_kBowlingHalfLength );
			Gl.glVertex3f( ms_kBowlingHalfWidth, 0.0f, 2.0f * ms_kBowlingHalfLength );
			Gl.glVertex3f( ms_kBowlingHalfWidth, 0.0f, 0.0f );
			Gl.glEnd();

			Gl.glPopMatrix();
		}

		private void RenderPoolGame( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
			Matrix4F nodeTransform = action.TopMatrix;
			Gl.glPushMatrix();
			Gl.glMultMatrixf( nodeTransform.M );

			// Six quads form a closed box: the top at y = 0, then the -X side, the bottom at y =
			// -0.831, the +X side, the +Z end and the -Z end.
			Gl.glBegin( Gl.GL_QUADS );
			Gl.glVertex3f( -ms_kPoolHalfWidth, 0.0f, -ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, 0.0f, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, 0.0f, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, 0.0f, -ms_kPoolHalfLength );

			Gl.glVertex3f( -ms_kPoolHalfWidth, 0.0f, -ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, 0.0f, ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, -ms_kPoolHeight, ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, -ms_kPoolHeight, -ms_kPoolHalfLength );

			Gl.glVertex3f( -ms_kPoolHalfWidth, -ms_kPoolHeight, -ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, -ms_kPoolHeight, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, -ms_kPoolHeight, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, -ms_kPoolHeight, -ms_kPoolHalfLength );

			Gl.glVertex3f( ms_kPoolHalfWidth, 0.0f, -ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, 0.0f, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, -ms_kPoolHeight, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, -ms_kPoolHeight, -ms_kPoolHalfLength );

			Gl.glVertex3f( ms_kPoolHalfWidth, 0.0f, ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, 0.0f, ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, -ms_kPoolHeight, ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, -ms_kPoolHeight, ms_kPoolHalfLength );

			Gl.glVertex3f( ms_kPoolHalfWidth, 0.0f, -ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, 0.0f, -ms_kPoolHalfLength );
			Gl.glVertex3f( -ms_kPoolHalfWidth, -ms_kPoolHeight, -ms_kPoolHalfLength );
			Gl.glVertex3f( ms_kPoolHalfWidth, -ms_kPoolHeight, -ms_kPoolHalfLength );
			Gl.glEnd();

			Gl.glPopMatrix();
		}

		private void RenderArcadeGame( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
		}

		private void RenderChessGame( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
			Matrix4F nodeTransform = action.TopMatrix;
			Gl.glPushMatrix();
			Gl.glMultMatrixf( nodeTransform.M );

			Gl.glBegin( Gl.GL_QUADS );
			// A single square at height ms_kChessHeight, 0.626 units per side, centred on the node
			// origin.
			Gl.glVertex3f( -ms_kChessHalfWidth, ms_kChessHeight, -ms_kChessHalfWidth );
			Gl.glVertex3f( -ms_kChessHalfWidth, ms_kChessHeight, ms_kChessHalfWidth );
			Gl.glVertex3f( ms_kChessHalfWidth, ms_kChessHeight, ms_kChessHalfWidth );
			Gl.glVertex3f( ms_kChessHalfWidth, ms_kChessHeight, -ms_kChessHalfWidth );
			Gl.glEnd();
			Gl.glPopMatrix();
		}
		#endregion Gameplay Previews

		#region IBoundable methods

		/// <summary>
		/// Calculate a bounding box that includes all the seats.
		/// </summary>
		public Box CalculateBoundingBox()
		{
			// Starts empty and grows with each contributing part; the trigger's bounds are
			// included for every game type whenever that child exists.
			Box bounds = new Box();

			DomObject trigger = this.InternalObject.GetChild( HubGame.TriggerElement );
			if( trigger != null ) bounds.Extend( trigger.CreateInterface< RenderCircleRegion >().CalculateBoundingBox() );


			// Chess, Draughts and unlisted types add nothing to the trigger's bounds.
			switch( GameType )
			{

				case "Bowling":
					//taps a static representation of the bowling lane using the actual dimensions of that lane
					//from the game implementation
					{
						// Lane box matching the drawn quad in X and Z, padded to ±0.5 in Y so it
						// has height.
						bounds.Extend( new Box( new Vec3F( -ms_kBowlingHalfWidth, -0.5f, 0.0f ), new Vec3F( ms_kBowlingHalfWidth, 0.5f, 2.0f * ms_kBowlingHalfLength ) ) );

						//taps the seats to get the furthest location covered by them.
						List< DomObject > seats = new List< DomObject >( this.InternalObject.GetChildren( BowlingGame.SeatElement ) );

						foreach( DomObject seat in seats )
						{
							DisplayProxy dProxy = seat.CreateInterface< DisplayProxy >();
							if( dProxy != null )
							{
								bounds.Extend( dProxy.CalculateBoundingBox() );
							}
						}
					}
					break;
				case "Pool":
					//Gets the largest possible area of activity of the pool table
					{
						// Same extent as the drawn pool box: from y = -0.831 up to 0, by ±0.635 in
						// X and ±1.27 in Z.
						bounds.Extend( new Box( new Vec3F( -ms_kPoolHalfWidth, -( ms_kPoolHeight ), -( ms_kPoolHalfLength ) ), new Vec3F( ms_kPoolHalfWidth, 0, ms_kPoolHalfLength ) ) );
						break;
					}
				case "Arcade":
					{
						DomObject screen = this.InternalObject.GetChild( ArcadeGame.ScreenElement );
						if( screen != null )
						{
							// Uses the screen region's stored BoundingBox rather than
							// recalculating it.
							bounds.Extend( screen.CreateInterface< RenderRectangleRegion >().BoundingBox );
						}
					}
					break;
			}

			bounds.Transform( m_node.Transform );

			return bounds;
		}

		public Box BoundingBox
		{
			// Bounds and visibility are stored on the game object; these members forward to it and
			// need attach to have set m_boundable.
			get { return m_boundable.BoundingBox; }
			set { m_boundable.BoundingBox = value; }
		}

		public void BindBoundingBox( IList< DomObject > constraint )
		{
			m_boundable.BindBoundingBox( constraint );
		}

		public void UnbindBoundingBox( IList< DomObject > constraint )
		{
			m_boundable.UnbindBoundingBox( constraint );
		}

		public void BindInputDataSet( IList< DomObject > constraint )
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

		public string GameType
		{
			get { return m_gameType; }
			set { m_gameType = value; }
		}

		#endregion Properties
	}
}
