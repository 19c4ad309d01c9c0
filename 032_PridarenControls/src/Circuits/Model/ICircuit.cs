using System.Collections.Generic;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// Elements and the wires between them</summary>
    public interface ICircuit
    {
        IList<IElement> Elements { get; }

        IList<IWire> Wires { get; }

        /// <summary>Adds a wire from the output pin to the input pin and returns it</summary>
        IWire Connect(IElement outputElement, IPin outputPin, IElement inputElement, IPin inputPin);

        /// <summary>Removes the wire</summary>
        void Disconnect(IWire wire);
    }

    /// <summary>
    /// A circuit nested in a hierarchical circuit</summary>
    public interface ISubCircuit : ICircuit
    {
    }

    /// <summary>
    /// A circuit whose elements may stand for sub-circuits</summary>
    public interface IHierarchicalCircuit
    {
        IEnumerable<ISubCircuit> SubCircuits { get; }
    }
}
