/*
 * Represents an inner node of a condition tree that joins its children with And or Or.
 */
using System;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class OperatorNode : BaseNode
    {
        public enum Operator
        {
            And,
            Or,
        };

        private Operator m_type;

        public OperatorNode( Operator type )
        {
            m_type = type;
        }

        public Operator Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
    }
}
