using System.Collections.Generic;

namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// A node of a condition tree: its parent and its children in order.
    /// </summary>
    public class BaseNode
    {
        private BaseNode m_parent;
        private List<BaseNode> m_children = new List<BaseNode>();

        public BaseNode Parent { get { return m_parent; } }
        public List<BaseNode> Children { get { return m_children; } }

        public void AddChild( BaseNode child )
        {
            child.m_parent = this;
            m_children.Add( child );
        }
    }
}
