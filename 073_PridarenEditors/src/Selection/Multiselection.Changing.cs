using System;

namespace Pridaren.Editors.Selection
{
    public partial class Multiselection<T>
    {
        /// <summary>Raised before the selection changes</summary>
        public event EventHandler Changing;

        /// <summary>Raised after the selection changed (the same as SelectionChanged)</summary>
        public event EventHandler Changed
        {
            add { SelectionChanged += value; }
            remove { SelectionChanged -= value; }
        }

        protected virtual void OnChanging()
        {
            var handler = Changing;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
