using System.Collections.Generic;
using Pridaren.Graphics;

namespace Pridaren.Dom.Rendering
{
    /// <summary>The render states laid over a scene node, last pushed on top; any of them can be taken out.</summary>
    public class RenderStateStack
    {
        public int Count { get { return m_states.Count; } }
        public void Push(RenderState state) { m_states.Add(state); }
        public RenderState Peek() { return m_states[m_states.Count - 1]; }
        public bool Contains(RenderState state) { return m_states.Contains(state); }
        public bool Remove(RenderState state) { return m_states.Remove(state); }
        public void Clear() { m_states.Clear(); }

        public RenderState Pop()
        {
            RenderState top = Peek();
            m_states.RemoveAt(m_states.Count - 1);
            return top;
        }

        /// <summary>The states from the bottom up.</summary>
        public IList<RenderState> BottomUp { get { return m_states.AsReadOnly(); } }

        private readonly List<RenderState> m_states = new List<RenderState>();
    }
}
