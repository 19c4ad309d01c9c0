using System;
using System.Threading;

using Sce.Atf;
using Pridaren.Editors.Models;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// A circuit as the circuit control shows and edits it: its selection, an undoable way to change
    /// it, and the changes of its elements and wires</summary>
    public interface ICircuitDocument
    {
        ICircuit Circuit { get; }

        Selection<ICircuitObject> Selection { get; }

        /// <summary>Runs the command as one undoable step with this name</summary>
        void DoLogicalCommand(ThreadStart command, string name);

        event EventHandler<ItemInsertedEventArgs<ICircuitObject>> ObjectInserted;
        event EventHandler<ItemRemovedEventArgs<ICircuitObject>> ObjectRemoved;
        event EventHandler<ItemChangedEventArgs<ICircuitObject>> ObjectChanged;
        event EventHandler Reloaded;
    }
}
