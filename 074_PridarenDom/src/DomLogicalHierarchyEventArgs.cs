/*
 * Holds a parent and two child collections, old and new, copying each collection into a fresh
 * array in the constructor so later edits to the passed collections do not alter the event.
 */
using System;
using System.Collections.Generic;

namespace Pridaren.Dom
{
    public class DomLogicalHierarchyEventArgs : EventArgs
    {
        public DomLogicalHierarchyEventArgs(DomObject parent, ICollection<DomObject> oldChildren, ICollection<DomObject> newChildren)
        {
            Parent = parent;

            OldChildren = new DomObject[oldChildren.Count];
            oldChildren.CopyTo(OldChildren, 0);

            NewChildren = new DomObject[newChildren.Count];
            newChildren.CopyTo(NewChildren, 0);
        }

        public readonly DomObject Parent;
        public readonly DomObject[] OldChildren;
        public readonly DomObject[] NewChildren;
    }
}
