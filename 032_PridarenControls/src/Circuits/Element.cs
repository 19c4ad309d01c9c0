using System.Collections.Generic;
using System.Drawing;

using Pridaren.Dom;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// An element of a circuit in a DOM document: the base of the classes that a program registers
    /// for its element types. The circuit document keeps Inputs and Outputs in step with the wires.</summary>
    public abstract class Element : DomObjectInterface, IElement
    {
        public abstract string Name { get; }

        public abstract IElementType Type { get; }

        public abstract Point Position { get; set; }

        public abstract bool Hidden { get; }

        public IList<IWire> Inputs { get; set; }

        public IList<IWire> Outputs { get; set; }
    }
}
