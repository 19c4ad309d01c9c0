#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// A named group of prototype objects.
    /// </summary>
    public interface IPrototypeCategory : INameable, IDomObjectInterface
    {
        IList<DomObject> Prototypes { get; }
    }
}
