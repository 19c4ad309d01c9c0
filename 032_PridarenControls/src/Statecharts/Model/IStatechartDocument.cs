using System;
using System.Collections.Generic;
using System.Threading;

using Sce.Atf;
using Pridaren.Editors.Models;

namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// A statechart as the statechart control shows and edits it</summary>
    public interface IStatechartDocument
    {
        IStatechart Root { get; }

        Selection<IStatechartObject> Selection { get; }

        /// <summary>Runs the command as one undoable step with this name</summary>
        void DoLogicalCommand(ThreadStart command, string commandName);

        /// <summary>Moves the states into the statechart, keeping their transitions</summary>
        void ReparentStates(ICollection<IStateBase> states, IStatechart statechart);

        event EventHandler<ItemInsertedEventArgs<IStatechartObject>> ObjectInserted;
        event EventHandler<ItemRemovedEventArgs<IStatechartObject>> ObjectRemoved;
        event EventHandler<ItemChangedEventArgs<IStatechartObject>> ObjectChanged;
        event EventHandler Reloaded;
    }
}
