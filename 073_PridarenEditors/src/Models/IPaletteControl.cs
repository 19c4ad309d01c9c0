/*
 * Control that shows a palette bound to a single adaptor.
 */
namespace Pridaren.Editors.Models {
    using System;
    using Pridaren.Editors.Controls;

    [CLSCompliant(false)]
    public interface IPaletteControl<T> : IControl {
        void Bind(IPaletteAdaptor<T> adaptor);
    }
}
