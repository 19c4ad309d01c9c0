using System;
using System.Collections.Generic;
using Pridaren.Collections;
using Pridaren.Graphics;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// A node of the scene graph: the Dom object it shows, the render objects that draw it, its
    /// child nodes and a stack of render states laid over the node and its subgraph (for
    /// example a selection highlight). A node may stand under more than one parent.
    /// </summary>
    public class SceneNode
    {
        public SceneNode(DomObject domObject)
        {
            DomObject = domObject;
            IsVisibile = true;
        }

        public DomObject DomObject { get; private set; }
        public IList<SceneNode> Children { get { return m_children; } }
        public IList<IRenderObject> RenderObjects { get { return m_renderObjects; } }
        public RenderStateStack StateStack { get { return m_stateStack; } }

        /// <summary>Whether the traversal visits the node (and its subgraph).</summary>
        public bool IsVisibile { get; set; }

        /// <summary>The render object of type T on this node, else the Dom object's interface T.</summary>
        public T CreateInterface<T>() where T : class
        {
            foreach (IRenderObject renderObject in m_renderObjects)
            {
                T result = renderObject as T;
                if (result != null)
                    return result;
            }
            return DomObject != null ? DomObject.CreateInterface<T>() : null;
        }

        public bool CanCreateInterface<T>() where T : class
        {
            return CreateInterface<T>() != null;
        }

        public void AddRenderObject(IRenderObject renderObject)
        {
            m_renderObjects.Add(renderObject);
        }

        /// <summary>Adds the Dom object's render object T, first initialised on this node if asked; null when the object has none (or it fails to initialise).</summary>
        public T AddRenderObject<T>(bool init) where T : class, IRenderObject
        {
            T renderObject = DomObject != null ? DomObject.CreateInterface<T>() : null;
            if (renderObject == null || (init && !renderObject.Init(this)))
                return null;
            m_renderObjects.Add(renderObject);
            return renderObject;
        }

        /// <summary>Removes the render objects that are of the given type, releasing them if asked.</summary>
        public void RemoveRenderObject(Type type, bool release)
        {
            for (int i = m_renderObjects.Count - 1; i >= 0; i--)
            {
                if (!type.IsInstanceOfType(m_renderObjects[i]))
                    continue;
                if (release)
                    m_renderObjects[i].Release();
                m_renderObjects.RemoveAt(i);
            }
        }

        /// <summary>The first node in this subgraph (this node included) that shows the object, or null.</summary>
        public SceneNode FindNode(DomObject domObject)
        {
            if (DomObject == domObject)
                return this;
            foreach (SceneNode child in m_children)
            {
                SceneNode found = child.FindNode(domObject);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The node of the path's last object, found by following the path down from this node
        /// (objects on the path without a node of their own are passed over).
        /// </summary>
        public SceneNode FindNode(Path<DomObject> path)
        {
            SceneNode node = this;
            foreach (DomObject domObject in path)
            {
                foreach (SceneNode child in node.m_children)
                {
                    if (child.DomObject == domObject)
                    {
                        node = child;
                        break;
                    }
                }
            }
            return node != this && node.DomObject == path.Last ? node : FindNode(path.Last);
        }

        /// <summary>Releases and drops this node's render objects, states and children.</summary>
        public void Clear()
        {
            foreach (IRenderObject renderObject in m_renderObjects)
                renderObject.Release();
            m_renderObjects.Clear();
            m_stateStack.Clear();
            m_children.Clear();
        }

        /// <summary>Clears every node below this one and removes this node's children.</summary>
        public void ClearSubGraph()
        {
            foreach (SceneNode child in m_children)
            {
                child.ClearSubGraph();
                child.Clear();
            }
            m_children.Clear();
        }

        public override string ToString()
        {
            return DomObject != null ? DomObject.ToString() : GetType().Name;
        }

        private readonly List<SceneNode> m_children = new List<SceneNode>();
        private readonly List<IRenderObject> m_renderObjects = new List<IRenderObject>();
        private readonly RenderStateStack m_stateStack = new RenderStateStack();
    }

    /// <summary>
    /// The root of a scene graph. The top of its StateStack is the render state a pass starts
    /// with (the views push theirs); ConstraintManager ticks the constraints of the objects shown.
    /// </summary>
    public class Scene : SceneNode
    {
        public Scene()
            : base(null)
        {
            ConstraintManager = new DomConstraintManager();
        }

        public DomConstraintManager ConstraintManager { get; set; }
    }
}
