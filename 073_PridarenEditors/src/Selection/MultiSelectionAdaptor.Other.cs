using System;

namespace Pridaren.Editors.Selection
{
    public abstract partial class MultiSelectionAdaptor<TFrom, TTo>
    {
        /// <summary>Gets or sets the selection this one follows (null: a new empty one); setting it takes its items</summary>
        public Multiselection<TFrom> Other
        {
            get { return m_other; }
            set
            {
                m_other.SelectionChanged -= other_SelectionChanged;
                m_other = value ?? new Multiselection<TFrom>();
                m_other.SelectionChanged += other_SelectionChanged;
                Pull();
            }
        }

        private void other_SelectionChanged(object sender, EventArgs e)
        {
            Pull();
        }
    }
}
