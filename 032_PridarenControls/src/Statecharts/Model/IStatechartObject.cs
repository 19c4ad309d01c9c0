using System.Collections.Generic;
using System.Drawing;

using Pridaren.Dom;

namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// An object of a statechart that can be selected: a statechart, a state or a transition</summary>
    public interface IStatechartObject
    {
    }

    /// <summary>
    /// A set of states; the root of a document, or a region of a composite state laid out beside its
    /// other regions</summary>
    public interface IStatechart : IStatechartObject
    {
        /// <summary>Width of the region inside its state</summary>
        int Size { get; set; }

        /// <summary>The state this statechart is a region of, or null for the root</summary>
        IState Parent { get; }

        IList<IStateBase> States { get; }

        /// <summary>Creates a transition that is not yet part of any state</summary>
        ITransition CreateTransition();

        /// <summary>Creates a statechart that is not yet part of any state</summary>
        IStatechart CreateStatechart();
    }

    /// <summary>
    /// A state or pseudo-state, drawn at its own place and size in chart coordinates</summary>
    public interface IStateBase : IStatechartObject, IDomObjectInterface
    {
        Point TopLeft { get; set; }

        Size Size { get; set; }

        IStatechart Parent { get; }

        IList<ITransition> OutgoingTransitions { get; }

        /// <summary>This state's object viewed as another interface, or null</summary>
        T As<T>() where T : class;
    }

    /// <summary>
    /// A named state that may hold statecharts</summary>
    public interface IState : IStateBase
    {
        string Name { get; set; }

        IList<IStatechart> Statecharts { get; }
    }

    public enum PseudostateType
    {
        Start,
        Final,
        ShallowHistory,
        DeepHistory,
    }

    /// <summary>
    /// A start, final or history marker</summary>
    public interface IPseudoState : IStateBase
    {
        PseudostateType Type { get; }
    }

    /// <summary>
    /// A transition from a point on one state's border to a point on another's; positions run round
    /// the border from the top left corner, one unit a side (0-1 top, 1-2 right, 2-3 bottom, 3-4 left)</summary>
    public interface ITransition : IStatechartObject
    {
        string Event { get; set; }

        string Guard { get; set; }

        string Action { get; set; }

        IStateBase FromState { get; set; }

        float FromPosition { get; set; }

        IStateBase ToState { get; set; }

        float ToPosition { get; set; }
    }
}
