/*
 * Draws a small coordinate-axes marker for a DOM node in the scene view. Attach caches the node's
 * renderable and game-object interfaces and adjusts its allowed transformations, and every later
 * member depends on those cached references. Traverse queues one draw entry, Render draws the
 * marker under the node's matrix, and the bounding and visibility members forward to the game
 * object.
 */
namespace SceneEditor
{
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

	public class RenderAxes : RenderObject, IBoundable, IVisible
	{
		#region Member variables

		private IRenderableNode m_node;
		private IBoundable m_boundable;

		#endregion Member variables

		#region RenderObject methods

		protected override bool CanAttach( Pridaren.Dom.DomObject domObj )
		{
			// m_boundable is not checked here, so BoundingBox, Visible and the binding calls need
			// the game object to implement IBoundable.
			m_node = this.As<IRenderableNode>();
			m_boundable = this.As<IGameObject>() as IBoundable;
	
			// A node without IRenderableNode cannot be attached.
			if ( m_node == null )
				return false;

			// Allows rotation and removes scaling, so the marker keeps its 0.5 length.
			m_node.TransformationType |= TransformationTypes.Rotation; 
			m_node.TransformationType &= ~TransformationTypes.Scale; 

			return ( m_node != null );
		}

		public override Pridaren.Dom.Rendering.TraverseState Traverse( System.Collections.Generic.Stack< Pridaren.Dom.Rendering.SceneNode > graphPath, Pridaren.Dom.Rendering.IRenderAction renderAction, Pridaren.Graphics.Camera camera, System.Collections.Generic.ICollection< Pridaren.Dom.Rendering.TraverseNode > traverseList )
		{
			RenderState renderState = renderAction.RenderState;
			// One entry carrying the unchanged incoming render state is queued per traversal, with
			// no separate solid or wireframe passes.
			TraverseNode traverseNode = new Pridaren.Dom.Rendering.TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, renderState );
			traverseNode.WorldSpaceBoundingBox = this.BoundingBox;
			traverseList.Add( traverseNode );

			return renderAction.TraverseState;
		}

		protected override void Render( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
			if( !this.Visible ) return;
			Matrix4F nodeTransform = action.TopMatrix;
			Gl.glPushMatrix();
			Gl.glMultMatrixf( nodeTransform.M );

			// Each axis is a line from the origin to 0.5 units in local space: red along X, green
			// along Y, blue along Z; the push/pop pair confines the node matrix to this marker.
			Gl.glColor3f( 1, 0, 0 );
			Gl.glBegin( Gl.GL_LINES );
			Gl.glVertex3f( 0,0,0 );
			Gl.glVertex3f( 0.5f,0,0 );
			Gl.glEnd();

			Gl.glColor3f( 0, 1, 0 );
			Gl.glBegin( Gl.GL_LINES );
			Gl.glVertex3f( 0,0,0 );
			Gl.glVertex3f( 0, 0.5f,0 );
			Gl.glEnd();

			Gl.glColor3f( 0, 0, 1 );
			Gl.glBegin( Gl.GL_LINES );
			Gl.glVertex3f( 0,0,0 );
			Gl.glVertex3f( 0,0, 0.5f );
			Gl.glEnd();

			Gl.glPopMatrix();
		}
		#endregion RenderObject methods

		#region IBoundable methods

		public Box CalculateBoundingBox()
		{
			// The box spans 2 x 1 x 2 units around the origin, larger than the 0.5-unit lines, and
			// the node transform then carries it into world space.
			Box bounds = new Box( new Vec3F( -1, -0.5f, -1 ), new Vec3F( 1, 0.5f, 1 ) );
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
	}
}
