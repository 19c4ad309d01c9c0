// Stand-in for Sce.Atf.SelectModeUtils of the Authoring Tools Framework (outside code that no
// registry serves); written from its callers: a rubber-band pick that, by its modifier keys,
// replaces (none), extends (Shift) or toggles (Control) the selection. The caller ends the update
// with selection.EndUpdate().
using System.Windows.Forms;

namespace Sce.Atf
{
    public static class SelectModeUtils
    {
        public static void BeginUpdate<T>(Selection<T> selection, Keys modifiers)
        {
            selection.BeginUpdate();
            if ((modifiers & (Keys.Shift | Keys.Control)) == 0)
                selection.Clear();
        }

        public static void Extend<T>(Selection<T> selection, T item, Keys modifiers)
        {
            if ((modifiers & Keys.Control) != 0)
                selection.Toggle(item);
            else
                selection.Add(item);
        }
    }
}
