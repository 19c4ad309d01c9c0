using System;

namespace Pridaren.Editors.Models
{
    /// <summary>
    /// Event arguments used when a cell is updated.
    /// </summary>
    public class CellUpdatedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The item that was updated, the column name, and the value given to the cell.
        /// </summary>
        public readonly T Item;
        public readonly string ColumnName;
        public readonly object NewValue;

        /// <summary>
        /// Initializes a new instance of the CellUpdatedEventArgs class.
        /// </summary>
        /// <param name="item">Item to be updated</param>
        /// <param name="columnName">Column to the right of the cell (or the empty string if expanding)</param>
        public CellUpdatedEventArgs(T item, string columnName, object newValue)
        {
            Item = item;
            ColumnName = columnName;
            NewValue = newValue;
        }
    }
}
