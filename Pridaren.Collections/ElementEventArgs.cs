using System;

namespace Pridaren.Collections
{
    /// <summary>An element of a ListWithEvents and its index.</summary>
    public class ElementEventArgs<T> : EventArgs
    {
        public ElementEventArgs(int index, T element)
        {
            Index = index;
            Element = element;
        }

        public int Index { get; private set; }
        public T Element { get; private set; }
    }
}
