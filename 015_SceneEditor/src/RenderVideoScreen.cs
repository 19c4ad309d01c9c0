/*
 * Renders a video screen in the design view and keeps its bounds and selection highlight in step
 * with the document. Attaching binds the VideoScreen data, the game object that holds the bounding
 * box, the scene and the design view, loads an optional texture named by a type annotation, and
 * builds a highlight state. In geometry mode, Render searches world collections for a node whose
 * material matches, then pushes or removes the highlight on it as selection changes. Otherwise it
 * draws a quad from the four points plus a trigger-radius sphere. Traverse queues wireframe and
 * smooth passes, and CalculateBoundingBox unions geometry or point bounds with emitter children.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Games.Viewers;
using Pridaren.Dom;
using Pridaren.Games.Editors;
using Pridaren.Dom.Editors;

namespace SceneEditor
{
	internal class RenderVideoScreen : RenderObject, IBoundable, IVisible
	{
		protected override bool CanAttach(DomObject domObject)
		{
			// CreateInterface binds the VideoScreen data on the same object. The As calls fetch
			// sibling interfaces, and the IGameObject one stores the bounding box this class reads
			// and writes.
			m_screen = domObject.CreateInterface<VideoScreen>();
			m_region = As<RectangleRegion>();
			m_node = As<IRenderableNode>();
			m_boundable = As<IGameObject>() as IBoundable;
			// The texture path comes from a type annotation. It is resolved relative to the
			// application's startup folder and turned into a local file path through Uri before
			// loading.
			String texture = domObject.Type.FindAnnotation( "sceneeditor", "texture" );
			if( texture != null )
			{
				texture = System.IO.Path.Combine( System.Windows.Forms.Application.StartupPath, texture );
				Uri path = new Uri( texture );
				this.SetTexture( path.LocalPath );
			}
			RenderContextService rcs =
				LevelEditorApplication.Plugins.GetPlugin<RenderContextService>();
			m_scene = rcs.Scene;
			m_designView =
				LevelEditorApplication.Plugins.GetPlugin<Pridaren.Games.Editors.DesignView >();

			// The highlight forces smooth, solid-colour and wireframe-colour modes, with a white
			// fill, green lines two pixels thick and no texture. It inherits every other mode bit
			// and imposes its own modes on children.
			m_highlightState.RenderMode =
				RenderMode.Smooth | RenderMode.SolidColor | RenderMode.WireframeColor;
			m_highlightState.InheritState = ~m_highlightState.RenderMode;
			m_highlightState.SolidColor = new Vec4F( 1.0f, 1.0f, 1.0f, 1.0f );
			m_highlightState.WireframeColor = new Vec4F( 0.26f, 1.0f, 0.63f, 1.0f );
			m_highlightState.OverrideChildState = m_highlightState.RenderMode;
			m_highlightState.LineThickness = 2;
			m_highlightState.TextureName = 0;
			// No geometry node has been found yet, so in geometry mode this box holds only emitter
			// bounds until SearchNode finds a match and recomputes it.
			this.BoundingBox = this.CalculateBoundingBox();
			m_bVisible = true;
			// Attach fails without a rectangle region or renderable node; all the other lookups
			// are made regardless.
			return m_region != null && m_node != null;
		}
		/// <summary>
		/// Queues up to two nodes: a wireframe pass when the inherited state asks for wireframe,
		/// and a smooth pass when it asks for smooth or this object's own state has Smooth set.
		/// Both reuse the cached BoundingBox as world-space bounds. For example, an inherited state
		/// with both Wireframe and Smooth queues two nodes.
		/// </summary>
		public override TraverseState Traverse( Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList )
		{
			RenderState inheritedState = renderAction.RenderState;
			bool wireframe = ( inheritedState.RenderMode & RenderMode.Wireframe ) != 0;
			bool smooth = ( inheritedState.RenderMode & RenderMode.Smooth ) != 0;
			// These two flags read this object's own RenderState, not the inherited one, and
			// between them they hold exactly when its Smooth bit is set.
			bool smoothAndWireframe = ( RenderState.RenderMode & RenderMode.Wireframe ) != 0 && ( RenderState.RenderMode & RenderMode.Smooth ) != 0;
			bool smoothOnly = ( RenderState.RenderMode & RenderMode.Wireframe ) == 0 && ( RenderState.RenderMode & RenderMode.Smooth ) != 0;
			if( wireframe )
			{
				RenderState cloned = new RenderState( inheritedState );
				cloned.RenderMode &= ~( RenderMode.Smooth | RenderMode.Textured | RenderMode.SolidColor );
				// Lighting stays on only if this object's own state allows it.
				if( ( RenderState.RenderMode & RenderMode.Lit ) == 0 )
				{
					cloned.RenderMode &= ~RenderMode.Lit;
				}
				// A value of -1 means no texture was loaded, so the wireframe pass stays
				// untextured.
				if( m_textureName >= 0 )
				{
					cloned.TextureName = m_textureName;
					cloned.RenderMode |= RenderMode.Textured;
				}
				TraverseNode node = new TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, cloned );
				node.WorldSpaceBoundingBox = BoundingBox;
				traverseList.Add( node );
			}
			if( smooth || smoothAndWireframe || smoothOnly )
			{
				RenderState cloned = new RenderState( inheritedState );
				cloned.RenderMode &= ~( RenderMode.Wireframe | RenderMode.Textured | RenderMode.Lit | RenderMode.Alpha | RenderMode.DisableZBuffer );
				// This branch is reached only through this object's own Smooth flag, so solid
				// shading is switched on here together with this object's wireframe colour.
				if( !smooth )
				{
					cloned.RenderMode |= RenderMode.Smooth | RenderMode.SolidColor;
					cloned.WireframeColor = m_wireframeColor;
				}
				TraverseNode node = new TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, cloned );
				node.WorldSpaceBoundingBox = BoundingBox;
				traverseList.Add( node );
			}
			return renderAction.TraverseState;
		}

		/// <summary>
		/// Searches depth-first, visiting children before the node's own meshes. Every match
		/// overwrites m_geometryNode, so the last match wins and a parent beats its children. Each
		/// match also recomputes the bounding box from the new geometry node.
		/// </summary>
		protected void SearchNode(Pridaren.Pipelines.Geometry.INode node, String materialName)
		{
			foreach( Pridaren.Pipelines.Geometry.INode childNode in node.ChildNodes )
			{
				SearchNode( childNode, materialName );
			}
			foreach( Pridaren.Pipelines.Geometry.IMesh mesh in node.Meshes )
			{
				foreach( Pridaren.Pipelines.Geometry.IPrimitiveSet primSet in mesh.PrimitiveSets )
				{
					if( primSet.Shader.Name == materialName )
					{
						m_geometryNode = m_scene.FindNode( node.InternalObject );
						this.BoundingBox = this.CalculateBoundingBox();
					}
				}
			}
		}

		protected override void Render( SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera )
		{
			if( !this.Visible )
				return;

			Matrix4F mat = action.GetMatrixAt( 0 );
			
			if( m_screen.ApplyToGeometry )
			{
				// The material search runs only while no node is cached; once one is found, it is
				// reused every frame.
				if( m_geometryNode == null )
				{
					String materialName = m_screen.InternalObject.GetAttribute( "material" ).ToString();
					if( DomDocument.ActiveDocument != null )
					{
						Pridaren.Dom.DomRepository repository = DomDocument.ActiveDocument.MasterCollection.Repository;
						foreach(DomCollection domCollection in repository)
						{
							// Only collections whose root can act as a geometry world are
							// searched.
							if( domCollection.RootDomObject.CanCreateInterface<Pridaren.Pipelines.Geometry.IWorld>() )
							{
								Pridaren.Pipelines.Geometry.IWorld world = domCollection.RootDomObject.CreateInterface<Pridaren.Pipelines.Geometry.IWorld>();
								foreach( Pridaren.Pipelines.Geometry.INode node in world.Scene.Nodes )
								{
									SearchNode( node, materialName );
								}
							}
						}
					}
				}

				if( m_geometryNode != null )
				{
					bool isSelected = false;

					// The screen counts as selected when the last element of any path in the
					// design view's logical selection is its own DOM object.
					List<Pridaren.Collections.Path<DomObject>> list = new List<Pridaren.Collections.Path<DomObject>>( m_designView.LogicalSelection );
					foreach(Pridaren.Collections.Path<DomObject> path in list)
					{
						if(path.Last == m_screen.InternalObject)
						{
							isSelected = true; break;
						}
					}

					if( isSelected )
					{
						// Render runs every frame, so the Contains checks keep the highlight
						// pushed once while selected and removed once deselected.
						if( !m_geometryNode.StateStack.Contains( this.m_highlightState ) )
						{
							m_geometryNode.StateStack.Push( this.m_highlightState );
						}
					}
					else
					{
						if( m_geometryNode.StateStack.Contains( this.m_highlightState ) )
						{
							m_geometryNode.StateStack.Remove( this.m_highlightState );
						}
					}
				}
			}
			else
			{
				// Without geometry, the screen is drawn directly in immediate mode.
				IList<DomObject> points = GetPoints();
				Tao.OpenGl.Gl.glColor4f( 1, 1, 1, 1 );
				
				if( points.Count == 0 )
				{
					// A polygon offset of -1, -1 pulls the quad's depth toward the viewer, so it
					// wins over coplanar surfaces.
					Tao.OpenGl.Gl.glPolygonOffset( -1, -1 );
					Tao.OpenGl.Gl.glEnable( Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL );
					Tao.OpenGl.Gl.glPushMatrix();
					Tao.OpenGl.Gl.glMultMatrixf( mat.M );
					Tao.OpenGl.Gl.glBegin( Tao.OpenGl.Gl.GL_QUADS );
					// This fallback quad is a unit square in the XZ plane centred on the node
					// origin, the same corners VideoScreen gives new points.
					Tao.OpenGl.Gl.glTexCoord2f( 0.0f, 1.0f );  Tao.OpenGl.Gl.glVertex3f( 0.5f, 0.0f, 0.5f );
					Tao.OpenGl.Gl.glTexCoord2f( 0.0f, 0.0f );  Tao.OpenGl.Gl.glVertex3f( 0.5f, 0.0f, -0.5f );
					Tao.OpenGl.Gl.glTexCoord2f( 1.0f, 0.0f );  Tao.OpenGl.Gl.glVertex3f( -0.5f, 0.0f, -0.5f );
					Tao.OpenGl.Gl.glTexCoord2f( 1.0f, 1.0f );  Tao.OpenGl.Gl.glVertex3f( -0.5f, 0.0f, 0.5f );
					Tao.OpenGl.Gl.glEnd();
					Tao.OpenGl.Gl.glPopMatrix();
					Tao.OpenGl.Gl.glDisable( Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL );
				}
				else
				{
					Tao.OpenGl.Gl.glPolygonOffset( -1, -1 );
					Tao.OpenGl.Gl.glEnable( Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL );
					Tao.OpenGl.Gl.glPushMatrix();
					Matrix4F worldMat = new Matrix4F(mat.M);
					// ReferenceTransform is applied before the node matrix, so point coordinates
					// pass through it first.
					worldMat = Matrix4F.Multiply( m_screen.ReferenceTransform, worldMat);
					Tao.OpenGl.Gl.glMultMatrixf( worldMat.M );
					Tao.OpenGl.Gl.glBegin( Tao.OpenGl.Gl.GL_QUADS );
					// Each point's index attribute picks its slot, and the 0, 1, 3, 2 order walks
					// the perimeter instead of crossing it. With the default corners this visits
					// X,Z (-0.5, 0.5), (0.5, 0.5), (0.5, -0.5), (-0.5, -0.5), with texture
					// coordinates (0,0), (1,0), (1,1), (0,1).
					int[] indices = { 0, 1, 3, 2 };
					Vec2F[] texCoords =
					{
						new Vec2F( 0, 0 ),
						new Vec2F( 1, 0 ),
						new Vec2F( 1, 1 ),
						new Vec2F( 0, 1 )
					};
					Vec3F[] vertices = new Vec3F[4];
					foreach( DomObject point in points )
					{
						int index = (int)point.GetAttribute( "index" );
						float[] coords = (float[])point.Value;
						vertices[index] = new Vec3F( coords[0], coords[1], coords[2] );
					}
					for( int i = 0; i < 4; i++ )
					{
						Tao.OpenGl.Gl.glTexCoord2f( texCoords[i].X, texCoords[i].Y );
						Tao.OpenGl.Gl.glVertex3f( vertices[indices[i]].X, vertices[indices[i]].Y, vertices[indices[i]].Z );
					}
					Tao.OpenGl.Gl.glEnd();
					Tao.OpenGl.Gl.glPopMatrix();
					Tao.OpenGl.Gl.glDisable( Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL );
				}
				Tao.OpenGl.Gl.glPushMatrix();
				Matrix4F centreMat = new Matrix4F( mat.M );
				Vec3F centre = ComputeCentre();
				centreMat = Matrix4F.Multiply( new Matrix4F( centre ), centreMat );
				centreMat.Normalize( centreMat );
				// Only the translation of centre times node matrix is kept. The trigger sphere
				// therefore sits at the points' world centre, with its radius in world units and
				// untouched by the node's rotation or scale.
				Matrix4F translate = new Matrix4F( centreMat.Translation );
				Tao.OpenGl.Gl.glMultMatrixf( translate.M );
				DrawTargetRadius();
				Tao.OpenGl.Gl.glPopMatrix();
			}

			// In Audio Mode, a screen without emitter children shows two translucent red spheres
			// at its centre for the falloff start and end distances, with the inner one more
			// opaque.
			if( LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>().CurrentMode.Name == "Audio Mode" )
			{
				IList<DomObject> emitters = base.InternalObject.GetChildren( "emitter" );
				if( emitters.Count == 0 )
				{
					Tao.OpenGl.Gl.glPushMatrix();
					Matrix4F worldMat = new Matrix4F( mat );
					Vec3F centre = ComputeCentre();
					Matrix4F translate = new Matrix4F( centre );
					worldMat = Matrix4F.Multiply( translate, worldMat );
					worldMat.Normalize( worldMat );
					Tao.OpenGl.Gl.glMultMatrixf( worldMat.M );
					float start = (float)m_screen.InternalObject.GetAttribute( VideoScreen.FallOffStartAttribute );
					float end = (float)m_screen.InternalObject.GetAttribute( VideoScreen.FallOffEndAttribute );
					Tao.OpenGl.Gl.glColor4f( 1, 0, 0, 0.35f );
					Pridaren.Graphics.OpenGL.Util3D.DrawSphere( start,12, 12, Pridaren.Graphics.OpenGL.Util3D.RenderStyle.Solid );
					Tao.OpenGl.Gl.glColor4f( 1, 0, 0, 0.15f );
					Pridaren.Graphics.OpenGL.Util3D.DrawSphere( end, 12, 12, Pridaren.Graphics.OpenGL.Util3D.RenderStyle.Solid );
					Tao.OpenGl.Gl.glPopMatrix();
				}
			}
		}

		/// <summary>
		/// Returns the mean of the point positions, or the origin when Points is empty. For
		/// example, the four default corners average to (0, 0, 0).
		/// </summary>
		private Vec3F ComputeCentre()
		{
			Vec3F centreVec = new Vec3F();
			IList<DomObject> points = GetPoints();
			if( points.Count > 0 )
			{
				foreach(DomObject point in points)
				{
					float[] pos = (float[])point.Value;
					Vec3F add = new Vec3F( pos[0], pos[1], pos[2] );
					centreVec += add;
				}
				centreVec /= points.Count;
			}
			return centreVec;
		}

		private IList<DomObject> GetPoints()
		{
			return m_screen.Points;
		}

		/// <summary>
		/// Stores the texture manager's result even on failure, so a failed load leaves
		/// m_textureName at -1 and Traverse draws untextured.
		/// </summary>
		public bool SetTexture( String filename )
		{
			m_textureName = Pridaren.Collections.Singleton<Pridaren.Graphics.OpenGL.TextureManager>.Instance.GetTextureName( filename );
			if( m_textureName == -1 )
				return false;
			return true;
		}

		/// <summary>
		/// A negative radius turns the sphere off, and it is skipped in Audio Mode so only the
		/// falloff spheres show. It is drawn in translucent light blue.
		/// </summary>
		private void DrawTargetRadius()
		{
			float triggerRadius = m_screen.TriggerRadius;
			if( triggerRadius < 0 )
				return;
			String mode = LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>().CurrentMode.Name;
			if( mode == "Audio Mode" )
				return;

			Vec4F colour = new Vec4F( 0.5f, 0.5f, 1.0f, 0.2f );
			Tao.OpenGl.Gl.glColor4d( colour[0], colour[1], colour[2], colour[3] );
			Pridaren.Graphics.OpenGL.Util3D.DrawSphere( triggerRadius, 12, 12, Pridaren.Graphics.OpenGL.Util3D.RenderStyle.Solid );
		}

		public void BindBoundingBox( IList<DomObject> constraint )
		{
			m_boundable.BindBoundingBox( constraint );
		}

		public void BindInputDataSet( IList<DomObject> constraint )
		{
			m_boundable.BindInputDataSet( constraint );
		}

		/// <summary>
		/// The box is kept on the game object rather than here, so both share one value.
		/// </summary>
		public Box BoundingBox
		{
			get
			{
				return m_boundable.BoundingBox;
			}
			set
			{
				m_boundable.BoundingBox = value;
			}
		}

		/// <summary>
		/// Unions the geometry node's boundable render objects in geometry mode, or the point
		/// positions otherwise, then always extends the result by each boundable emitter child.
		/// With no geometry node yet and no emitters, the box stays as constructed.
		/// </summary>
		public Box CalculateBoundingBox()
		{
			Box bound = new Box();
			if( m_screen.ApplyToGeometry )
			{
				if( m_geometryNode != null )
				{
					foreach( IRenderObject obj in m_geometryNode.RenderObjects )
					{
						RenderObject rObj = (RenderObject)obj;
						if( rObj.Is<IBoundable>() )
						{
							bound.Extend( rObj.As<IBoundable>().BoundingBox );
						}
					}
				}
			}
			else
			{
				IList<DomObject> points = GetPoints();
				foreach( DomObject point in points )
				{
					float[] pos = (float[])point.Value;
					bound.Extend( pos );
				}
			}

			{
				IList<DomObject> emitters = base.InternalObject.GetChildren( "emitter" );
				foreach( DomObject kid in emitters )
				{
					if( kid.CanCreateInterface<IBoundable>() )
					{
						IBoundable bounded = kid.CreateInterface<IBoundable>();
						bound.Extend( bounded.BoundingBox );
					}
				}
			}

			return bound;
		}

		public void UnbindBoundingBox( IList<DomObject> constraint )
		{
			m_boundable.UnbindBoundingBox( constraint );
		}

		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
			}
		}

		public Vec4F WireframeColor
		{
			get
			{
				return m_wireframeColor;
			}

			set
			{
				m_wireframeColor = value;
			}
		}

		public Vec4F SolidColor
		{
			get
			{
				return m_solidColor;
			}

			set
			{
				m_solidColor = value;
			}
		}

		public RenderState RenderState
		{
			get
			{
				return m_renderState;
			}
		}

		private RectangleRegion m_region;
		private IRenderableNode m_node;
		private IBoundable m_boundable;
		private VideoScreen m_screen;
		private Scene m_scene;
		private DesignView m_designView;
		/// <summary>
		/// Set true at attach; Render draws nothing while it is false.
		/// </summary>
		private bool m_bVisible;
		private Vec4F m_wireframeColor = new Vec4F( 1, 1, 1, 1 );
		private Vec4F m_solidColor = new Vec4F( 1, 0, 1, 1 );
		protected RenderState m_renderState = new RenderState();
		/// <summary>
		/// Stays -1 until SetTexture loads a texture.
		/// </summary>
		protected int m_textureName = -1;
		/// <summary>
		/// The scene node whose material matched the screen's material; it stays null until the
		/// search in Render finds one.
		/// </summary>
		private SceneNode m_geometryNode;
		/// <summary>
		/// The same instance is both pushed and looked up, so the geometry node's stack only ever
		/// holds this one highlight object.
		/// </summary>
		private RenderState m_highlightState = new RenderState();
	}
}
