using System.Collections.Generic;

namespace Pridaren.Dom
{
    /// <summary>An object whose URI attributes refer to other objects, and that decides how they are resolved</summary>
    public interface IReferenceOwner
    {
        /// <summary>Gets the attributes that hold references</summary>
        IEnumerable<DomMetaAttribute> References { get; }

        /// <summary>Gets whether the reference in the attribute is resolved when the document is read</summary>
        bool ResolveOnLoad(DomMetaAttribute uriMeta);

        /// <summary>Called when the object the attribute refers to is removed</summary>
        void OnReferenceTargetRemoved(DomMetaAttribute uriMeta);
    }
}
