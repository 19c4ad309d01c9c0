/*
 * Presents the document's DOM selection and its separate element and wire events to the circuit
 * control as one selection of circuit objects and one set of object events. The object events fire
 * only once RaiseObjectEvents has subscribed its handlers.
 */
using System;

using Pridaren.Editors.Models;
using Sce.Atf;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// What the circuit control reads of the document: its elements and wires as circuit objects,
    /// in one selection and one set of events</summary>
    public partial class CircuitDocument
    {
        Selection<ICircuitObject> ICircuitDocument.Selection
        {
            get
            {
                // Built on first read and kept, so every read returns the same DocumentSelection,
                // which mirrors the document's Selection both ways.
                if (m_objectSelection == null)
                    m_objectSelection = new DocumentSelection<ICircuitObject>(Selection);
                return m_objectSelection;
            }
        }

        public event EventHandler<ItemInsertedEventArgs<ICircuitObject>> ObjectInserted;
        public event EventHandler<ItemRemovedEventArgs<ICircuitObject>> ObjectRemoved;
        public event EventHandler<ItemChangedEventArgs<ICircuitObject>> ObjectChanged;

        /// <summary>Raises each element and wire event again as an object event</summary>
        private void RaiseObjectEvents()
        {
            // Each handler re-raises with this document as sender, copying index, item and parent,
            // so the control gets one stream for elements and wires.
            ElementInserted += (s, e) => ObjectInserted?.Invoke(this, new ItemInsertedEventArgs<ICircuitObject>(e.Index, e.Item, e.Parent));
            WireInserted += (s, e) => ObjectInserted?.Invoke(this, new ItemInsertedEventArgs<ICircuitObject>(e.Index, e.Item, e.Parent));
            ElementRemoved += (s, e) => ObjectRemoved?.Invoke(this, new ItemRemovedEventArgs<ICircuitObject>(e.Index, e.Item, e.Parent));
            WireRemoved += (s, e) => ObjectRemoved?.Invoke(this, new ItemRemovedEventArgs<ICircuitObject>(e.Index, e.Item, e.Parent));
            ElementChanged += (s, e) => ObjectChanged?.Invoke(this, new ItemChangedEventArgs<ICircuitObject>(e.Index, e.OldItem, e.NewItem, e.Parent));
            WireChanged += (s, e) => ObjectChanged?.Invoke(this, new ItemChangedEventArgs<ICircuitObject>(e.Index, e.OldItem, e.NewItem, e.Parent));
        }

        private Selection<ICircuitObject> m_objectSelection;
    }
}
