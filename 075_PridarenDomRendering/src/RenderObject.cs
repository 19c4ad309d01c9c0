using System;
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// Base of the classes that draw a Dom object in the scene graph. The graph builder makes
    /// the render objects of each object it builds a node for and calls Init; a traversal calls
    /// Traverse (which queues TraverseNodes) before the node's children and PostTraverse after
    /// them; the queued nodes are drawn through Dispatch, which calls Render.
    /// </summary>
    public abstract class RenderObject : DomObjectInterface, IRenderObject
    {
        /// <summary>Whether the scene graph builder makes this render object (manipulators are made by the view).</summary>
        public virtual bool CreateByGraphBuilder
        {
            get { return true; }
        }

        public virtual bool Init(SceneNode node)
        {
            return true;
        }

        public virtual void Release()
        {
        }

        /// <summary>Queues this object with the action's state; returns the action's traverse state.</summary>
        public virtual TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            TraverseNode node = action.GetUnusedNode();
            node.Init(this, action.TopMatrix, graphPath, action.RenderState);
            Box box = GetBoundingBoxObjectSpace();
            if (box != null && !box.IsEmpty)
                node.WorldSpaceBoundingBox = new Box(box).Transform(action.TopMatrix);
            traverseList.Add(node);
            return action.TraverseState;
        }

        /// <summary>The bounds of what Render draws, in the object's own space; null when not known.</summary>
        protected virtual Box GetBoundingBoxObjectSpace()
        {
            return null;
        }

        public virtual TraverseState PostTraverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            return TraverseState.Continue;
        }

        /// <summary>The render object types that must be traversed before this one on a node.</summary>
        public virtual Type[] GetDependencies()
        {
            return Type.EmptyTypes;
        }

        /// <summary>This object, or else the Dom object's own IIntersectable interface (registered beside the renderer).</summary>
        public virtual IIntersectable GetIntersectable()
        {
            return this as IIntersectable ?? InternalObject.CreateInterface<IIntersectable>();
        }

        /// <summary>Draws this object (under picking, IRenderPick objects draw with pick names instead).</summary>
        public void Dispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            IRenderPick pick = this as IRenderPick;
            if (action is IPickAction && pick != null)
                pick.PickDispatch(graphPath, state, action, camera);
            else
                Render(graphPath, state, action, camera);
        }

        protected virtual void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
        }
    }
}
