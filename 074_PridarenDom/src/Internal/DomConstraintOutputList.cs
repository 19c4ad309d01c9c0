using System.Collections.ObjectModel;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Represents a list of output DomObjects for a DomConstraint; Lazy instantiates a DomConstraint
    /// manager when needed; This class eliminates common boilerplate code in derived classes</summary>
    public class DomConstraintOutputList : Collection<DomObject>
    {
        /// <summary>Constructs a DomConstraintOutputList with a specified parent DomConstraint</summary>
        /// <param name="constraint">Parent DomConstraint</param>
        public DomConstraintOutputList(DomConstraint constraint)
        {
            m_constraint = constraint;
        }

        /// <summary>Inserts item into DomConstraintOutputList at specified index</summary>
        /// <param name="index">Index in list to insert into</param>
        /// <param name="item">Item to insert</param>
        protected override void InsertItem(int index, DomObject item)
        {
            // Duplicates are ignored silently, so each object appears at most once and the manager
            // gets only one AddOutput per object.
            if (Contains(item))
                return;

            m_constraint.ConstraintManager.AddOutput(m_constraint, item);
            base.InsertItem(index, item);
        }

        /// <summary>Removes item from DomConstraintOutputList at specified index</summary>
        /// <param name="index">Index in list to remove contents from</param>
        protected override void RemoveItem(int index)
        {
            m_constraint.ConstraintManager.RemoveOutput(m_constraint, this[index]);
            base.RemoveItem(index);
        }

        /// <summary>Sets item in DomConstraintOutputList at specified index</summary>
        /// <param name="index">Index to set item in</param>
        /// <param name="item">Item to insert into list as new value</param>
        protected override void SetItem(int index, DomObject item)
        {
            // The old output is unregistered before the new one is registered. Note that this path
            // does not apply the duplicate check that InsertItem does.
            m_constraint.ConstraintManager.RemoveOutput(m_constraint, this[index]);
            m_constraint.ConstraintManager.AddOutput(m_constraint, item);
            base.SetItem(index, item);
        }

        /// <summary>Removes all inputs from DomConstraintOutputList</summary>
        protected override void ClearItems()
        {
            if (Count != 0)
            {
                DomConstraintManager mgr = m_constraint.ConstraintManager;
                // Clearing skips the manager entirely when the list is empty or no manager exists.
                // Insert, remove and set instead dereference it directly.
                if (mgr != null)
                {
                    mgr.ClearOutputs(m_constraint);
                }
            }

            base.ClearItems();
        }

        private DomConstraint m_constraint;
    }
}
