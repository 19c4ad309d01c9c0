/*
 * Rejects invalid statechart edits before they happen by throwing InvalidCommandException from the
 * child-inserting hook. A statechart may hold at most one pseudo-state of each of the Start,
 * Final, ShallowHistory and DeepHistory types. No transition may leave a Final pseudo-state, and
 * other insertions pass.
 */
using System;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Commands;

namespace Pridaren.Controls.Statecharts
{
    public class StatechartValidator : DomValidatorPlugin
    {
        protected override void OnChildInserting(object sender, ChildEventArgs e)
        {
            // Pseudo-state types outside these four match no branch and are never checked for
            // uniqueness.
            IPseudoState pseudoState = e.NewChild.CreateInterface<IPseudoState>();
            if (pseudoState != null)
            {
                IStatechart statechart = e.Parent.CreateInterface<IStatechart>();
                if (pseudoState.Type == PseudostateType.Start)
                {
                    CheckUniqueness(statechart, PseudostateType.Start);
                }
                else if (pseudoState.Type == PseudostateType.Final)
                {
                    CheckUniqueness(statechart, PseudostateType.Final);
                }
                else if (pseudoState.Type == PseudostateType.ShallowHistory)
                {
                    CheckUniqueness(statechart, PseudostateType.ShallowHistory);
                }
                else if (pseudoState.Type == PseudostateType.DeepHistory)
                {
                    CheckUniqueness(statechart, PseudostateType.DeepHistory);
                }
            }
            else
            {
                // Only the transition's source is checked, and only when that source is a
                // pseudo-state.
                ITransition transition = e.NewChild.CreateInterface<ITransition>();
                if (transition != null)
                {
                    pseudoState = transition.FromState.As<IPseudoState>();
                    if (pseudoState != null)
                    {
                        if (pseudoState.Type == PseudostateType.Final)
                        {
                            throw new InvalidCommandException("Can't have transition from this pseudo-state");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws on the first existing member of the parent statechart that has the same type, and
        /// the message uses the enum member's name. The new child is not yet among States, so a
        /// single existing match is enough to reject it.
        /// </summary>
        private void CheckUniqueness(IStatechart statechart, PseudostateType type)
        {
            foreach (IStateBase member in statechart.States)
            {
                IPseudoState pseudoState = member.As<IPseudoState>();
                if (pseudoState != null && pseudoState.Type == type)
                {
                    string name = Enum.GetName(typeof(PseudostateType), type);
                    throw new InvalidCommandException("Can't have multiple " + name + " pseudo-states here");
                }
            }
        }
    }
}
