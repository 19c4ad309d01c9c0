using System;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using Pridaren.Graphics;
using System.Collections.Generic;

namespace SceneEditor
{
	/// <summary>
	/// Renders the proxy geometry of a Lua game
	/// </summary>
	class RenderLuaGame : RenderObject, IBoundable, IVisible
	{
		private LuaGame m_game;
		private SceneNode m_parentNode;
		private SceneNode m_node;
		private Uri m_uri;
		private DomRepository m_repository;
		private IBoundable m_boundable;
		/// <summary>
		/// Proxy scene graphs are shared by every Lua game, keyed by the velvabex Uri, so each file is
		/// built only once.
		/// </summary>
		static Dictionary<Uri, SceneNode> m_proxyGeometries = new Dictionary<Uri, SceneNode>( );

		#region RenderObject

		/// <summary>
		/// Called to verify if the <see cref="DomObject"/> is applicable to be wrapped by the interface
		/// </summary>
		/// <param name="domObject"></param>
		/// <returns>True if the entity is applicable, otherwise False</returns>
		protected override bool CanAttach(DomObject domObject)
		{
			m_game = domObject.CreateInterface<LuaGame>();
			m_boundable = As<IGameObject>() as IBoundable;

			return base.CanAttach( domObject );
		}

		/// <summary>
		/// Initializes the <see cref="RenderObject"/>
		/// </summary>
		/// <returns>True if </returns>
		public override bool Init(SceneNode node)
		{
			m_parentNode = node;
			// The repository is taken from the owning node's collection; proxy files are loaded
			// into it alongside the scene.
			m_repository = node.DomObject.Collection.Repository;

			string path = LuaGame.GetDefaultProxyPath();

			// Starts on the default proxy until the game attribute selects a game-specific one.
			m_uri = new Uri( path );

			return base.Init( node );
		}

		/// <summary>
		/// Called to render this object
		/// </summary>
		/// <param name="graphPath"> A path of <see cref="SceneNode"/>s used to calculate the effective sum of transforms up to this node</param>
		/// <param name="renderState"> Contains information about the current <see cref="RenderState"/></param>
		/// <param name="renderAction"> Contains information about the current <see cref="RenderAction"/></param>
		protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction renderAction, Camera camera)
		{
			// nothing to do if we haven't loaded an velvabex file
			if ( m_uri == null )
			{
				return;
			}

			SceneNode node = null;
			m_proxyGeometries.TryGetValue( m_uri, out node );

			// check to see if the file has been closed off elsewhere- leaves the repository null
			if ( node != null && node.DomObject.Collection.Repository == null )
			{
				// clear the scene graph
				node.ClearSubGraph( );
				node = null;

				m_proxyGeometries.Clear( );
			}
			
			if ( node == null )
			{
				DomCollection collection = null;

				// The collection is reused if the repository already holds this Uri, avoiding a
				// second read.
				if ( m_repository[m_uri] == null )
				{
					collection = m_repository.ReadCollection( m_uri );

					if ( collection != null )
					{
						m_repository.Add( collection );
					}
				}
				else
				{
					collection = m_repository[m_uri];
				}

				if ( collection != null )
				{
					// make sure we don't create it again
					m_repository.Add( collection );

					SceneGraphBuilder builder = new SceneGraphBuilder( );
					node = builder.Build( collection.RootDomObject, m_parentNode );
				}

				// A failed read caches null, so the load is attempted again on the next render.
				m_proxyGeometries[m_uri] = node;
				m_node = node;
				BoundingBox = CalculateBoundingBox( );
			}
			else if ( m_parentNode.Children.Contains( node ) == false )
			{
				// add this new geometry to the scene graph
				m_parentNode.Children.Add( node );
				m_node = node;
				BoundingBox = CalculateBoundingBox( );
			}

			// render what is in the scene graph
			base.Render( graphPath, renderState, renderAction, camera );
		}


		#endregion

		#region properties

		/// <summary>
		/// handles the displaying of geometry from this file in the editor
		/// </summary>
		public Uri VelvabexUri
		{
			get
			{
				return m_uri;
			}
			set
			{
				// do nothing if nothing is changed
				if ( m_uri != null && m_uri.Equals( value ) )
				{
					return;
				}

				// remove the curent geometry
				SceneNode node = null;
				// The geometry is only detached from this parent; it stays in the cache for other
				// games.
				if ( m_uri != null ) m_proxyGeometries.TryGetValue( m_uri, out node );

				if ( node != null )
				{
					m_parentNode.Children.Remove( node );
					m_node = null;
				}

				m_uri = value;
			}
		}

		#endregion

		#region IBoundable
		/// <summary>
		/// Adds the DomObjects to the binding list of the Box
		/// </summary>
		/// <param name="constraint"> A list of IBoundables</param>
		public void BindBoundingBox(System.Collections.Generic.IList<DomObject> constraint)
		{
			m_boundable.BindBoundingBox( constraint );
		}

		/// <summary>
		/// Adds the DomObjects to the InputDataSet list of the Box
		/// </summary>
		/// <param name="constraint"> A list of IBoundables</param>
		public void BindInputDataSet(System.Collections.Generic.IList<DomObject> constraint)
		{
			m_boundable.BindInputDataSet( constraint );
		}

		/// <summary>
		/// Gets or sets the value of the local space BoundsingBox space of the line rendering object. 
		/// </summary>
		/// <value></value>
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
		/// Calculates and returns the Bounding Box of the Renderable Object.
		/// </summary>
		/// <returns></returns>
		public Box CalculateBoundingBox()
		{
			// An empty box stays empty until the proxy has loaded.
			Box result = new Box( );
			if ( m_node != null )
			{
				List<IBoundable> boundables = new List<IBoundable>( );
				FindBoundables( m_node.DomObject, boundables );

				foreach ( IBoundable boundable in boundables )
				{
					result.Extend( boundable.BoundingBox );
				}
			}
			result.Transform( As<IRenderableNode>().Transform );
			return result;
		}

		private void FindBoundables(DomObject obj, IList<IBoundable> boundables)
		{
			if(obj.CanCreateInterface<IBoundable>() == true)
			{
				// Stops at the first boundable in each branch, since its box is taken to cover its
				// own children.
				boundables.Add(obj.CreateInterface<IBoundable>());
				return;
			}
			IHierarchical hierarchical = obj.CreateInterface<IHierarchical>();
			if(hierarchical != null)
			{
				IEnumerable<DomObject> children = hierarchical.GetChildren();
				foreach(DomObject child in children)
				{
					FindBoundables(child, boundables);
				}				
			}
		}

		/// <summary>
		/// Removes the DomObject from the binding list of the Box
		/// </summary>
		/// <param name="constraint"></param>
		public void UnbindBoundingBox(System.Collections.Generic.IList<DomObject> constraint)
		{
			m_boundable.UnbindBoundingBox( constraint );
		}
		#endregion

		#region IVisible
		/// <summary>
		/// Gets or sets whether the entity is visible.
		/// </summary>
		public bool Visible
		{
			get
			{
				// Reports not visible until the proxy has loaded.
				return (m_node != null) ? m_node.IsVisibile : false;
			}
			set
			{
				if ( m_node != null ) m_node.IsVisibile = value;
			}
		}

		#endregion
	}
}
