/*
 * Supplies palette items and, for each item, its size and label measured with a given graphics
 * object. It also draws the item in given bounds and returns the object to drop for it from the
 * offsets passed in, and it raises events when items change or reload.
 */
namespace Pridaren.Editors.Models {
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    [CLSCompliant(false)]
    public interface IPaletteAdaptor<T> {
        void GetItemInfo(T item, Graphics g, out Size size, out String label);
        void DrawItem(T item, Rectangle bounds, Graphics g);
        Object GetDropObject(T item, Int32 offsetX, Int32 offsetY);

        IEnumerable<T> Items { get; }
        event EventHandler<ItemInsertedEventArgs<T>> ItemInserted;
        event EventHandler<ItemRemovedEventArgs<T>> ItemRemoved;
        event EventHandler<ItemChangedEventArgs<T>> ItemChanged;
        event EventHandler Reloaded;
    }
}
