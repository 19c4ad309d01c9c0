#region Using Directives

using System;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Declares a DOM interface for a file reference, addressed by a settable URI.
    /// </summary>
    public interface IFileRef : IDomObjectInterface
    {
        Uri Uri { get; set; }
    }
}
