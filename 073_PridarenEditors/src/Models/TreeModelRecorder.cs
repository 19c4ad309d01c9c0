using Pridaren.Editors.Commands;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Collections;

namespace Pridaren.Editors.Models
{
    /// <summary>
    /// Watches a TreeModel and records insert/remove commands so they can be undone/redone.
    /// </summary>
    /// <remarks>This is intended to be used in an editor so the command history can be
    /// undone and redone (e.g. by the user hitting Ctrl-Z/Ctrl-Y.)</remarks>
    /// <threading>This type does not have any thread safety guarantees.</threading>
    public class TreeModelRecorder<T>
    {
        /// <summary>
        /// Initializes a new TreeModelRecorder instance.
        /// </summary>
        /// <param name="model">TreeModel to observe</param>
        public TreeModelRecorder(TreeModel<T> model, LogicalCommandRecorder<T> logicalCommandRecorder)
        {
            // The property recorder is created before Connect runs, because Connect sets its
            // manager.
            m_model = model;
            m_logicalCommandRecorder = logicalCommandRecorder;
            m_propertyRecorder = new PropertyManagerRecorder<T>(model, logicalCommandRecorder);

            // Subscribing in the constructor means changes start to be recorded as soon as the
            // recorder exists.
            Connect();
        }

        public virtual void Dispose()
        {
            // Removes the handlers so the model no longer keeps this recorder alive or sends it
            // events.
            Disconnect();
        }

        /// <summary>
        /// Model attached to this recorder.
        /// </summary>
        public TreeModel<T> Model
        {
            get { return m_model; }

            set
            {
                // Disconnect runs while the old model is still stored, so the handlers are taken
                // off the correct instance.
                if (m_model != value)
                {
                    Disconnect();
                    m_model = value;
                    Connect();
                }
            }
        }
        
        private void model_ItemInserted(object sender, ItemInsertedEventArgs<ITree<T>> e)
        {
            // Changes made while recording is off, which include those made during undo and redo,
            // are not recorded.
            if (m_logicalCommandRecorder.IsRecording)
                m_logicalCommandRecorder.Record(new InsertItemCommand<ITree<T>>("Insert Item", e.Parent, e.Index, e.Item));
        }

        private void model_ItemRemoved(object sender, ItemRemovedEventArgs<ITree<T>> e)
        {
            if (m_logicalCommandRecorder.IsRecording)
                m_logicalCommandRecorder.Record(new RemoveItemCommand<ITree<T>>("Remove Item", e.Parent, e.Index, e.Item));
        }

        private void model_ItemChanged(object sender, ItemChangedEventArgs<ITree<T>> e)
        {
            if (m_logicalCommandRecorder.IsRecording)
                m_logicalCommandRecorder.Record(new ChangeItemCommand<ITree<T>>("Change Item", e.Parent, e.Index, e.OldItem, e.NewItem));
        }

        private void Connect()
        {
            if (m_model != null)
            {
                m_model.ItemInserted += model_ItemInserted;
                m_model.ItemRemoved += model_ItemRemoved;
                m_model.ItemChanged += model_ItemChanged;
            }

            // This runs even when the model is null, which then clears the property recorder.
            m_propertyRecorder.PropertyManager = m_model;
        }

        private void Disconnect()
        {
            if (m_model != null)
            {
                m_model.ItemInserted -= model_ItemInserted;
                m_model.ItemRemoved -= model_ItemRemoved;
                m_model.ItemChanged -= model_ItemChanged;
            }

            // Clearing the manager removes the property handler from the old model.
            m_propertyRecorder.PropertyManager = null;
        }

        private TreeModel<T> m_model;
        private LogicalCommandRecorder<T> m_logicalCommandRecorder;
        private PropertyManagerRecorder<T> m_propertyRecorder;
    }
}
