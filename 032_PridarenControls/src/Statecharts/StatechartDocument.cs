/*
 * Turns DOM change notifications for a statechart collection into typed state and transition
 * events, and deletes transitions that would dangle when a state is removed. A nested statechart
 * has no event of its own: its insertion, removal or change is reported against its parent state.
 * ReparentStates sets a flag that OnChildRemoved reads, so states moved between statecharts keep
 * their transitions, and undo or redo also skips the cleanup. Reload re-reads the root and clears
 * both selections, both at construction and when the master collection reloads.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Models;
using Pridaren.Editors.Selection;

namespace Pridaren.Controls.Statecharts
{
    public partial class StatechartDocument : DomDocument, IStatechartDocument
    {
        /// <summary>
        /// The selection adaptors exist before Reload, which clears them, and the control is
        /// created last and captioned with the collection's URI.
        /// </summary>
        public StatechartDocument(DomCollection masterCollection, StatechartRenderer renderer, DomDocumentEditor editor)
            : base(masterCollection, editor)
        {
            m_stateSelection = new DomSelectionAdaptor<IStateBase>(Selection);
            m_transitionSelection = new DomSelectionAdaptor<ITransition>(Selection);
            RaiseObjectEvents();

            Reload();

            m_statechartControl = new StatechartControl(this, renderer);
            m_statechartControl.Text = masterCollection.Uri.ToString();
        }

        public override System.Windows.Forms.Control Control
        {
            get { return m_statechartControl; }
        }

        public StatechartControl StatechartControl
        {
            get { return m_statechartControl; }
        }

        /// <summary>
        /// Resolved from the root DOM object on every read rather than kept.
        /// </summary>
        public IStatechart Root
        {
            get { return MasterCollection.RootDomObject.CreateInterface<IStatechart>(); }
        }

        public Multiselection<IStateBase> StateSelection
        {
            get { return m_stateSelection; }
        }

        public Multiselection<ITransition> TransitionSelection
        {
            get { return m_transitionSelection; }
        }

        /// <summary>
        /// Runs the delegate through the Recorder under the given name, as one logical command.
        /// </summary>
        public void DoLogicalCommand(ThreadStart command, string commandName)
        {
            Recorder.DoLogicalCommand(command, commandName);
        }

        /// <summary>
        /// Moves each state into the target statechart by removing it from its old parent and
        /// adding it to the new one. States already in the target are left alone, and so is a state
        /// that owns the target statechart, since moving it would place the state inside itself.
        /// m_reparenting stays set through the loop so the removals keep their transitions, and the
        /// finally block clears it even if an add throws.
        /// </summary>
        public void ReparentStates(ICollection<IStateBase> states, IStatechart statechart)
        {
            try
            {
                m_reparenting = true;

                foreach (IStateBase state in states)
                {
                    if (statechart.Parent != state)
                    {
                        IStatechart parent = state.Parent;
                        if (parent != statechart)
                        {
                            // A state with no parent is only added.
                            if (parent != null)
                            {
                                parent.States.Remove(state);
                            }
                            statechart.States.Add(state);
                        }
                    }
                }
            }
            finally
            {
                m_reparenting = false;
            }
        }

        #region IStatechartDocument Members

        /// <summary>
        /// Raised with index -1 and the item as both arguments, and statechart changes are reported
        /// through the State events using the parent state.
        /// </summary>
        public event EventHandler<ItemInsertedEventArgs<IStateBase>> StateInserted;
        public event EventHandler<ItemRemovedEventArgs<IStateBase>> StateRemoved;
        public event EventHandler<ItemChangedEventArgs<IStateBase>> StateChanged;

        public event EventHandler<ItemInsertedEventArgs<ITransition>> TransitionInserted;
        public event EventHandler<ItemRemovedEventArgs<ITransition>> TransitionRemoved;
        public event EventHandler<ItemChangedEventArgs<ITransition>> TransitionChanged;

        /// <summary>
        /// Raised after Reload, with the collection event's arguments.
        /// </summary>
        public event EventHandler Reloaded;

        #endregion

        /// <summary>
        /// Attribute and value changes both go through DomObjectChanged, for MasterCollection
        /// objects only.
        /// </summary>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e.DomObject.Collection == MasterCollection)
            {
                DomObjectChanged(e.DomObject);
            }
        }

        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            if (e.DomObject.Collection == MasterCollection)
            {
                DomObjectChanged(e.DomObject);
            }
        }

        /// <summary>
        /// Checks for a state first, then a transition, then a statechart, and a child of none of
        /// these raises nothing.
        /// </summary>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            if (e.Parent.Collection == MasterCollection)
            {
                IStateBase state = e.NewChild.CreateInterface<IStateBase>();
                if (state != null)
                {
                    if (StateInserted != null)
                    {
                        StateInserted(this, new ItemInsertedEventArgs<IStateBase>(-1, state, state));
                    }
                }
                else
                {
                    ITransition transition = e.NewChild.CreateInterface<ITransition>();
                    if (transition != null)
                    {
                        if (TransitionInserted != null)
                        {
                            TransitionInserted(this, new ItemInsertedEventArgs<ITransition>(-1, transition, transition));
                        }
                    }
                    else
                    {
                        IStatechart statechart = e.NewChild.CreateInterface<IStatechart>();
                        if (statechart != null)
                        {
                            // Assume it's a child statechart and update the parent
                            if (StateInserted != null)
                            {
                                StateInserted(this, new ItemInsertedEventArgs<IStateBase>(-1, statechart.Parent, statechart.Parent));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// StateRemoved is raised before transitions are cleaned up, and cleanup runs only for
        /// plain removals, not during reparenting, undo or redo.
        /// </summary>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            if (e.Parent.Collection == MasterCollection)
            {
                IStateBase state = e.OldChild.CreateInterface<IStateBase>();
                if (state != null)
                {
                    if (StateRemoved != null)
                    {
                        StateRemoved(this, new ItemRemovedEventArgs<IStateBase>(-1, state, state));
                    }
                    if (!m_reparenting && !CommandQueue.IsUndoingOrRedoing)
                    {
                        // Outgoing cleanup covers the removed state's own subtree, while incoming
                        // cleanup walks the whole tree from Root.
                        RemoveOutgoingTransitions(state, e.OldChild);
                        RemoveIncomingTransitions(Root, e.OldChild);
                    }
                }
                else
                {
                    ITransition transition = e.OldChild.CreateInterface<ITransition>();
                    if (transition != null)
                    {
                        if (TransitionRemoved != null)
                        {
                            TransitionRemoved(this, new ItemRemovedEventArgs<ITransition>(-1, transition, transition));
                        }
                    }
                    else
                    {
                        IStatechart statechart = e.OldChild.CreateInterface<IStatechart>();
                        if (statechart != null)
                        {
                            // Assume it's a child statechart and update the parent
                            if (StateRemoved != null)
                            {
                                StateRemoved(this, new ItemRemovedEventArgs<IStateBase>(-1, statechart.Parent, statechart.Parent));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a reload of this document's own collection resets it, and Reload finishes before
        /// Reloaded fires.
        /// </summary>
        protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            if (e.OldCollection == MasterCollection)
            {
                Reload();
                if (Reloaded != null)
                {
                    Reloaded(this, e);
                }
            }
        }

        /// <summary>
        /// Selections are cleared because they may hold objects from the replaced contents.
        /// </summary>
        private void Reload()
        {
            m_rootStatechart = MasterCollection.RootDomObject.CreateInterface<IStatechart>();

            StateSelection.Clear();
            TransitionSelection.Clear();
        }

        /// <summary>
        /// Checks for a state, then a transition, then a statechart, and stops at the first match,
        /// so one DOM object raises at most one change event. A changed statechart is reported as a
        /// change to its parent state, and a statechart without a parent raises nothing.
        /// </summary>
        private void DomObjectChanged(DomObject domObject)
        {
            IStateBase state = domObject.CreateInterface<IStateBase>();
            if (state != null)
            {
                if (StateChanged != null)
                {
                    StateChanged(this, new ItemChangedEventArgs<IStateBase>(-1, state, state));
                }
                return;
            }
            ITransition transition = domObject.CreateInterface<ITransition>();
            if (transition != null)
            {
                if (TransitionChanged != null)
                {
                    TransitionChanged(this, new ItemChangedEventArgs<ITransition>(-1, transition, transition));
                }
                return;
            }
            IStatechart statechart = domObject.CreateInterface<IStatechart>();
            if (statechart != null)
            {
                if (statechart.Parent != null) // Should always be true, except for root
                {
                    // Assume it's a child statechart and update the parent
                    if (StateChanged != null)
                    {
                        StateChanged(this, new ItemChangedEventArgs<IStateBase>(-1, statechart.Parent, statechart.Parent));
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree from the given statechart. For every state other than the removed object,
        /// it drops each outgoing transition whose target lies inside the removed subtree, then
        /// recurses into that state's own statecharts. The removed object is skipped together with
        /// everything under it. Example: removing S deletes T→S, and U→X when X sits inside S, but
        /// leaves T→U.
        /// </summary>
        private void RemoveIncomingTransitions(IStatechart statechart, DomObject removed)
        {
            foreach (IStateBase state in statechart.States)
            {
                if (state.InternalObject != removed)
                {
                    IList<ITransition> transitions = state.OutgoingTransitions;
                    // The index advances only when nothing was removed, so no transition is
                    // skipped after a RemoveAt.
                    for (int i = 0; i < transitions.Count; )
                    {
                        if (transitions[i].ToState.InternalObject.IsDescendantOf(removed))
                        {
                            transitions.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    IState s = state.As<IState>();
                    if (s != null)
                    {
                        foreach (IStatechart child in s.Statecharts)
                        {
                            RemoveIncomingTransitions(child, removed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes each transition whose target lies outside the removed subtree, from the removed
        /// state and from every state nested in its statecharts, so only transitions between states
        /// removed together survive. Example: removing S, which holds A and B, keeps A→B and drops
        /// A→T for a T outside S.
        /// </summary>
        private void RemoveOutgoingTransitions(IStateBase state, DomObject removedAncestor)
        {
            IList<ITransition> transitions = state.OutgoingTransitions;
            for (int i = 0; i < transitions.Count; )
            {
                if (!transitions[i].ToState.InternalObject.IsDescendantOf(removedAncestor))
                {
                    transitions.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            // Recurses through every nested statechart, so states at any depth inside the removed
            // one are covered.
            IState s = state.As<IState>();
            if (s != null)
            {
                foreach (IStatechart child in s.Statecharts)
                {
                    foreach (IStateBase innerState in child.States)
                    {
                        RemoveOutgoingTransitions(innerState, removedAncestor);
                    }
                }
            }
        }

        private DomSelectionAdaptor<IStateBase> m_stateSelection;
        private DomSelectionAdaptor<ITransition> m_transitionSelection;
        private IStatechart m_rootStatechart;
        private StatechartControl m_statechartControl;
        /// <summary>
        /// True only while ReparentStates runs.
        /// </summary>
        private bool m_reparenting;
    }
}
