/*
 * Carries the details of a child change under a parent: the parent, its meta element, an index,
 * and the old and new child objects, all fixed when the event is constructed.
 */
using System;

namespace Pridaren.Dom
{
    public class ChildEventArgs : EventArgs
    {
        public readonly DomObject Parent;

        public readonly DomMetaElement MetaElement;

        public readonly int Index;

        public readonly DomObject OldChild;

        public readonly DomObject NewChild;

        public ChildEventArgs(DomObject parent,
            DomMetaElement metaElement,
            int index,
            DomObject oldChild,
            DomObject newChild)
        {
            Parent = parent;
            MetaElement = metaElement;
            Index = index;
            OldChild = oldChild;
            NewChild = newChild;
        }

        /// <summary>
        /// Whether this notification may be because a child DomObject has mutable state
        /// hidden behind its attributes</summary>
        public bool Mutable
        {
            // Because && binds tighter than ||, a parent with no MetaElement falls through to this
            // event's own MetaElement.Mutable instead of throwing.
            get { return Parent.MetaElement != null && Parent.MetaElement.Mutable || MetaElement.Mutable; }
        }
    }
}
