using System.Collections.Generic;
using System.Linq;

using Pridaren.Collections;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// A utility class with methods for working with circuits</summary>
    public static class Util
    {
        /// <summary>
        /// Gets the first connection of the given pin of the element</summary>
        /// <param name="element">Element</param>
        /// <param name="pin">Pin with one or more connections</param>
        /// <returns>The first connection of that pin or null if there isn't a connection at that pin</returns>
        public static IWire GetFirstConnection(IElement element, IPin pin)
        {
            // Input wires are matched on InputPin and output wires on OutputPin. This is the end
            // of each wire that lies at this element. Inputs are searched before outputs.
            foreach (IWire wire in element.Inputs)
                if (object.Equals(wire.InputPin, pin))
                    return wire;

            foreach (IWire wire in element.Outputs)
                if (object.Equals(wire.OutputPin, pin))
                    return wire;

            return null;
        }
    
        /// <summary>
        /// Returns true if the element is connected at the given pin</summary>
        /// <param name="element">Element</param>
        /// <param name="pin">Pin of the element</param>
        /// <returns>True if the element is connected at the given pin</returns>
        public static bool IsConnected(IElement element, IPin pin)
        {
            return GetFirstConnection(element, pin) != null;
        }

        /// <summary>
        /// Returns true if the element is a connector with 0 inputs and 1 or more outputs</summary>
        /// <param name="element">Element</param>
        /// <returns>True if the given element is a source</returns>
        public static bool IsSource(IElement element)
        {
            // Any number of outputs counts, but the element must have no inputs.
            return (element.Type.IsConnector && element.Outputs.Count > 0 && element.Inputs.Count == 0);
        }

        /// <summary>
        /// Returns true if the element is a connector with 1 input and zero outputs</summary>
        /// <param name="element">Element</param>
        /// <returns>True if the given element is a sink</returns>
        public static bool IsSink(IElement element)
        {
            // Exactly one input is required. A connector with two or more inputs and no outputs is
            // not a sink.
            return (element.Type.IsConnector && element.Inputs.Count == 1 && element.Outputs.Count == 0);
        }

        /// <summary>
        /// Returns true if the element is a connector with 1 input and 1 or more outputs</summary>
        /// <param name="element">Element</param>
        /// <returns>True if the given element is a pass through</returns>
        public static bool IsPassThrough(IElement element)
        {
            // Unlike a source, exactly one input is required. A connector with more inputs fits
            // none of the three kinds.
            return (element.Type.IsConnector && element.Outputs.Count > 0 && element.Inputs.Count == 1);
        }
        
        /// <summary>
        /// Finds the sub-circuits of the given circuit; returns a collection of collections of elements</summary>
        /// <param name="elements">Elements of the circuit</param>
        /// <returns>The sub-circuits of the given circuit</returns>
        public static ICollection<ICollection<IElement>> SubCircuits(ICollection<IElement> elements)
        {
            var remaining = new List<IElement>(elements);
            var result = new List<ICollection<IElement>>();
            // An empty collection gives an empty result.
            while (remaining.Count > 0)
            {
                // The set always contains remaining[0] itself, so each pass removes at least one
                // element and the loop ends. A sub-circuit can also hold connected elements that
                // were never in the given collection.
                ICollection<IElement> sub = ConnectedElements(remaining[0]);
                foreach (var element in sub)
                    remaining.Remove(element);
                
                result.Add(sub);
            }
            
            return result;
        }

        /// <summary>
        /// Gets a Pridaren.Collections.Set of all elements connected directly and indirectly to the given element</summary>
        /// <param name="element">Element</param>
        /// <returns>All connected elements</returns>
        public static ICollection<IElement> ConnectedElements(IElement element)
        {
            var result = new Set<IElement>();
            AddElements(result, element);
            return result;
        }
        
        /// <summary>
        /// Adds the given element and its collection of connected elements, recursively, to the given connected set</summary>
        /// <param name="connected">Collection of elements connected to the element</param>
        /// <param name="element">Element to add</param>
        private static void AddElements(Set<IElement> connected, IElement element)
        {
            // The element is marked before its neighbours are visited, so cycles in the wiring do
            // not recurse forever.
            if (!connected.Contains(element))
            {
                connected.Add(element);
                // For an input wire, OutputElement is the element at the other end, and for an
                // output wire it is InputElement. Both directions are followed, so connectivity
                // ignores wire direction.
                foreach (IWire wire in element.Inputs)
                    if (!connected.Contains(wire.OutputElement))
                        AddElements(connected, wire.OutputElement);
                        
                foreach (IWire wire in element.Outputs)
                    if (!connected.Contains(wire.InputElement))
                        AddElements(connected, wire.InputElement);
            }
        }
        
        /// <summary>
        /// Bypasses and removes the given connector from the circuit</summary>
        /// <param name="element">Connector to bypass</param>
        /// <param name="circuit">Circuit containing the connector</param>
        public static void BypassConnector(IElement element, ICircuit circuit)
        {
            if (!element.Type.IsConnector)
                throw new System.InvalidOperationException("Element is not connector");
            
            // Every input is wired to every output, so 2 inputs and 3 outputs give 6 new wires. A
            // connector with no inputs or no outputs gets no new wires and is only disconnected.
            foreach (IWire wire1 in element.Inputs)
                foreach (IWire wire2 in element.Outputs)
                    circuit.Connect(wire1.OutputElement, wire1.OutputPin, wire2.InputElement, wire2.InputPin);

            // The inputs are read by the loop above before this removes the connector's wires, so
            // the bypass wires must be made first.
            Disconnect(element, circuit);
        }

        /// <summary>
        /// Removes all wires connected to the element from the given circuit</summary>
        /// <param name="element">The element to disconnect</param>
        /// <param name="circuit">Circuit containing the element</param>
        /// <remarks>Intended for taking a connector out of a circuit.</remarks>
        public static void Disconnect(IElement element, ICircuit circuit)
        {
            // The wires are copied into a separate list first, so the loop never enumerates the
            // element's own collections while wires are being disconnected.
            var wires = new List<IWire>(element.Inputs);
            wires.AddRange(element.Outputs);
            foreach (var wire in wires)
                circuit.Disconnect(wire);

        }
    }
}
