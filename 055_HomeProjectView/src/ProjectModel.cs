using System;
using System.Collections;
using Aga.Controls.Tree;

namespace Home.Project.View
{
    /// <summary>
    /// A project's nodes as a tree model: the root's children first; the view reports each node it
    /// inserts or removes so that a tree control showing the model follows.
    /// </summary>
    public class ProjectModel : ITreeModel
    {
        private readonly Project m_project;

        public ProjectModel(Project project)
        {
            m_project = project;
        }

        public event EventHandler<TreeModelEventArgs> NodesInserted;
        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public IEnumerable GetChildren(TreePath treePath)
        {
            Node parent = treePath.IsEmpty() ? m_project.Root : (Node)treePath.LastNode;
            return parent.Nodes;
        }

        public bool IsLeaf(TreePath treePath)
        {
            return ((Node)treePath.LastNode).Nodes.Count == 0;
        }

        public void OnNodeInserted(Node parent, int index, Node node)
        {
            Raise(NodesInserted, parent, index, node);
        }

        public void OnNodeRemoved(Node parent, int index, Node node)
        {
            Raise(NodesRemoved, parent, index, node);
        }

        private void Raise(EventHandler<TreeModelEventArgs> handler, Node parent, int index, Node node)
        {
            if (handler != null)
            {
                handler(this, new TreeModelEventArgs(GetPath(parent), new[] { index }, new object[] { node }));
            }
        }

        /// <summary>
        /// The path from the root's children down to node; the root gives the empty path.
        /// </summary>
        public TreePath GetPath(Node node)
        {
            ArrayList path = new ArrayList();
            for (Node n = node; n != null && n != m_project.Root; n = n.Parent)
            {
                path.Insert(0, n);
            }
            return new TreePath(path.ToArray());
        }
    }
}
