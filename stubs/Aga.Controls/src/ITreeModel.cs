// Stands in for Aga.Controls.Tree.ITreeModel, TreePath and TreeModelEventArgs (outside code that
// no registry serves): the model a TreeViewAdv shows, with the events it listens to.
using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);
        bool IsLeaf(TreePath treePath);

        event EventHandler<TreeModelEventArgs> NodesInserted;
        event EventHandler<TreeModelEventArgs> NodesRemoved;
    }

    /// <summary>
    /// The objects from the root down to one node; empty for the root.
    /// </summary>
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath(new object[0]);

        public TreePath(object[] path)
        {
            FullPath = path;
        }

        public object[] FullPath { get; private set; }

        public object LastNode
        {
            get { return FullPath.Length > 0 ? FullPath[FullPath.Length - 1] : null; }
        }

        public bool IsEmpty()
        {
            return FullPath.Length == 0;
        }
    }

    /// <summary>
    /// The children that changed under Path, and their indexes (-1: not known).
    /// </summary>
    public class TreeModelEventArgs : EventArgs
    {
        public TreeModelEventArgs(TreePath parent, int[] indices, object[] children)
        {
            Path = parent;
            Indices = indices;
            Children = children;
        }

        public TreePath Path { get; private set; }

        public int[] Indices { get; private set; }

        public object[] Children { get; private set; }
    }
}
