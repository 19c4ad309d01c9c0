using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// Contains information about change to a DomCollection</summary>
    public class CollectionEventArgs : EventArgs
    {   
        /// <summary>
        /// Constructor</summary>
        public CollectionEventArgs(
            int index,
            DomCollection oldCollection,
            DomCollection newCollection)
        {
            // Either collection may be null, depending on whether a collection was added, removed
            // or replaced at this index.
            Index = index;
            OldCollection = oldCollection;
            NewCollection = newCollection;
        }

        /// <summary>
        /// Gets the index of the change</summary>
        public readonly int Index;

        /// <summary>
        /// Gets the old DomCollection</summary>
        public readonly DomCollection OldCollection;

        /// <summary>
        /// Gets the new DomCollection</summary>
        public readonly DomCollection NewCollection;
    }
}
