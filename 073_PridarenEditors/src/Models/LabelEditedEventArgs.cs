using System;

namespace Pridaren.Editors.Models
{
    /// <summary>The new label that a user typed for an item.</summary>
    public class LabelEditedEventArgs<T> : EventArgs
    {
        public LabelEditedEventArgs(T item, string label)
        {
            Item = item;
            Label = label;
        }

        public T Item { get; private set; }
        public string Label { get; private set; }
    }
}
