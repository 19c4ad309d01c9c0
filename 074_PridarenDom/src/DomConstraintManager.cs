using System;
using System.Collections.Generic;

using Pridaren.Collections;

namespace Pridaren.Dom
{
    /// <summary> Provides the constraint solving logic for DomConstraint 
    /// instances </summary>
    public class DomConstraintManager
    {
        /// <summary> Constructor</summary>
        public DomConstraintManager()
        {
        }

        /// <summary> Adds a constraint</summary>
        /// <param name="constraint">Constraint to add</param>
        public void AddConstraint(DomConstraint constraint)
        {
            // Fresh link lists are created here, so adding a constraint twice drops its earlier
            // parent and child links but leaves its entries in the object map.
            constraint.m_parents = new List<DomConstraint>();
            constraint.m_children = new List<DomConstraint>();
            // Starts dirty so InvalidateConstraint at the end queues it or walks its children, and
            // the first Tick evaluates it.
            constraint.m_needsUpdate = true; // will get built into the graph

            // hook up inputs:

            foreach (var input in constraint.Inputs)
            {
                List<DomConstraint> constraints;
                // An input already in the map may be written by other constraints; each one that
                // has it as an output becomes a parent of this constraint.
                if (m_ioMap.TryGetValue(input, out constraints))
                {
                    // foreach input, lookup the graph of constraints - link up children/parents
                    foreach (var child in constraints)
                    {
                        foreach (var output in child.Outputs)
                        {
                            if (output == input)
                            {
                                // link up to the parent
                                child.m_children.Add(constraint);
                                constraint.m_parents.Add(child);
                                // One shared object is enough to make a link, so the break keeps
                                // the same parent from being added once per matching output.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // add a node for this input
                    constraints = new List<DomConstraint>(1);
                    // The map key holds every constraint that touches the object, both readers and
                    // writers, so later lookups must check which side each one is on.
                    m_ioMap[input] = constraints;
                }

                // store the constraint
                constraints.Add(constraint);
            }
            
            // hook up outputs

            foreach (var output in constraint.Outputs)
            {
                List<DomConstraint> constraints;
                if (m_ioMap.TryGetValue(output, out constraints))
                {
                    // foreach output, lookup the graph of constraints - link up children/parents
                    foreach (var parent in constraints)
                    {
                        // Skips this constraint, which the input loop above may already have added
                        // under the same object, so it never becomes its own child.
                        if (constraint != parent)
                        {
                            foreach (var input in parent.Inputs)
                            {
                                if (input == output)
                                {
                                    // link up to the parent
                                    constraint.m_children.Add(parent);
                                    parent.m_parents.Add(constraint);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // add a node for this output
                    constraints = new List<DomConstraint>(1);
                    m_ioMap[output] = constraints;
                }

                // store the constraint
                constraints.Add(constraint);
            }

            // invalidate the constraint
            InvalidateConstraint(constraint);
        }

        /// <summary>Having a separate non-public function for these next two methods
        /// allows us to bypass unnecessary searches inside the Inputs/Outputs properties
        /// </summary>
        internal void AddInput(DomConstraint constraint, DomObject input)
        {
            List<DomConstraint> constraints;
            // Same linking as the input loop of AddConstraint, for one object added later; the
            // self check keeps an object that is both input and output from linking the constraint
            // to itself.
            if (m_ioMap.TryGetValue(input, out constraints))
            {
                // foreach input, lookup the graph of constraints - link up children/parents
                foreach (var child in constraints)
                {
                    if (constraint != child)
                    {
                        foreach (var output in child.Outputs)
                        {
                            if (output == input)
                            {
                                // link up to the parent
                                child.m_children.Add(constraint);
                                constraint.m_parents.Add(child);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                constraints = new List<DomConstraint>(1);
                m_ioMap[input] = constraints;
            }

            // Added even when the constraint is already listed under this object, so calling this
            // twice leaves a duplicate entry.
            constraints.Add(constraint);
            InvalidateConstraint(constraint);
        }
        internal void AddOutput(DomConstraint constraint, DomObject output)
        {
            List<DomConstraint> constraints;
            // Mirror of AddInput: every constraint that reads this object becomes a child of this
            // one.
            if (m_ioMap.TryGetValue(output, out constraints))
            {
                // foreach output, lookup the graph of constraints - link up children/parents
                foreach (var child in constraints)
                {
                    if (constraint != child)
                    {
                        foreach (var input in child.Inputs)
                        {
                            if (input == output)
                            {
                                // link up to the parent
                                constraint.m_children.Add(child);
                                child.m_parents.Add(constraint);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                constraints = new List<DomConstraint>(1);
                m_ioMap[output] = constraints;
            }

            constraints.Add(constraint);
            InvalidateConstraint(constraint);
        }

        /// <summary> Removes an input and updates the graph accordingly</summary>
        /// <param name="constraint">Parent constraint</param>
        /// <param name="inputToRemove">Input to remove</param>
        public void RemoveInput(DomConstraint constraint, DomObject inputToRemove)
        {
            // first, remove the io pair
            List<DomConstraint> constraints;
            if (m_ioMap.TryGetValue(inputToRemove, out constraints))
            {
                // Drops the map key once no constraint refers to the object, so change events for
                // it stop being looked up.
                constraints.Remove(constraint);
                if (constraints.Count == 0)
                {
                    m_ioMap.Remove(inputToRemove);
                }
            }

            // take input off - need to check if any of this node's children are possibly downstream from the removed input
            var affectedParents = new List<DomConstraint>();
            // A parent link is kept while the parent still writes some other object this
            // constraint reads; only parents linked solely through the removed input are cut.
            foreach (var parent in constraint.m_parents)
            {
                bool allInputsPresent = true;
                foreach (var output in parent.Outputs)
                {
                    if (output != inputToRemove)
                    {
                        // check if parent's output is shared by this constraint...
                        if (constraint.Inputs.IndexOf(output) != -1)
                        {
                            allInputsPresent = false;
                            break;
                        }
                    }
                }
                // Links are only collected here and removed after the loop, because removing from
                // m_parents while enumerating it would throw.
                if (allInputsPresent)
                {
                    parent.m_children.Remove(constraint);
                    affectedParents.Add(parent);
                }
            }
            foreach (var parent in affectedParents)
            {
                constraint.m_parents.Remove(parent);
            }
            InvalidateConstraint(constraint);
        }

        /// <summary>
        /// Removes this constraint from every input's map entry and cuts all parent links; the
        /// Inputs collection itself is not changed here, and the constraint is not invalidated.
        /// </summary>
        public void ClearInputs(DomConstraint constraint)
        {
            // first, remove the io pair
            foreach (var input in constraint.Inputs)
            {
                List<DomConstraint> constraints;
                if (m_ioMap.TryGetValue(input, out constraints))
                {
                    constraints.Remove(constraint);
                    if (constraints.Count == 0)
                    {
                        m_ioMap.Remove(input);
                    }
                }
            }

            foreach (var parent in constraint.m_parents)
            {
                parent.m_children.Remove(constraint);
            }
            constraint.m_parents.Clear();
        }

        /// <summary> Removes an output and updates the graph accordingly</summary>
        /// <param name="constraint">Parent constraint</param>
        /// <param name="outputToRemove">Output to remove</param>
        public void RemoveOutput(DomConstraint constraint, DomObject outputToRemove)
        {
            // first, remove the io pair
            List<DomConstraint> constraints;
            if (m_ioMap.TryGetValue(outputToRemove, out constraints))
            {
                constraints.Remove(constraint);
                if (constraints.Count == 0)
                {
                    m_ioMap.Remove(outputToRemove);
                }
            }

            // take output off - need to check if any of this node's children are possibly downstream from the removed output
            var affectedChildren = new List<DomConstraint>();
            // Mirror of RemoveInput: a child stays linked while it still reads another output of
            // this constraint.
            foreach (var child in constraint.m_children)
            {
                bool allInputsPresent = true;
                foreach (var input in child.Inputs)
                {
                    if (input != outputToRemove)
                    {
                        // check if child's input is shared by this constraint...
                        if (constraint.Outputs.IndexOf(input) != -1)
                        {
                            allInputsPresent = false;
                            break;
                        }
                    }
                }
                if (allInputsPresent)
                {
                    child.m_parents.Remove(constraint);
                    affectedChildren.Add(child);
                }
            }
            // Removed after the loop for the same reason as in RemoveInput. No invalidation
            // follows, so the cut children are not re-queued.
            foreach (var child in affectedChildren)
            {
                constraint.m_children.Remove(child);
            }
        }

        /// <summary>
        /// Mirror of ClearInputs for outputs: clears the map entries and all child links without
        /// re-evaluating anything.
        /// </summary>
        public void ClearOutputs(DomConstraint constraint)
        {
            // first, remove the io pair
            foreach (var output in constraint.Outputs)
            {
                List<DomConstraint> constraints;
                if (m_ioMap.TryGetValue(output, out constraints))
                {
                    constraints.Remove(constraint);
                    if (constraints.Count == 0)
                    {
                        m_ioMap.Remove(output);
                    }
                }
            }

            foreach (var child in constraint.m_children)
            {
                child.m_parents.Remove(constraint);
            }

            constraint.m_children.Clear();
        }

        /// <summary> Removes a constraint and invalidates it</summary>
        /// <param name="constraint">Constraint to remove</param>
        public void RemoveConstraint(DomConstraint constraint)
        {
            // first, remove all the io pairs
            foreach (var input in constraint.Inputs)
            {
                List<DomConstraint> constraints;
                if (m_ioMap.TryGetValue(input, out constraints))
                {
                    // Unlike RemoveInput, empty lists stay in the map here, so the keys remain
                    // with no constraints under them.
                    constraints.Remove(constraint);
                }
            }
            foreach (var output in constraint.Outputs)
            {
                List<DomConstraint> constraints;
                if (m_ioMap.TryGetValue(output, out constraints))
                {
                    constraints.Remove(constraint);
                }
            }

            // unlink this node from its parents and children
            foreach (var parent in constraint.m_parents)
            {
                parent.m_children.Remove(constraint);
            }
            foreach (var child in constraint.m_children)
            {
                child.m_parents.Remove(constraint);
            }

            // Nulled so that any later call that walks these lists fails instead of working on a
            // constraint that is no longer in the graph.
            m_evaluateNextTick.Remove(constraint);
            constraint.m_children = null;
            constraint.m_parents = null;
        }

        /// <summary> Computes needed constraint updates and evaluates them</summary>
        public void Tick()
        {
            // A snapshot is taken and the set cleared first, so constraints invalidated during
            // evaluation are queued for the next Tick rather than this one.
            var constraints = new DomConstraint[m_evaluateNextTick.Count];
            m_evaluateNextTick.CopyTo(constraints, 0);
            m_evaluateNextTick.Clear();
            foreach (var constraint in constraints)
            {
                // Only leaf constraints are queued; Evaluate walks up through the parents so that
                // upstream constraints run before the leaves that depend on them.
                Evaluate(constraint, m_time);
            }
            // m_time starts at -1, so the first Tick passes -1 to the constraints, then 0, and so
            // on.
            m_time++;
        }

        /// <summary> Clears all constraints</summary>
        public void Clear()
        {
            // Constraints keep their parent and child lists, so constraints cleared here still
            // link to each other if they are added again.
            m_evaluateNextTick.Clear();
            m_ioMap.Clear();
        }

        /// <summary> Invalidates the specified object, forcing evaluation of constraints that depend on it</summary>
        /// <param name="obj">Object to invalidate</param>
        public void InvalidateObject(DomObject obj)
        {
            OnDomObjectChanged(obj);
        }

        public void InvalidateConstraint(DomConstraint constraint)
        {
            // mark constraint 
            constraint.m_needsUpdate = true;
            // Only constraints with no children are queued; a dirty constraint with children is
            // reached through its descendants' parent walk in Evaluate.
            if (constraint.m_children.Count == 0)
            {
                if (!m_evaluateNextTick.Contains(constraint))
                {
                    m_evaluateNextTick.Add(constraint);
                }
            }
            else
            {
                // recursively go up the tree until we find a validated node, then stop
                foreach (var child in constraint.m_children)
                {
                    // Stops at children that are already dirty, which both saves repeated work and
                    // ends the recursion if the graph has a cycle.
                    if (!child.m_needsUpdate)
                    {
                        InvalidateConstraint(child);
                    }
                }
            }
        }

        internal void AttributeChanged(object sender, AttributeEventArgs e)
        {
            OnDomObjectChanged(e.DomObject);
        }

        internal void ValueChanged(object sender, ValueEventArgs e)
        {
            OnDomObjectChanged(e.DomObject);
        }

        internal void ChildInserted(object sender, ChildEventArgs e)
        {
            OnDomObjectChanged(e.Parent);
        }

        internal void ChildRemoved(object sender, ChildEventArgs e)
        {
            // Both the parent and the removed child count as changed, so constraints reading
            // either one are invalidated.
            OnDomObjectChanged(e.Parent);
            OnDomObjectChanged(e.NewChild);
        }

        private void OnDomObjectChanged(DomObject domObject)
        {
            List<DomConstraint> constraints;
            // make sure the changed object is in one of our constraints
            if (m_ioMap.TryGetValue(domObject, out constraints))
            {
                foreach (var constraint in constraints)
                {
                    // search for the changed object amongst the inputs of this constraint
                    // - no output can feed another, hence no sense in searching outputs - caused our event after all
                    foreach (var input in constraint.Inputs)
                    {
                        // Only constraints that read the object are invalidated; a constraint that
                        // merely writes it is not made dirty by its own output.
                        if (input == domObject)
                        {
                            InvalidateConstraint(constraint);
                            break;
                        }
                    }
                }
            }
        }

        private bool Evaluate(DomConstraint constraint, int time)
        {
            bool childMarkedDirty = false;

            // first evaluate the constraint
            if (constraint.m_needsUpdate)
            {
                // Parents run first, which can go up through many levels of recursion. The dirty
                // flag is cleared before the parents are visited, so a cycle through dirty nodes
                // ends, and again after Tick, so the parents' writes do not make it run again.
                constraint.m_needsUpdate = false;
                foreach (var parent in constraint.m_parents)
                {
                    Evaluate(parent, time);
                }
                // The returned flag is passed back to the caller, but Tick ignores it.
                childMarkedDirty = constraint.Tick(time);
                constraint.m_needsUpdate = false;
            }

            return childMarkedDirty;
        }

        private Set<DomConstraint> m_evaluateNextTick = new Set<DomConstraint>();      // cache of nodes to evaluate on the end tick
        private Dictionary<DomObject, List<DomConstraint>> m_ioMap = new Dictionary<DomObject, List<DomConstraint>>();
        private int m_time = -1;                                       // current time - really is "delta" time        
    }
}
