using System.Collections.Generic;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// A base class of constraints that can generically interact with the constraint 
    /// management system, through the use of their inputs and outputs lists</summary>
    public abstract class DomConstraint : DomObjectInterface
    {
        #region public properties

        /// <summary>
        /// Constructor</summary>
        protected DomConstraint()
        {
            // The lists get a reference back to this constraint.
            m_inputs = new DomConstraintInputList(this);
            m_outputs = new DomConstraintOutputList(this);
        }

        /// <summary>
        /// Binds this constraint to its inputs and outputs. Constraints should be bound before
        /// they are registered with the constraints manager</summary>
        public virtual void Bind()
        {}

        /// <summary>
        /// Unbinds this constraint from its inputs and outputs</summary>
        public virtual void Unbind()
        {
            // Empties both lists, dropping the links to all inputs and outputs.
            m_inputs.Clear();
            m_outputs.Clear();
        }

        /// <summary>
        /// Updates outputs, after being bound and the targeted inputs change.
        /// Subclasses can compute and update outputs asynchronously if desired.
        /// Typically Tick should execute the corresponding update logic synchronously for
        /// the requested duration of timeDeltaMs.</summary>
        /// <param name="timeStamp">About how many milliseconds since the last Tick call,
        /// although the actual value may differ.</param>
        /// <returns>Returns true if the constraint computation should be performed again.
        /// If it returns false, tick should be called again only if inputs change.</returns>
        public virtual bool Tick( int timeStamp )
        {
            return true;
        }

        /// <summary>
        /// Gets the inputs</summary>
        public IList<DomObject> Inputs
        {
            get { return m_inputs; }
        }

        /// <summary>
        /// Gets the outputs</summary>
        public IList<DomObject> Outputs
        {
            get { return m_outputs; }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Signals the constraint manager that it should schedule this object to be ticked.
        /// A constraint should call this method when a DomObject, whether an input or unrelated object,
        /// is declared as changed by a DomChangedAttribute.</summary>
        /// <param name="domObject">Changed object</param>
        public void InvalidateObject(DomObject domObject)
        {
            DomConstraintManager manager = ConstraintManager;
            if (manager != null)
                manager.InvalidateObject(domObject);
        }
        #endregion public methods

        #region protected members

        internal List<DomConstraint> m_parents = new List<DomConstraint>();
        internal List<DomConstraint> m_children = new List<DomConstraint>();

        /// <summary>
        /// Starts true so a new constraint is due for an update.
        /// </summary>
        internal bool m_needsUpdate = true;

        #endregion protected members

        #region constraint manager property
        /// <summary>
        /// Gets the constraint manager of the repository holding this constraint, or null</summary>
        public DomConstraintManager ConstraintManager
        {
            get
            {
                // Found lazily through the collection and repository and cached; stays null, and
                // is looked up again later, while the object is not in a repository.
                if (m_constraintManager == null)
                {
                    DomCollection col = this.InternalObject.Collection;
                    if (col != null)
                    {
                        DomRepository rep = col.Repository;
                        if (rep != null)
                        {
                            m_constraintManager = rep.ConstraintManager;
                        }
                    }
                }
                return m_constraintManager;
            }
        }
        #endregion constraint manager property

        #region private methods
        /// <summary>
        /// Raised for after child object has been removed, regardless of being
        /// a DomNode or DomNodeList child</summary>
        /// <param name="e">Child event argument</param>
        protected internal override void OnChildRemoved(ChildEventArgs e)
        {
            // A removal may take this object out of its repository, so the cached manager is
            // dropped and found again on next use.
            m_constraintManager = null;
        }
        #endregion private methods

        #region private fields
        // fields
        Pridaren.Dom.Internal.DomConstraintInputList m_inputs;
        Pridaren.Dom.Internal.DomConstraintOutputList m_outputs;

        private DomConstraintManager m_constraintManager;

        #endregion private fields
    }
}
