using System.Collections.Generic;
using System.Drawing;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// A node of a circuit, with the wires coming into and going out of its pins</summary>
    public interface IElement : ICircuitObject
    {
        string Name { get; }

        IElementType Type { get; }

        /// <summary>Top left corner, in circuit coordinates</summary>
        Point Position { get; set; }

        /// <summary>Whether the element is drawn as a small connector only</summary>
        bool Hidden { get; }

        /// <summary>Wires ending at this element's input pins</summary>
        IList<IWire> Inputs { get; }

        /// <summary>Wires starting at this element's output pins</summary>
        IList<IWire> Outputs { get; }
    }
}
