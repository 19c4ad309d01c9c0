// Stand-in for Sce.Atf.Controls.HoverEventArgs of the Authoring Tools Framework (outside code that
// no registry serves): the object under the pointer and the part of it (a pin, a point), if any.
using System;

namespace Sce.Atf.Controls
{
    public class HoverEventArgs<TObject, TPart> : EventArgs
    {
        public HoverEventArgs(TObject obj, TPart part)
        {
            Object = obj;
            Part = part;
        }

        public TObject Object { get; private set; }

        public TPart Part { get; private set; }
    }
}
