using System;
using System.Collections.Generic;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// A node of the scene graph: the Dom object it shows, the render objects that draw it and
    /// its child nodes. A node may stand under more than one parent (an object referenced twice).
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
        public IList<RenderObject> RenderObjects { get { return m_renderObjects; } }

        /// <summary>Whether the traversal visits the node (and its subgraph).</summary>
        public bool IsVisibile { get; set; }

        /// <summary>The render object of type T on this node, else the Dom object's interface T.</summary>
        public T CreateInterface<T>() where T : class
        {
            foreach (RenderObject renderObject in m_renderObjects)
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

        public void AddRenderObject(RenderObject renderObject)
        {
            m_renderObjects.Add(renderObject);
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

        /// <summary>Releases the render objects of the subgraph below this node and removes its children.</summary>
        public void ClearSubGraph()
        {
            foreach (SceneNode child in m_children)
            {
                child.ClearSubGraph();
                foreach (RenderObject renderObject in child.m_renderObjects)
                    renderObject.Release();
            }
            m_children.Clear();
        }

        public override string ToString()
        {
            return DomObject != null ? DomObject.ToString() : GetType().Name;
        }

        private readonly List<SceneNode> m_children = new List<SceneNode>();
        private readonly List<RenderObject> m_renderObjects = new List<RenderObject>();
    }

    /// <summary>
    /// The root of a scene graph. StateStack holds the render states that the views push for a
    /// pass (the top one is the state traversal starts with); ConstraintManager ticks the
    /// constraints of the objects shown.
    /// </summary>
    public class Scene : SceneNode
    {
        public Scene()
            : base(null)
        {
            ConstraintManager = new DomConstraintManager();
        }

        public Stack<Pridaren.Graphics.RenderState> StateStack { get { return m_stateStack; } }
        public DomConstraintManager ConstraintManager { get; set; }

        /// <summary>Releases the whole graph and forgets the pushed states.</summary>
        public void Clear()
        {
            ClearSubGraph();
            m_stateStack.Clear();
        }

        private readonly Stack<Pridaren.Graphics.RenderState> m_stateStack = new Stack<Pridaren.Graphics.RenderState>();
    }
}
