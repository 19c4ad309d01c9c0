/*
 * Provides an in-memory statechart document, its regions, states and transitions, plus a control
 * subclass whose mouse input a test can drive. Chart runs each logical command at once and appends
 * its name to Commands. States are created through Region.Add, which sets each state's
 * back-reference, and ReparentStates keeps that reference in step with the region lists. The
 * control subclass feeds a drag to the protected mouse handlers as one press, two moves and one
 * release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Pridaren.Controls.Statecharts;
using Pridaren.Dom;
using Pridaren.Editors.Models;
using Sce.Atf;

namespace PridarenControls.Tests
{
    /// <summary>An in-memory statechart for the control.</summary>
    public class Chart : IStatechartDocument
    {
        /// <summary>
        /// The top-level region; its null parent marks it as the root.
        /// </summary>
        public Region Top = new Region(null);
        public IStatechart Root => Top;
        public Selection<IStatechartObject> Selection { get; } = new Selection<IStatechartObject>();
        /// <summary>
        /// Names of logical commands in the order they were run, for tests to compare.
        /// </summary>
        public List<string> Commands = new List<string>();

        public void DoLogicalCommand(ThreadStart command, string commandName)
        {
            // The name is recorded before the command runs, so it is listed even if the command
            // throws.
            Commands.Add(commandName);
            command();
        }

        /// <summary>
        /// Every item must be a State and the target a Region, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public void ReparentStates(ICollection<IStateBase> states, IStatechart statechart)
        {
            foreach (State state in states)
            {
                // This removal reads the old region, so it has to come before Region is reassigned
                // below.
                state.Region.States.Remove(state);
                statechart.States.Add(state);
                state.Region = (Region)statechart;
            }
        }

        public event EventHandler<ItemInsertedEventArgs<IStatechartObject>> ObjectInserted;
        public event EventHandler<ItemRemovedEventArgs<IStatechartObject>> ObjectRemoved;
        public event EventHandler<ItemChangedEventArgs<IStatechartObject>> ObjectChanged;
        public event EventHandler Reloaded;
    }

    public class Region : IStatechart
    {
        public Region(IState parent) { Parent = parent; }
        public int Size { get; set; } = 200;
        public IState Parent { get; }
        public IList<IStateBase> States { get; } = new List<IStateBase>();
        public ITransition CreateTransition() => new Transition();
        /// <summary>
        /// New statecharts have no parent state.
        /// </summary>
        public IStatechart CreateStatechart() => new Region(null);

        public State Add(string name, int x, int y, int width, int height)
        {
            // The back-reference is set here so that ReparentStates can find the owning list
            // later.
            var state = new State { Name = name, TopLeft = new Point(x, y), Size = new Size(width, height), Region = this };
            States.Add(state);
            return state;
        }
    }

    public class State : IState
    {
        /// <summary>
        /// Owning region; kept in step with that region's States list by Add and ReparentStates.
        /// </summary>
        public Region Region;
        public string Name { get; set; }
        public Point TopLeft { get; set; }
        public Size Size { get; set; }
        public IStatechart Parent => Region;
        public IList<ITransition> OutgoingTransitions { get; } = new List<ITransition>();
        public IList<IStatechart> Statecharts { get; } = new List<IStatechart>();
        /// <summary>
        /// Test states are not backed by a DOM object.
        /// </summary>
        public DomObject InternalObject => null;
        /// <summary>
        /// Returns this state when it implements T, otherwise null.
        /// </summary>
        public T As<T>() where T : class => this as T;
    }

    public class Transition : ITransition
    {
        public string Event { get; set; }
        public string Guard { get; set; }
        public string Action { get; set; }
        public IStateBase FromState { get; set; }
        public float FromPosition { get; set; }
        public IStateBase ToState { get; set; }
        public float ToPosition { get; set; }
    }

    /// <summary>A statechart control whose mouse can be driven by a test.</summary>
    public class TestStatechartControl : StatechartControl
    {
        public TestStatechartControl(IStatechartDocument document) : base(document, new StatechartRenderer(SystemFonts.DefaultFont))
        {
            // Every point the tests drag through, up to (400,250), falls inside this 500×300 size.
            Size = new Size(500, 300);
        }

        /// <summary>
        /// Calls the protected handlers directly instead of sending window messages.
        /// </summary>
        public void Drag(Point from, Point to)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            // The middle move uses integer halves, so (50,40) to (70,140) passes through (60,90).
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (from.X + to.X) / 2, (from.Y + to.Y) / 2, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }
    }
}
