using System.Collections.Generic;

using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Selection;
using Sce.Atf;

namespace Pridaren.Controls
{
    /// <summary>
    /// The objects of a document's selection of paths that are T, as a control's selection; a change
    /// made on either side is made on the other</summary>
    internal class DocumentSelection<T> : Selection<T> where T : class
    {
        public DocumentSelection(Multiselection<Path<DomObject>> paths)
        {
            m_objects = new DomSelectionAdaptor<T>(paths);
            m_objects.SelectionChanged += (s, e) => Pull();
            Pull();
        }

        protected override void OnChanged()
        {
            if (!m_syncing)
            {
                m_syncing = true;
                try { m_objects.SetRange(this); }
                finally { m_syncing = false; }
            }
            base.OnChanged();
        }

        private void Pull()
        {
            if (m_syncing)
                return;
            m_syncing = true;
            try
            {
                var items = new List<T>();
                foreach (T item in m_objects)
                    if (item != null)
                        items.Add(item);
                SetRange(items);
            }
            finally { m_syncing = false; }
        }

        private readonly DomSelectionAdaptor<T> m_objects;
        private bool m_syncing;
    }
}
