namespace Pridaren.Editors.Selection
{
    /// <summary>How a pick changes a selection.</summary>
    public enum SelectMode
    {
        Replace,
        Add,
        Remove,
        Toggle
    }

    public partial class Multiselection<T>
    {
        /// <summary>Starts a batch of changes; a batch in Replace mode first empties the selection.</summary>
        public void BeginUpdate(SelectMode mode)
        {
            BeginUpdate();
            if (mode == SelectMode.Replace)
                Clear();
        }

        /// <summary>Adds, removes or toggles the item by the mode (Replace adds, the selection having been emptied).</summary>
        public void Extend(T item, SelectMode mode)
        {
            if (mode == SelectMode.Remove || (mode == SelectMode.Toggle && Contains(item)))
                Remove(item);
            else if (!Contains(item))
                Add(item);
        }
    }
}
