/*
 * Draws an EmbeddedObject's model by building a scene graph from its velvabex collection under the
 * object's scene node, lazily inside Render. Built nodes are shared through a static cache keyed
 * by uri. The VelvabexUri setter detaches the old node and clears m_node, so the next Render
 * attaches or builds the new one. Bounds are the union of IBoundable boxes inside the geometry,
 * transformed by this node's transform. The IBoundable members pass through to the game object's
 * own boundable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Graphics;

namespace SceneEditor
{

	/// <summary>
	/// Represents an embeddedObject rendering object,
	/// rendering its proxy velvabex model.
	/// </summary>
	/// <seealso cref="IRenderAction.Render"/>
	internal class RenderEmbeddedObject : RenderObject, IBoundable, IVisible
	{
		/// <summary>
		/// Source of the velvabex path, read once in Init.
		/// </summary>
		EmbeddedObject m_embeddedObject;
		/// <summary>
		/// Scene node the geometry is built under and attached to.
		/// </summary>
		SceneNode m_parentNode;
		/// <summary>
		/// Shared by every instance: each velvabex uri is built into a scene graph once and then
		/// reused.
		/// </summary>
		private static Dictionary<Uri, SceneNode> m_proxyGeometries = new Dictionary<Uri, SceneNode>();
		private SceneNode m_node;
		private Uri m_uri;
		private DomRepository m_repository;
		/// <summary>
		/// The game object's boundable; every IBoundable member and BoundingBox delegates to it.
		/// </summary>
		private IBoundable m_boundable = null;

		protected override bool CanAttach(DomObject domObject)
		{
			// Obtained here because Init reads ModelVelvabex, so CanAttach must run before Init.
			m_embeddedObject = domObject.CreateInterface<EmbeddedObject>();
			m_boundable = this.As<IGameObject>() as IBoundable;
			return base.CanAttach(domObject);
		}

		public override bool Init(SceneNode node)
		{
			m_parentNode = node;
			m_repository = node.DomObject.Collection.Repository;
			m_uri = new Uri(m_embeddedObject.ModelVelvabex);

			return base.Init(node);
		}

		protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction renderAction, Camera camera)
		{
			if (m_uri == null)
			{
				return;
			}
			SceneNode geomNode = null;
			m_proxyGeometries.TryGetValue(m_uri, out geomNode);
			// A cached node whose collection has lost its repository is stale: its subgraph is
			// cleared and the whole cache is emptied, so every uri rebuilds.
			if (geomNode != null && geomNode.DomObject.Collection.Repository == null)
			{
				geomNode.ClearSubGraph();
				geomNode = null;
				m_proxyGeometries.Clear();
			}
			if (geomNode == null)
			{
				DomCollection geomCollection = null;
				// The velvabex collection is read and added to the repository only the first time;
				// later lookups reuse it.
				if (m_repository[m_uri] == null)
				{
					geomCollection = m_repository.ReadCollection(m_uri);
					if (geomCollection != null)
					{
						m_repository.Add(geomCollection);
					}
				}
				else
				{
					geomCollection = m_repository[m_uri];
				}

				if (geomCollection != null)
				{

					SceneGraphBuilder builder = new SceneGraphBuilder();
					// The builder is given m_parentNode, so the new geometry is built under this
					// object's node.
					geomNode = builder.Build(geomCollection.RootDomObject, m_parentNode);
				}

				// A null is cached when the collection could not be read; the next Render finds
				// null again and retries the read.
				m_proxyGeometries[m_uri] = geomNode;
				m_node = geomNode;
				BoundingBox = CalculateBoundingBox();
			}
			else if (!m_parentNode.Children.Contains(geomNode))
			{
				m_parentNode.Children.Add(geomNode);
				m_node = geomNode;
				BoundingBox = CalculateBoundingBox();
			}

			base.Render(graphPath, renderState, renderAction, camera);
		}

		public Uri VelvabexUri
		{
			get
			{
				return m_uri;
			}
			set
			{
				// Reassigning the same uri does nothing; otherwise the old node leaves this parent
				// but stays cached for other objects.
				if (m_uri != null && m_uri.Equals(value))
				{
					return;
				}
				if (m_uri != null)
				{
					SceneNode oldGeomNode = null;
					m_proxyGeometries.TryGetValue(m_uri, out oldGeomNode);
					if (oldGeomNode != null)
					{
						m_parentNode.Children.Remove(oldGeomNode);
					}
				}
				m_node = null;
				m_uri = value;
			}
		}

		public void BindBoundingBox(IList<DomObject> constraint)
		{
			m_boundable.BindBoundingBox(constraint);
		}

		public void BindInputDataSet(IList<DomObject> constraint)
		{
			m_boundable.BindInputDataSet(constraint);
		}

		public Pridaren.VectorMath.Box BoundingBox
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

		public Pridaren.VectorMath.Box CalculateBoundingBox()
		{
			// With no geometry, the empty box is still transformed and returned.
			Pridaren.VectorMath.Box bounds = new Pridaren.VectorMath.Box();
			if (m_node != null)
			{
				List<IBoundable> boundables = new List<IBoundable>();
				FindBoundables(m_node.DomObject, boundables);
				foreach (IBoundable boundable in boundables)
				{
					bounds.Extend(boundable.BoundingBox);
				}
			}

			bounds.Transform(this.As<IRenderableNode>().Transform);
			return bounds;
		}

		/// <summary>
		/// Recursion stops at the first object that is IBoundable; otherwise it descends through
		/// IHierarchical children.
		/// </summary>
		private void FindBoundables(DomObject obj, IList<IBoundable> boundables)
		{
			if (obj.CanCreateInterface<IBoundable>())
			{
				boundables.Add(obj.CreateInterface<IBoundable>());
			}
			else
			{
				IHierarchical parent = obj.CreateInterface<IHierarchical>();
				if (parent != null)
				{
					IEnumerable<DomObject> children = parent.GetChildren();
					foreach (DomObject child in children)
					{
						FindBoundables(child, boundables);
					}
				}
			}
		}

		public void UnbindBoundingBox(IList<DomObject> constraint)
		{
			m_boundable.UnbindBoundingBox(constraint);
		}

		public bool Visible
		{
			get
			{
				// Reads false while no geometry is attached, and the setter is ignored then.
				return m_node != null && m_node.IsVisibile;
			}
			set
			{
				if (m_node != null)
				{
					m_node.IsVisibile = value;
				}
			}
		}
	}
}
