using System;

namespace Pridaren.Utilities
{
    /// <summary>
    /// Keeps a block of code from running again while it is already running:
    /// <c>if (!guard.CanEnter) return; using (guard.EnterAndExit()) { ... }</c>.
    /// </summary>
    public class ReentryGuard
    {
        public bool CanEnter { get { return m_depth == 0; } }

        /// <summary>Enters the guard; disposing the result leaves it.</summary>
        public IDisposable EnterAndExit()
        {
            m_depth++;
            return new Exit(this);
        }

        private sealed class Exit : IDisposable
        {
            public Exit(ReentryGuard guard) { m_guard = guard; }

            public void Dispose()
            {
                if (m_guard != null)
                    m_guard.m_depth--;
                m_guard = null;
            }

            private ReentryGuard m_guard;
        }

        private int m_depth;
    }
}
