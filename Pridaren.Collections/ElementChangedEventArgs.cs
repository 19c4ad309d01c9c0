/*
 * Carries the index of an element replaced in place, with the element before and after the
 * replacement. All three are set once in the constructor and cannot be set from outside
 * afterwards.
 */
using System;

namespace Pridaren.Collections
{
    /// <summary>An element of a ListWithEvents replaced in place.</summary>
    public class ElementChangedEventArgs<T> : EventArgs
    {
        public ElementChangedEventArgs(int index, T oldElement, T newElement)
        {
            Index = index;
            OldElement = oldElement;
            NewElement = newElement;
        }

        public int Index { get; private set; }
        public T OldElement { get; private set; }
        public T NewElement { get; private set; }
    }
}
