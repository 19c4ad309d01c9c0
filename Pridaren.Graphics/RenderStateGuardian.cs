using System;
using System.Collections.Generic;

namespace Pridaren.Graphics
{
    /// <summary>
    /// Keeps the renderer's state in step with the render states it is given: on Commit it calls
    /// the handler of each render mode flag that changed since the last commit.
    /// </summary>
    public class RenderStateGuardian
    {
        public void RegisterRenderStateHandler(RenderMode flag, Action<bool, RenderState> handler)
        {
            m_handlers[flag] = handler;
        }

        public RenderState CurrentState { get { return m_current; } }

        public void Commit(RenderState state)
        {
            RenderMode changed = m_current == null ? ~RenderMode.None : state.RenderMode ^ m_current.RenderMode;
            foreach (KeyValuePair<RenderMode, Action<bool, RenderState>> pair in m_handlers)
                if ((changed & pair.Key) != 0)
                    pair.Value((state.RenderMode & pair.Key) != 0, state);
            m_current = new RenderState(state);
        }

        /// <summary>Forgets the committed state, so the next Commit sets every flag.</summary>
        public void Reset()
        {
            m_current = null;
        }

        private readonly Dictionary<RenderMode, Action<bool, RenderState>> m_handlers = new Dictionary<RenderMode, Action<bool, RenderState>>();
        private RenderState m_current;
    }
}
