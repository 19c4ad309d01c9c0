/*
 * Carries the editor, the original DOM objects and their clones for a clipboard operation; the
 * constructor stores the given list references as they are, without copying them.
 */
using System;
using System.Collections.Generic;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Event arguments for clipboard operations</summary>
    public class ClipboardEventArgs : EventArgs
    {
        public readonly DomEditor Editor;
        public readonly IList<DomObject> Originals;
        public readonly IList<DomObject> Clones;
        public ClipboardEventArgs(DomEditor editor, IList<DomObject> originals,
            IList<DomObject> clones)
        {
            Editor = editor;
            Originals = originals;
            Clones = clones;
        }
    }
}
