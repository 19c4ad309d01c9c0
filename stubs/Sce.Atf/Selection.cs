// Stand-in for Sce.Atf.Selection<T> of the Authoring Tools Framework (outside code that no registry
// serves). Its Pridaren twin is Multiselection<T>; this adds the typed queries and Toggle that the
// graph controls call.
using System.Collections.Generic;

using Pridaren.Editors.Selection;

namespace Sce.Atf
{
    public class Selection<T> : Multiselection<T>
    {
        /// <summary>The selected items that are of type U, in selection order.</summary>
        public U[] GetSnapshot<U>()
        {
            var result = new List<U>();
            foreach (T item in this)
                if (item is U u)
                    result.Add(u);
            return result.ToArray();
        }

        /// <summary>The most recently selected item of type U, or the default.</summary>
        public U GetLastSelected<U>()
        {
            for (int i = Count - 1; i >= 0; i--)
                if (this[i] is U u)
                    return u;
            return default(U);
        }

        /// <summary>Removes the item when selected, else adds it.</summary>
        public void Toggle(T item)
        {
            if (!Remove(item))
                Add(item);
        }
    }
}
