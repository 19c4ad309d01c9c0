/*
 * Turns PropertySet events from an IPropertyManager into SetPropertyCommand objects and passes
 * them to a LogicalCommandRecorder, but only while that recorder reports that it is recording. It
 * subscribes when constructed and whenever the manager is swapped, and it unsubscribes on Dispose
 * or just before a swap.
 */
using System;
using Pridaren.Editors.Commands;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Editors.Models
{
    /// <summary>
    /// Returns commands for property changes.
    /// </summary>
    public class PropertyManagerRecorder<T> : IDisposable
    {
        public PropertyManagerRecorder(IPropertyManager manager, LogicalCommandRecorder<T> logicalCommandRecorder)
        {
            m_manager = manager;
            m_logicalCommandRecorder = logicalCommandRecorder;

            Connect();
        }

        public void Dispose()
        {
            Disconnect();
        }

        public IPropertyManager PropertyManager
        {
            get { return m_manager; }

            set
            {
                // Assigning the same manager again is skipped. The order Disconnect, assign,
                // Connect keeps the handler attached to the current manager only.
                if (m_manager != value)
                {
                    Disconnect();
                    m_manager = value;
                    Connect();
                }
            }
        }

        private void manager_PropertySet(object sender, PropertySetEventArgs e)
        {
            // The recorded command keeps the manager, so a later Do or Undo of that command calls
            // OnPropertySet on that manager.
            if (m_logicalCommandRecorder.IsRecording)
                m_logicalCommandRecorder.Record(new SetPropertyCommand("Edit Property", m_manager, e.Owner, e.PropertyName, e.OldValue, e.NewValue));
        }

        private void Connect()
        {
            if (m_manager != null)
                m_manager.PropertySet += manager_PropertySet;
        }

        private void Disconnect()
        {
            if (m_manager != null)
                m_manager.PropertySet -= manager_PropertySet;
        }

        private IPropertyManager m_manager;
        private LogicalCommandRecorder<T> m_logicalCommandRecorder;
    }
}
