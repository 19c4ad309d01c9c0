using System;

namespace Home.TargetComms
{
    /// <summary>
    /// Exception thrown when a requested target is not in the target list.
    /// </summary>
    public class TargetNotFoundException : Exception
    {
        private string m_target;

        public TargetNotFoundException(string target)
        {
            m_target = target;
        }

        public string Target
        {
            get
            {
                return m_target;
            }
        }

        public override string Message
        {
            get
            {
                // The message always says a connect failed, even when it is thrown from
                // Disconnect.
                return string.Format("Failed to connect, target '{0}' not found", Target);
            }
        }
    }
}
