/*
 * Adapts the document for the statechart control. The control's selection is a DocumentSelection
 * built over the document's own Selection and kept in step both ways. The separate state and
 * transition insert, remove and change events are re-raised as one set of object events.
 * RaiseObjectEvents attaches its forwarding handlers each time it runs, so a second call would
 * raise every object event twice.
 */
using System;

using Pridaren.Editors.Models;
using Sce.Atf;

namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// What the statechart control reads of the document: its states and transitions as statechart
    /// objects, in one selection and one set of events</summary>
    public partial class StatechartDocument
    {
        Selection<IStatechartObject> IStatechartDocument.Selection
        {
            get
            {
                // Built on first read and then reused, so all callers share one selection object
                // and its sync with the document.
                if (m_objectSelection == null)
                    m_objectSelection = new DocumentSelection<IStatechartObject>(Selection);
                return m_objectSelection;
            }
        }

        public event EventHandler<ItemInsertedEventArgs<IStatechartObject>> ObjectInserted;
        public event EventHandler<ItemRemovedEventArgs<IStatechartObject>> ObjectRemoved;
        public event EventHandler<ItemChangedEventArgs<IStatechartObject>> ObjectChanged;

        /// <summary>Raises each state and transition event again as an object event</summary>
        private void RaiseObjectEvents()
        {
            // Index, item and parent pass through unchanged; only the item's static type widens to
            // IStatechartObject.
            StateInserted += (s, e) => ObjectInserted?.Invoke(this, new ItemInsertedEventArgs<IStatechartObject>(e.Index, e.Item, e.Parent));
            TransitionInserted += (s, e) => ObjectInserted?.Invoke(this, new ItemInsertedEventArgs<IStatechartObject>(e.Index, e.Item, e.Parent));
            StateRemoved += (s, e) => ObjectRemoved?.Invoke(this, new ItemRemovedEventArgs<IStatechartObject>(e.Index, e.Item, e.Parent));
            TransitionRemoved += (s, e) => ObjectRemoved?.Invoke(this, new ItemRemovedEventArgs<IStatechartObject>(e.Index, e.Item, e.Parent));
            StateChanged += (s, e) => ObjectChanged?.Invoke(this, new ItemChangedEventArgs<IStatechartObject>(e.Index, e.OldItem, e.NewItem, e.Parent));
            TransitionChanged += (s, e) => ObjectChanged?.Invoke(this, new ItemChangedEventArgs<IStatechartObject>(e.Index, e.OldItem, e.NewItem, e.Parent));
        }

        private Selection<IStatechartObject> m_objectSelection;
    }
}
