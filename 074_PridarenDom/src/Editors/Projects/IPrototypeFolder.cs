#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// A named folder that holds prototype categories and can create new ones.
    /// </summary>
    public interface IPrototypeFolder : INameable, IDomObjectInterface
    {
        IPrototypeCategory CreatePrototypeCategory();
        IList<IPrototypeCategory> PrototypeCategories { get; }
    }
}
