using System.Collections.Generic;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    /// Manages instances of a game item, computed from a Linear object and a reference.
    /// </summary>
    public class RenderLinearInstances : RenderObject, ISetsLocalTransform
    {
        /// <summary>
        /// Determines if this node-builder can be applied to a given object.
        /// </summary>
        /// <param name="obj">The DomObject to which the node-builder would like to attach</param>
        /// <returns>True iff this can be attached to the given object</returns>
        protected override bool CanAttach(DomObject obj)
        {            
            // Caches the instancer as a side effect, so Traverse and Render rely on CanAttach
            // having returned true.
            m_instancer = As<IInstancer>(); 
            return (m_instancer != null);
        }
        
        /// <summary>
        /// Do traversal of DomNode reference for all instanced objects, but do not compose them
        /// into the Scene graph path
        /// </summary>
        /// <param name="graphPath"></param>
        /// <param name="renderAction"></param>
        /// <param name="camera"></param>
        /// <param name="traverseList"></param>
        /// <returns></returns>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            base.Traverse(graphPath, renderAction, camera, traverseList);

            // The instance traversal list is rebuilt on every traversal, so it never holds stale
            // nodes.
            Clear();

            // not in manipulation - update transforms and traversal
            if (!DesignControl.IsManipulating)
            {
                // our transforms are already in world space, and hence we don't want to double transform them
                RenderTransform.EnableVFCull = false;
                renderAction.PushMatrix(new Matrix4F(), false);                
                foreach (InstanceInfo instanceInfo in m_instancer.GetAllInstances())
                {
                    // get scene node for reference being instanced and do traversal on it
                    SceneNode child = GetInstance(instanceInfo.Reference, graphPath);                    
                    if (child != null)
                    {
                        // Traverses the referenced child with identity so its traverse nodes hold
                        // only the child's own subgraph transforms.
                        renderAction.TraverseSubGraph(camera, m_instanceTravList, child, new Matrix4F());
                        
                        // only consider the first element of the traversal because we only have one reference
                        break;
                    }
                }
                renderAction.PopMatrix();
                RenderTransform.EnableVFCull = true;
            }
            
            // Invalidate descendents, so people can't pick them
            foreach (SceneNode node in graphPath.Peek().Children)
            {
                // Children are hidden for the duration of the descent and turned back on in
                // PostTraverse, which keeps them out of picking.
                node.IsVisibile = false;
            }

            return TraverseState.Descend;
        }

        public override TraverseState PostTraverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            // Validate descendents again, so they become visible and pickable again
            foreach (SceneNode node in graphPath.Peek().Children)
            {
                node.IsVisibile = true;
            }

            return base.PostTraverse(graphPath, renderAction, camera, traverseList);
        }

        public override void Release()
        {
            Clear();
            base.Release();
        }

        protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction renderAction, Camera camera)
        {                        
            // don't render the geometry while we transform around it
            if (DesignControl.IsManipulating)
                return;
                        
            // for each instance add to the traverse list the corresponding DomNode render object
            // which came up from the passed in DomNode GraphPath.Peek()            
            foreach (InstanceInfo instanceInfo in m_instancer.GetAllInstances())
            {
                // instance transform is now in world space (including translation) because we don't allow scaling
                renderAction.PushMatrix(instanceInfo.Transform, true);
                foreach (TraverseNode traverseNode in m_instanceTravList)
                {
                    // Each replayed node is drawn at the instance transform composed with its own
                    // subgraph transform.
                    renderAction.PushMatrix(traverseNode.Transform, true); 
                    RenderState copyState = new RenderState(traverseNode.RenderState);
                    // The node's own state is layered with the incoming state, so display modes
                    // and wireframe colors apply.
                    copyState.ComposeFrom(renderState);

                    // pass the state down or none of our configurations will be
                    // applied (display modes, wireframe colors, etc.)
                    traverseNode.RenderObject.Dispatch(graphPath, copyState, renderAction, camera);

                    renderAction.PopMatrix();
                }
                renderAction.PopMatrix();
            }
        }

        public void PickDispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
        }

        private SceneNode GetInstance(IDomObjectReference reference, Stack<SceneNode> graphPath)
        {
            SceneNode node = null;
            if (reference != null && reference.InternalReference != null)
            { 
                DomObject local = null;
                // Assets are resolved to their source object, since that is what appears as a
                // child scene node.
                IAsset asset = reference.InternalReference.CreateInterface<IAsset>();
                
                // using the source of the dom reference or not, according to whether
                // it is an IAsset or not
                if (asset != null)
                {
                    local = asset.Source; 
                } 
                else
                {
                    local = reference.InternalReference;
                }
                
                SceneNode nodeP = graphPath.Peek();
                // Only direct children of the current node are searched; a reference to anything
                // else gives no instance.
                foreach (SceneNode child in nodeP.Children)
                {
                    if (child.DomObject == local)
                    {
                        node = child;
                        break;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Clear traverselist and reset flag is composition complete.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnChildInserted(ChildEventArgs e)
        {
            // Any child change invalidates the cached traversal.
            Clear();
        }

        protected override void OnChildRemoved(ChildEventArgs e)
        {
            Clear();
        }

        private void Clear()
        {
            m_instanceTravList.Clear();
        }

        private IInstancer m_instancer;
        private List<TraverseNode> m_instanceTravList = new List<TraverseNode>();
    }
}
