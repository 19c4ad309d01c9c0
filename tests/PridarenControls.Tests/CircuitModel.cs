/*
 * In-memory circuit model for CircuitControl tests. Circuit keeps elements and wires in plain
 * lists, raises insert, remove and reload events, and records the name of each logical command
 * before running it. Wire keeps itself listed in its end elements' Outputs and Inputs as its ends
 * are reassigned. TestCircuitControl turns drag, move and wheel calls into calls to the control's
 * protected mouse handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Pridaren.Controls.Circuits;
using Pridaren.Editors.Models;
using Sce.Atf;

namespace PridarenControls.Tests
{
    /// <summary>An in-memory circuit for the control: elements with one input and one output pin.</summary>
    public class Circuit : ICircuitDocument, ICircuit
    {
        /// <summary>
        /// Shared instances; tests compare pins and types to these by reference.
        /// </summary>
        public static readonly Pin Pin = new Pin();
        public static readonly ElementType StateType = new ElementType();

        ICircuit ICircuitDocument.Circuit => this;
        public Selection<ICircuitObject> Selection { get; } = new Selection<ICircuitObject>();
        public IList<IElement> Elements { get; } = new List<IElement>();
        public IList<IWire> Wires { get; } = new List<IWire>();
        /// <summary>
        /// Logical command names in the order they ran; tests compare this list with the expected
        /// names.
        /// </summary>
        public List<string> Commands = new List<string>();

        public Element Add(string name, int x, int y)
        {
            var element = new Element { Name = name, Position = new Point(x, y) };
            Elements.Add(element);
            // -1 is passed as the index; the control learns of the new element only through this
            // event.
            ObjectInserted?.Invoke(this, new ItemInsertedEventArgs<ICircuitObject>(-1, element));
            return element;
        }

        public void DoLogicalCommand(ThreadStart command, string name)
        {
            // The name is added before the command runs, so it is listed even if the command
            // throws.
            Commands.Add(name);
            command();
        }

        public IWire Connect(IElement outputElement, IPin outputPin, IElement inputElement, IPin inputPin)
        {
            // Assigning the ends through Wire's setters also adds the wire to
            // outputElement.Outputs and inputElement.Inputs.
            var wire = new Wire { OutputElement = outputElement, OutputPin = outputPin, InputElement = inputElement, InputPin = inputPin };
            Wires.Add(wire);
            ObjectInserted?.Invoke(this, new ItemInsertedEventArgs<ICircuitObject>(-1, wire));
            return wire;
        }

        public void Disconnect(IWire wire)
        {
            Wires.Remove(wire);
            // Takes the wire off both end lists; its own end references are left as they were.
            wire.OutputElement.Outputs.Remove(wire);
            wire.InputElement.Inputs.Remove(wire);
            ObjectRemoved?.Invoke(this, new ItemRemovedEventArgs<ICircuitObject>(-1, wire));
        }

        public void Reload() => Reloaded?.Invoke(this, EventArgs.Empty);

        public event EventHandler<ItemInsertedEventArgs<ICircuitObject>> ObjectInserted;
        public event EventHandler<ItemRemovedEventArgs<ICircuitObject>> ObjectRemoved;
        public event EventHandler<ItemChangedEventArgs<ICircuitObject>> ObjectChanged;
        public event EventHandler Reloaded;
    }

    public class Element : IElement
    {
        public string Name { get; set; }
        /// <summary>
        /// New elements share StateType, whose input and output pins are both Circuit.Pin.
        /// </summary>
        public IElementType Type { get; set; } = Circuit.StateType;
        public Point Position { get; set; }
        public bool Hidden => false;
        public IList<IWire> Inputs { get; } = new List<IWire>();
        public IList<IWire> Outputs { get; } = new List<IWire>();
    }

    /// <summary>A wire that is in the Outputs and Inputs of the elements at its ends.</summary>
    public class Wire : IWire
    {
        private IElement m_output, m_input;
        public IElement OutputElement
        {
            get => m_output;
            // Removing from the old element before adding to the new one keeps the wire in one
            // Outputs list only. Reassigning the same element removes it and adds it back once,
            // and null only removes it.
            set { m_output?.Outputs.Remove(this); m_output = value; m_output?.Outputs.Add(this); }
        }
        public IPin OutputPin { get; set; }
        public IElement InputElement
        {
            get => m_input;
            set { m_input?.Inputs.Remove(this); m_input = value; m_input?.Inputs.Add(this); }
        }
        public IPin InputPin { get; set; }
        public string Label { get; set; }
    }

    public class ElementType : IElementType
    {
        public bool IsConnector => false;
        /// <summary>
        /// Each call returns a new one-item array holding the shared pin.
        /// </summary>
        public IPin[] InputPins => new IPin[] { Circuit.Pin };
        public IPin[] OutputPins => new IPin[] { Circuit.Pin };
        public Image Image { get; set; }
        public bool WithControl;
        /// <summary>
        /// Returns a new Control on each call while WithControl is set, otherwise null.
        /// </summary>
        public Control GetElementControl(Rectangle bounds) => WithControl ? new Control() : null;
    }

    public class Pin : IPin
    {
        public string TypeName => "event";
        public Control GetPinControl(IElement element, Point clientPoint) => null;
    }

    /// <summary>A circuit control whose mouse can be driven by a test.</summary>
    public class TestCircuitControl : CircuitControl
    {
        public TestCircuitControl(ICircuitDocument document) : base(document, new FsmCircuitStyle(SystemFonts.DefaultFont))
        {
            // 400 by 300 covers every client point the tests use.
            Size = new Size(400, 300);
        }

        /// <summary>
        /// Sends a left-button press, a move to the midpoint (integer halves, e.g. (32+102)/2 =
        /// 67), a move to the end, and a release.
        /// </summary>
        public void Drag(Point from, Point to)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (from.X + to.X) / 2, (from.Y + to.Y) / 2, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        /// <summary>
        /// No button is held, so this is a hover move.
        /// </summary>
        public void Move(Point to) => OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, to.X, to.Y, 0));

        /// <summary>
        /// The delta is passed unchanged as the wheel delta; one notch is 120.
        /// </summary>
        public void Wheel(Point at, int delta) => OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, delta));
    }
}
