namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// Leaf of a condition tree holding one condition.
    /// </summary>
    public class ConditionNode : BaseNode
    {
        private Condition m_value;

        public Condition Value { get { return m_value; } set { m_value = value; } }
    }
}
