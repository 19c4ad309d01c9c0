/*
 * Walks the visible scene nodes depth-first and lets each render object queue TraverseNodes into
 * m_traverseList, while the matrix stack and RenderState follow the current transform and composed
 * state. Dispatch then loads the camera matrices into OpenGL, resets the guardian, buckets the
 * queued nodes with a RenderGatherer and draws them through Draw. Draw pushes each node's captured
 * transform and commits its state before the render object's own Dispatch, so TopMatrix and
 * RenderObject match the node being drawn.
 */
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// Draws a scene: a traversal queues the TraverseNodes of the visible nodes (on each node the
    /// render objects that implement IBeforeLocalTransform first, then those that set the local
    /// transform (ISetsLocalTransform), then the rest), then the queue is drawn, opaque
    /// nodes before those with Alpha, each with its state committed to the guardian.
    /// </summary>
    public class RenderAction : IRenderAction
    {
        public RenderAction(RenderStateGuardian guardian)
        {
            m_guardian = guardian;
            // Seeding the stack means TopMatrix and PushMatrix can Peek before any traversal has
            // run.
            m_matrices.Push(new Matrix4F());
        }

        public IRenderObject RenderObject { get; protected set; }
        public Matrix4F TopMatrix { get { return m_matrices.Peek(); } }

        /// <summary>
        /// A Stack enumerates from the top, so index 0 is TopMatrix and higher indices go toward
        /// the first matrix pushed.
        /// </summary>
        public Matrix4F GetMatrixAt(int index) { return System.Linq.Enumerable.ElementAt(m_matrices, index); }
        public RenderState RenderState { get; protected set; }
        public TraverseState TraverseState { get { return TraverseState.Continue; } }
        public RenderStateGuardian RenderStateGuardian { get { return m_guardian; } }
        public int ViewportWidth { get; set; }
        public int ViewportHeight { get; set; }

        public TraverseNode GetUnusedNode()
        {
            return new TraverseNode();
        }

        public void PushMatrix(Matrix4F matrix, bool multiply)
        {
            // With multiply, the new top is matrix times the current top; without it, a copy of
            // matrix replaces the accumulated transform outright.
            m_matrices.Push(multiply ? Matrix4F.Multiply(matrix, m_matrices.Peek()) : new Matrix4F(matrix));
        }

        public void PopMatrix()
        {
            m_matrices.Pop();
        }

        public void Set(IRenderAction other)
        {
            ViewportWidth = other.ViewportWidth;
            ViewportHeight = other.ViewportHeight;
        }

        public ICollection<TraverseNode> BuildTraverseList(Camera camera, Scene scene)
        {
            Traverse(scene, camera);
            // The copy stays unchanged when the next traversal clears m_traverseList.
            return new List<TraverseNode>(m_traverseList);
        }

        /// <summary>The nodes queued by the last traversal.</summary>
        public IList<TraverseNode> TraverseList { get { return m_traverseList; } }

        public virtual void Dispatch(Scene scene, Camera camera)
        {
            Traverse(scene, camera);
            Gl.glViewport(0, 0, ViewportWidth, ViewportHeight);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Util3D.glLoadMatrixf(camera.ProjectionMatrix);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Util3D.glLoadMatrixf(camera.ViewMatrix);
            m_guardian.Reset();
            RenderGatherer gatherer = new RenderGatherer();
            foreach (TraverseNode node in m_traverseList)
                gatherer.Add(node);
            foreach (TraverseNode node in gatherer.GetBuckets(RenderMode.None, RenderMode.Alpha))
                Draw(node, camera);
            foreach (TraverseNode node in gatherer.GetBuckets(RenderMode.Alpha))
                Draw(node, camera);
        }

        /// <summary>Traverses the scene from its top pushed state (or a default one), filling TraverseList.</summary>
        public void Traverse(Scene scene, Camera camera)
        {
            m_traverseList.Clear();
            // A pass starts from the top of the scene's StateStack, or a default RenderState if
            // nothing is pushed.
            RenderState = scene.StateStack.Count > 0 ? scene.StateStack.Peek() : new RenderState();
            // Resetting the stack drops any matrices left over from a previous pass.
            m_matrices.Clear();
            m_matrices.Push(new Matrix4F());
            Stack<SceneNode> path = new Stack<SceneNode>();
            // The scene is on the path, but only its children are traversed, so its own render
            // objects are never queued.
            path.Push(scene);
            foreach (SceneNode child in scene.Children)
                TraverseNode(child, path, camera, m_traverseList);
        }

        public void TraverseSubGraph(Camera camera, ICollection<TraverseNode> traverseList, SceneNode node, Matrix4F parentTransform)
        {
            IRenderObject current = RenderObject;
            // The transform is pushed as given, not multiplied, so the subgraph sits under
            // parentTransform whatever is on top now; the fresh path starts empty, so queued nodes
            // hold no ancestors.
            PushMatrix(parentTransform, false);
            TraverseNode(node, new Stack<SceneNode>(), camera, traverseList);
            PopMatrix();
            // TraverseNode overwrites RenderObject, so the caller's value is put back.
            RenderObject = current;
        }

        protected void Draw(TraverseNode node, Camera camera)
        {
            RenderObject = node.RenderObject;
            // The transform captured at traversal is pushed as is, so during Render TopMatrix is
            // that node's world transform.
            m_matrices.Push(node.Transform);
            m_guardian.Commit(node.RenderState);
            node.RenderObject.Dispatch(node.GraphPath, node.RenderState, this, camera);
            m_matrices.Pop();
        }

        private void TraverseNode(SceneNode node, Stack<SceneNode> path, Camera camera, ICollection<TraverseNode> traverseList)
        {
            if (!node.IsVisibile)
                return;
            path.Push(node);
            // The recorded depth lets the loop at the end pop every matrix the node's render
            // objects pushed.
            int depth = m_matrices.Count;
            RenderState parentState = RenderState;
            if (node.StateStack.Count > 0)
            {
                // The parent state is copied and the node's layers are composed bottom-up, so the
                // last pushed layer wins; with layers A then B the result is parent, then A, then
                // B.
                RenderState state = new RenderState(parentState);
                foreach (RenderState layer in node.StateStack.BottomUp)
                    state.ComposeFrom(layer);
                RenderState = state;
            }
            // Three passes keep the node's order within each group; an object that implements both
            // interfaces lands in the first group.
            List<IRenderObject> order = new List<IRenderObject>();
            foreach (IRenderObject renderObject in node.RenderObjects)
                if (renderObject is IBeforeLocalTransform)
                    order.Add(renderObject);
            foreach (IRenderObject renderObject in node.RenderObjects)
                if (!(renderObject is IBeforeLocalTransform) && renderObject is ISetsLocalTransform)
                    order.Add(renderObject);
            foreach (IRenderObject renderObject in node.RenderObjects)
                if (!(renderObject is IBeforeLocalTransform) && !(renderObject is ISetsLocalTransform))
                    order.Add(renderObject);
            bool descend = true;
            foreach (IRenderObject renderObject in order)
            {
                RenderObject = renderObject;
                // Any object that stops the traversal keeps the children unvisited, but the
                // remaining objects on the node are still traversed.
                if (renderObject.Traverse(path, this, camera, traverseList) != TraverseState.Continue)
                    descend = false;
            }
            if (descend)
                foreach (SceneNode child in node.Children)
                    TraverseNode(child, path, camera, traverseList);
            // PostTraverse runs in reverse order, so the object traversed last is the first to
            // finish, nesting like the matrix pushes.
            for (int i = order.Count - 1; i >= 0; i--)
            {
                RenderObject = order[i];
                order[i].PostTraverse(path, this, camera, traverseList);
            }
            while (m_matrices.Count > depth)
                m_matrices.Pop();
            // Restoring the parent's state keeps this node's layers off its siblings.
            RenderState = parentState;
            path.Pop();
        }

        private readonly RenderStateGuardian m_guardian;
        private readonly Stack<Matrix4F> m_matrices = new Stack<Matrix4F>();
        private readonly List<TraverseNode> m_traverseList = new List<TraverseNode>();
    }
}
