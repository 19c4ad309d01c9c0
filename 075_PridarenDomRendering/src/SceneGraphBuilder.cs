using System;
using System.Collections.Generic;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// Builds scene nodes for Dom objects: a node gets the object's render objects (those the
    /// builder makes, optionally only those of a given type), initialised, in dependency order,
    /// and the object's IBuildSceneNode interfaces are told of it (constraints among them are
    /// bound and added to the constraint manager).
    /// </summary>
    public class SceneGraphBuilder
    {
        public SceneGraphBuilder()
        {
        }

        /// <summary>A builder that makes only render objects that are of the given type.</summary>
        public SceneGraphBuilder(Type renderObjectFilter)
        {
            m_filter = renderObjectFilter;
        }

        /// <summary>
        /// Builds the node for the object under parent; an object with no render object gets no
        /// node of its own, and parent is returned.
        /// </summary>
        public SceneNode BuildNode(DomObject domObject, SceneNode parent)
        {
            // Constraints that the builder makes are bound and joined to the repository's
            // constraint manager (the one the scene ticks), node or not.
            foreach (DomConstraint constraint in domObject.CreateInterfaces<DomConstraint>())
            {
                IBuildSceneNode built = constraint as IBuildSceneNode;
                if (built == null || !built.CreateByGraphBuilder || constraint.ConstraintManager == null)
                    continue;
                constraint.Bind();
                constraint.ConstraintManager.AddConstraint(constraint);
            }
            SceneNode node = new SceneNode(domObject);
            foreach (IRenderObject renderObject in Sort(domObject.CreateInterfaces<IRenderObject>()))
            {
                if (!renderObject.CreateByGraphBuilder || (m_filter != null && !m_filter.IsInstanceOfType(renderObject)))
                    continue;
                node.AddRenderObject(renderObject);
            }
            if (node.RenderObjects.Count == 0)
                return parent;
            foreach (IRenderObject renderObject in new List<IRenderObject>(node.RenderObjects))
                if (!renderObject.Init(node))
                    node.RenderObjects.Remove(renderObject);
            foreach (IBuildSceneNode builder in domObject.CreateInterfaces<IBuildSceneNode>())
                if (builder.CreateByGraphBuilder)
                    builder.OnBuildNode(node);
            if (parent != null)
                parent.Children.Add(node);
            return node;
        }

        /// <summary>
        /// Builds the subgraph of the object and its children under parent; returns the object's
        /// node (the subgraph's root has a node of its own, render objects or not: the callers keep
        /// it, e.g. a model shared by the objects that show it).</summary>
        public SceneNode Build(DomObject domObject, SceneNode parent)
        {
            bool cancel = false;
            return Build(domObject, parent, ref cancel);
        }

        public SceneNode Build(DomObject domObject, SceneNode parent, ref bool cancel)
        {
            if (cancel)
                return null;
            SceneNode node = BuildNode(domObject, parent);
            if (node == parent)
            {
                node = new SceneNode(domObject);
                if (parent != null)
                    parent.Children.Add(node);
            }
            foreach (DomObject child in domObject.Children)
                BuildSubgraph(child, node, ref cancel);
            return node;
        }

        private void BuildSubgraph(DomObject domObject, SceneNode parent, ref bool cancel)
        {
            if (cancel)
                return;
            SceneNode node = BuildNode(domObject, parent);
            foreach (DomObject child in domObject.Children)
                BuildSubgraph(child, node, ref cancel);
        }

        /// <summary>Orders render objects so that each comes after the types it depends on.</summary>
        private static List<IRenderObject> Sort(IEnumerable<IRenderObject> renderObjects)
        {
            List<IRenderObject> pending = new List<IRenderObject>(renderObjects);
            List<IRenderObject> sorted = new List<IRenderObject>();
            while (pending.Count > 0)
            {
                int before = pending.Count;
                for (int i = 0; i < pending.Count; i++)
                {
                    bool ready = true;
                    foreach (Type dependency in pending[i].GetDependencies())
                        foreach (IRenderObject other in pending)
                            if (other != pending[i] && dependency.IsInstanceOfType(other))
                                ready = false;
                    if (!ready)
                        continue;
                    sorted.Add(pending[i]);
                    pending.RemoveAt(i--);
                }
                if (pending.Count == before)
                {
                    sorted.AddRange(pending);
                    break;
                }
            }
            return sorted;
        }

        private readonly Type m_filter;
    }
}
