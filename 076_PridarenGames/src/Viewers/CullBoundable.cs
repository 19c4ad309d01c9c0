using System;
using System.Collections.Generic;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Viewers
{
	/// <summary>
	/// Culls the shape if the bounding box is not overlapping the viewing frustum.</summary>
	public class CullBoundable : RenderObject
	{

        /// <summary>
        /// Determines if the IVisibal object can attach the cull observer. This occurs when the
        /// object attached to the render page supports the IVisible interface.</summary>
        /// <param name="obj">The object which is suppose to happen to have an IVisibal interface</param>
        /// <returns>True if the render object is visibal and is valid.</returns>
        protected override bool CanAttach(DomObject obj)
        {
            // The boundable is cached for Traverse; only objects that expose IBoundable get this
            // culler.
            m_boundable = As<IBoundable>();
            // This class will only be useful if boundable, ie a Geometry
            //  Since we want it to apply to all visible things, we attach it to
            //  all visible objects and will filter via IBoundable
            return (m_boundable != null);
        }

        /// <summary>
        /// This tells the render to set the traversestate. That is wherein the render
        /// should stop rendering and go on to the next visible object.</summary>
        /// <param name="graphPath">A stack that holds the graph</param>
        /// <param name="action">The render's current action</param>
        /// <param name="camera">Atf's camera similar to Maya's</param>
        /// <param name="list">The traverse list of non-rendered nodes</param>
        /// <returns>The traverse state for the render page</returns>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> list)
		{
			// Hidden objects are pruned before any bounds work.
			if (!m_boundable.Visible)
				return TraverseState.Prune;

			//Normal case behavior
			TraverseState ts=action.TraverseState;

			// Compute bounding box of object in view space.
			Box bb = new Box();
			// The view matrix is applied to this local box, not to the object's own bounds.
			bb.Extend(m_boundable.BoundingBox);
			bb.Transform(camera.ViewMatrix);

			// Only a Normal state is downgraded to Prune when the box lies outside the frustum;
			// any other state from the action passes through unchanged.
			if (ts == TraverseState.Normal && !camera.Frustum.Contains(bb))
				ts = TraverseState.Prune;

			return ts;
		}

        /// <summary>
        /// This is used to apply post traverse modifiers to the render's traverse state</summary>
        /// <param name="graphPath">The graph stack with the scene nodes</param>
        /// <param name="action">The rendering action</param>
        /// <param name="camera">The utilized camera</param>
        /// <param name="list">The object list of the object being traversed</param>
        /// <returns>The traverse state to continue with.</returns>
        public override TraverseState PostTraverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> list)
        {
            // Culling is decided entirely before the children, so traversal always carries on
            // afterwards.
            return TraverseState.Continue;
        }

        /// <summary>
        /// This is used to identify a list of the types that this Cull Boundable depends on.</summary>
        /// <returns>An empty array with no dependencies</returns>
        public override Type[] GetDependencies()
        {
            return new Type[] { };
        }

        private IBoundable m_boundable;
	}
}
