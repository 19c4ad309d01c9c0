// Stand-in for Sce.Atf.KeysUtil of the Authoring Tools Framework (outside code that no registry
// serves); written from its callers: a click with modifier keys applied to a selection.
using System.Windows.Forms;

namespace Sce.Atf
{
    public static class KeysUtil
    {
        /// <summary>Control toggles the item, Shift adds it, no modifier makes it the selection.</summary>
        public static void Select<T>(Selection<T> selection, T item, Keys modifiers)
        {
            selection.Select(item, modifiers);
        }
    }
}
