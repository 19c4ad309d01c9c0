namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Checks the changes that a document's commands make (see DomEditorContext.AddValidator): it
    /// hears when a command begins, each change to the context's collections, and when the
    /// command ends or is cancelled. A handler throws to refuse a change.</summary>
    public abstract class DomValidator
    {
        /// <summary>Called when a command begins</summary>
        public virtual void Begin() { }

        /// <summary>Called when a command ends (checks that need the whole command go here)</summary>
        public virtual void End() { }

        /// <summary>Called when a command is cancelled</summary>
        public virtual void Cancel() { }

        public virtual void OnAttributeChanging(AttributeEventArgs e) { }
        public virtual void OnAttributeChanged(AttributeEventArgs e) { }
        public virtual void OnValueChanging(ValueEventArgs e) { }
        public virtual void OnValueChanged(ValueEventArgs e) { }
        public virtual void OnChildInserting(ChildEventArgs e) { }
        public virtual void OnChildInserted(ChildEventArgs e) { }
        public virtual void OnChildRemoving(ChildEventArgs e) { }
        public virtual void OnChildRemoved(ChildEventArgs e) { }
    }
}
