using System;
using System.Collections.Generic;
using System.IO;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using static Pridaren.Graphics.OpenGL.Util3D;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>   A complicated display proxy. </summary>
    internal class DisplayProxyGeometry : DisplayProxyShape
    {
        // The render node of the geomerty that we will be rendering in the viewport.
        static Dictionary<Uri, SceneNode> m_proxyGeometries = new Dictionary<Uri, SceneNode>();

        // The uri of the geomerty .pcd file.
        Uri m_uri;

        // The root object of the .pcd file that we will use to calculate the bounding box.
        DomObject m_proxyRootObject;

        /// <summary>
        /// Load the shape from the Dom.
        /// </summary>
        /// <param name="domObject">The DOM object.</param>
        protected override bool LoadFrom(DomObject domObject)
        {
            // look up geometry
            string geos = domObject.Type.FindAnnotation("pridaren.games.editors.display", "geometry");
            // The annotation must be present and is taken as relative to the scene editor
            // resources folder.
            string fullPath = Path.Combine(SceneEditor.PathUtilities.GetSceneEditorResources(), geos);
            // Only an absolute URI lets the load succeed.
            if (!Uri.TryCreate(fullPath, UriKind.Absolute, out m_uri))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initialises the render data for this object.
        /// </summary>
        protected override bool InitRenderInternal(SceneNode node)
        {
            // Find the repository - could be null!
            DomRepository repository = node.DomObject.Collection.Repository;

            // Store off the geomerty node so we only need to load it once.
            SceneNode geometryNode = null;

            // Check for geometry made for this type
            m_proxyGeometries.TryGetValue(m_uri, out geometryNode);

            // If the repository has been disposed, we have to reload it.
            if (geometryNode != null)
            {
                // A cached node whose collection has lost its repository is stale. Its subgraph is
                // cleared and the whole cache is emptied, so every URI reloads.
                if (geometryNode.DomObject.Collection.Repository == null)
                {
                    // Clear the nodes subgraph
                    geometryNode.ClearSubGraph();
                    geometryNode = null;
                    m_proxyGeometries.Clear();
                }
            }

            // If we havent loaded the geometry before, we want to create this render node, add it to the dictionary.
            // If we have loaded this geometry before, we want to attach the root node of the .pcd to the render node.
            if (geometryNode == null)
            {
                // Read the collection and, if existing, add to the repository
                DomCollection collection = repository.ReadCollection(m_uri);
                // Only a readable collection is added to the repository and built into a subgraph
                // under node.
                if (collection != null)
                {
                    // attach the root node. 
                    repository.Add(collection);
                    SceneGraphBuilder builder = new SceneGraphBuilder();
                    geometryNode = builder.Build(collection.RootDomObject, node);
                }

                if (geometryNode == null)
                {
                    return false;
                }

                // Save it to the dictionary.
                m_proxyGeometries[m_uri] = geometryNode;
            }
            else
            {
                // add the root node as a child of this node
                node.Children.Add(geometryNode);
            }

            // The bounding box is computed from this root object.
            m_proxyRootObject = geometryNode.DomObject;

            return true;
        }

        /// <summary>
        /// Renders the display proxy.
        /// </summary>
        protected override void RenderInternal(IRenderAction action, RenderState state, RenderStyle renderStyle)
        {

        }

        /// <summary>
        /// Calculate the bounding box.
        /// </summary>
        public override Box CalculateBoundingBox()
        {
            // The result is the union of every IBoundable box found. With none, it is a default
            // Box.
            List<IBoundable> boundables = new List<IBoundable>();
            if (m_proxyRootObject != null)
            {
                FindBoundables(m_proxyRootObject, boundables);
            }

            Box result = new Box();
            foreach (IBoundable boundable in boundables)
            {
                result.Extend(boundable.BoundingBox);
            }
            return result;
        }

        /// <summary>
        /// Find all child nodes of obj that are of type IBoundable.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="boundables">The boundables.</param>
        private void FindBoundables(DomObject obj, IList<IBoundable> boundables)
        {
            // Recursion stops at the first IBoundable, so its descendants count only through its
            // own box.
            if (obj.CanCreateInterface<IBoundable>())
            {
                boundables.Add(obj.CreateInterface<IBoundable>());
            }
            else
            {
                // try to recurse down
                IHierarchical hierarchical = obj.CreateInterface<IHierarchical>();
                // An object that is neither boundable nor hierarchical adds nothing.
                if (hierarchical != null)
                {
                    IEnumerable<DomObject> children = hierarchical.GetChildren();
                    foreach (DomObject child in children)
                    {
                        FindBoundables(child, boundables);
                    }
                }
            }
        }
    }
}
