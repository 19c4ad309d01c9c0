#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// A named, visible layer holding object references and nested layers.
    /// </summary>
    public interface ILayer : INameable, IVisible, IDomObjectInterface
    {
        IList<IDomObjectReference> References { get; }
        IList<ILayer> Layers { get; }
    }
}
