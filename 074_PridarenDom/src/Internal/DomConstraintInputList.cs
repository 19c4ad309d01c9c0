using System.Collections.ObjectModel;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Represents a list of input DomObjects for a DomConstraint; Lazy instantiates a DomConstraint
    /// manager when needed; This class eliminates common boilerplate code in derived classes</summary>
    public class DomConstraintInputList : Collection<DomObject>
    {
        /// <summary>Constructs a DomConstraintInputList with a specified parent DomConstraint</summary>
        /// <param name="constraint">Parent DomConstraint</param>
        public DomConstraintInputList(DomConstraint constraint)
        {
            m_constraint = constraint;
        }

        /// <summary>Inserts item into DomConstraintInputList at specified index</summary>
        /// <param name="index">Index in list to insert into</param>
        /// <param name="item">Item to insert</param>
        protected override void InsertItem(int index, DomObject item)
        {
            // Duplicates are ignored silently, so each object is an input at most once and
            // AddInput is not called again for it.
            if (Contains(item))
                return;

            m_constraint.ConstraintManager.AddInput(m_constraint, item);
            base.InsertItem(index, item);
        }

        /// <summary>Removes item from DomConstraintInputList at specified index</summary>
        /// <param name="index">Index in list to remove contents from</param>
        protected override void RemoveItem(int index)
        {
            m_constraint.ConstraintManager.RemoveInput(m_constraint, this[index]);
            base.RemoveItem(index);
        }

        /// <summary>Sets item in DomConstraintInputList at specified index</summary>
        /// <param name="index">Index to set item in</param>
        /// <param name="item">Item to insert into list as new value</param>
        protected override void SetItem(int index, DomObject item)
        {
            // The old input is unregistered before the new one is added. No duplicate check is
            // made on this path.
            m_constraint.ConstraintManager.RemoveInput(m_constraint, this[index]);
            m_constraint.ConstraintManager.AddInput(m_constraint, item);
            base.SetItem(index, item);
        }

        /// <summary>Removes all inputs from DomConstraintInputList</summary>
        protected override void ClearItems()
        {
            if (Count != 0)
            {
                DomConstraintManager mgr = m_constraint.ConstraintManager;
                // An empty list or a missing manager skips the manager call, but base clearing
                // still runs.
                if (mgr != null)
                {
                    mgr.ClearInputs(m_constraint);
                }
            }

            base.ClearItems();
        }

        private DomConstraint m_constraint;
    }
}
