using System.Collections.Generic;

namespace Pridaren.Editors.Selection
{
    /// <summary>
    /// A selection of TTo items kept in step with a selection of TFrom items: each change made on
    /// either side is converted and applied to the other.
    /// </summary>
    public abstract partial class MultiSelectionAdaptor<TFrom, TTo> : Multiselection<TTo>
    {
        protected MultiSelectionAdaptor() : this(new Multiselection<TFrom>()) { }

        protected MultiSelectionAdaptor(Multiselection<TFrom> other)
        {
            m_other = other;
            m_other.SelectionChanged += other_SelectionChanged;
            Pull();
        }

        /// <summary>The selection this one adapts.</summary>
        public Multiselection<TFrom> Adaptee { get { return m_other; } }

        protected abstract TFrom Convert(TTo item);
        protected abstract TTo Convert(TFrom item);

        protected override void OnChanged()
        {
            if (!m_syncing)
            {
                m_syncing = true;
                try
                {
                    // an item with no counterpart (converted to null, e.g. a tree's slot) is not passed on
                    var items = new List<TFrom>();
                    foreach (TTo item in this)
                    {
                        TFrom converted = Convert(item);
                        if (converted != null)
                            items.Add(converted);
                    }
                    m_other.SetRange(items);
                }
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
                var items = new List<TTo>();
                foreach (TFrom item in m_other)
                    items.Add(Convert(item));
                SetRange(items);
            }
            finally { m_syncing = false; }
        }

        private Multiselection<TFrom> m_other;
        private bool m_syncing;
    }
}
